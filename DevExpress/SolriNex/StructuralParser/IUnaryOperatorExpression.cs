/*
 * A unary operator expression, with its operand Expression and its UnaryOperator kind.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IUnaryOperatorExpression : IExpression {
		IExpression Expression { get; }
		UnaryOperatorType UnaryOperator { get; }
	}
}
