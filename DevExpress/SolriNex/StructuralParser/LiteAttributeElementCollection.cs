/*
 * A lite element list that also serves as an attribute list by casting each indexed item to
 * IAttributeElement, so an item that is not an attribute throws.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAttributeElementCollection : LiteElementCollection, IAttributeElementCollection
	{
		IAttributeElement IAttributeElementCollection.this[int index]
		{
			get { return (IAttributeElement)this[index]; }
		}
	}
}
