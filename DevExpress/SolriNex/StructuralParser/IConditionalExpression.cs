/*
 * A conditional expression exposing one expression for the true case and one for false.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IConditionalExpression : IExpression {
		IExpression TrueExpression { get; }
		IExpression FalseExpression { get; }
	}
}
