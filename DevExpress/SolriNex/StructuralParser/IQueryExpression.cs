/*
 * A query expression that exposes its Translation as another expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IQueryExpression : IExpression {
		IExpression Translation { get; }
	}
}
