using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Size and kind of an index read from a metadata table row.
    /// </summary>
    internal enum ReadMode
    {
        UInt16,
        UInt32,
        Int32
    }
}
