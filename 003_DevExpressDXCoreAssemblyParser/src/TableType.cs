using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Metadata tables, valued by their table number in the #~ stream.
    /// </summary>
    internal enum TableType
    {
        None = -1,
        Module = 0x00,
        TypeRef = 0x01,
        TypeDef = 0x02,
        Field = 0x04,
        MethodDef = 0x06,
        Param = 0x08,
        InterfaceImpl = 0x09,
        MemberRef = 0x0A,
        DeclSecurity = 0x0E,
        StandAloneSig = 0x11,
        Event = 0x14,
        Property = 0x17,
        ModuleRef = 0x1A,
        TypeSpec = 0x1B,
        Assembly = 0x20,
        AssemblyRef = 0x23,
        File = 0x26,
        ExportedType = 0x27,
        ManifestResource = 0x28
    }
}
