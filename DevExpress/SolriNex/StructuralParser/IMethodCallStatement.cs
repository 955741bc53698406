/*
 * A method call standing as a statement element, with the same Source and Arguments shape as the
 * expression form.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodCallStatement : IElement {
		IExpressionCollection Arguments { get; }
		IExpression Source { get; }
	}
}
