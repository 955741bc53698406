/*
 * An expression that wraps exactly one inner Expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IParenthesizedExpression : IExpression {
		IExpression Expression { get; }
	}
}
