using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAttributeElementCollection : LiteElementCollection, IAttributeElementCollection
	{
	}
}
