/*
 * A method call used as an expression, exposing the called Source and its Arguments.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodCallExpression : IExpression {
		IExpressionCollection Arguments { get; }
		IExpression Source { get; }
	}
}
