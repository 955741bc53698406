/*
 * An element that carries a type reference, exposed as Type.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IHasType : IElement {
		ITypeReferenceExpression Type { get; }
	}
}
