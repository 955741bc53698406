/*
 * An implicitly typed lambda parameter element that exposes a Type reference.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILambdaImplicitlyTypedParam : IElement {
		ITypeReferenceExpression Type { get; }
	}
}
