using System;

namespace DevExpress.DXCore.MetaData
{
    /// <summary>
    /// How a metadata scope is opened; None reads the scope as it is.
    /// </summary>
    [Flags]
    public enum ScopeOptions
    {
        None = 0
    }
}
