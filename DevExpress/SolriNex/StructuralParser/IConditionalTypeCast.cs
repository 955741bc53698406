/*
 * A cast expression kind whose only exposed part is its RightSide expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IConditionalTypeCast : IExpression {
		IExpression RightSide { get; }
	}
}
