/*
 * Holds a pair of unsigned 32-bit bounds, Start and End, as public mutable fields.
 */
using System;

namespace DevExpress.DXCore.AssemblyParser
{
    internal class MappingContainer
    {
        public UInt32 Start;
        public UInt32 End;

        public MappingContainer(UInt32 start, UInt32 end)
        {
            this.Start = start;
            this.End = end;
        }
    }
}
