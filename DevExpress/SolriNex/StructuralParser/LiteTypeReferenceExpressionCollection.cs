/*
 * A typed list of type references built on CollectionBase. Add returns the new index, AddRange
 * copies another collection in order and ignores null, and the indexer casts items back.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	class LiteTypeReferenceExpressionCollection : CollectionBase, ITypeReferenceExpressionCollection
	{
		public int Add(ITypeReferenceExpression reference)
		{
			return List.Add(reference);
		}
		public void AddRange(ITypeReferenceExpressionCollection references)
		{
			if (references == null)
				return;
			foreach (ITypeReferenceExpression reference in references)
				Add(reference);
		}
		public ITypeReferenceExpression this[int index]
		{
			get { return (ITypeReferenceExpression)List[index]; }
		}
	}
}
