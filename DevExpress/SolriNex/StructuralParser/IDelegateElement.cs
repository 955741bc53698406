/*
 * A delegate type with parameters, a Type reference and a collection of DelegateMethods.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IDelegateElement : ITypeElement, IWithParameters {
		ITypeReferenceExpression Type { get; }
		IElementCollection DelegateMethods { get; }
	}
}
