using System;

namespace DevExpress.DXCore.MetaData.Interop
{
    /// <summary>
    /// Builds metadata tokens: the table id in the top byte, the row id in the lower three.
    /// </summary>
    internal static class MetaDataToken
    {
        /// <summary>
        /// Combines a row id with a token type such as 0x06000000 (MethodDef); row id 0 gives the nil token of that type.
        /// </summary>
        internal static UInt32 TokenFromRid(UInt32 rid, UInt32 tokenType)
        {
            return rid | tokenType;
        }
    }
}
