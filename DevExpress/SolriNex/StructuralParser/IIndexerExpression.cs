/*
 * An indexing expression: the Source being indexed and its argument expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIndexerExpression : IExpression {
		IExpression Source { get; }
		IExpressionCollection Arguments { get; }
	}
}
