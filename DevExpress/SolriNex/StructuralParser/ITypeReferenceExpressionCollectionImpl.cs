/*
 * A CollectionBase list of type references behind the read-only collection interface; Add returns
 * the new item's index, and a bad index throws.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class ITypeReferenceExpressionCollectionImpl : CollectionBase, ITypeReferenceExpressionCollection {
		public int Add(ITypeReferenceExpression typeReference) {
			return List.Add(typeReference);
		}
		public ITypeReferenceExpression this[int index] {
			get { return (ITypeReferenceExpression)List[index]; }
		}
	}
}
