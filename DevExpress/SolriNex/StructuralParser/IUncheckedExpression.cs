/*
 * An expression that wraps exactly one inner Expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IUncheckedExpression : IExpression {
		IExpression Expression { get; }
	}
}
