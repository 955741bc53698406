/*
 * A query expression part with no members beyond IQueryExpressionBase.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IIntoExpression : IQueryExpressionBase {

	}
}
