/*
 * Names the metadata tables by the table numbers that the #~ stream header uses, so a member cast
 * to int picks that table's bit in the Valid mask and its slot in TableRowsInfo.
 */
using System;

namespace DevExpress.DXCore.AssemblyParser
{
    /// <summary>
    /// Metadata tables, valued by their table number in the #~ stream.
    /// </summary>
    internal enum TableType
    {
        /// <summary>
        /// None stands for no table; the TableRowsInfo indexer uses the cast value as an array
        /// index, so None must not be passed there.
        /// </summary>
        None = -1,
        Module = 0x00,
        TypeRef = 0x01,
        TypeDef = 0x02,
        /// <summary>
        /// Numbers skipped between members, such as 0x03 and 0x05, have no member here.
        /// </summary>
        Field = 0x04,
        MethodDef = 0x06,
        Param = 0x08,
        InterfaceImpl = 0x09,
        MemberRef = 0x0A,
        Constant = 0x0B,
        CustomAttribute = 0x0C,
        FieldMarshal = 0x0D,
        DeclSecurity = 0x0E,
        ClassLayout = 0x0F,
        FieldLayout = 0x10,
        StandAloneSig = 0x11,
        EventMap = 0x12,
        Event = 0x14,
        PropertyMap = 0x15,
        Property = 0x17,
        MethodSemantics = 0x18,
        MethodImpl = 0x19,
        ModuleRef = 0x1A,
        TypeSpec = 0x1B,
        ImplMap = 0x1C,
        FieldRVA = 0x1D,
        Assembly = 0x20,
        AssemblyProcessor = 0x21,
        AssemblyOS = 0x22,
        AssemblyRef = 0x23,
        AssemblyRefProcessor = 0x24,
        AssemblyRefOS = 0x25,
        File = 0x26,
        ExportedType = 0x27,
        ManifestResource = 0x28,
        NestedClass = 0x29,
        GenericParam = 0x2A
    }
}
