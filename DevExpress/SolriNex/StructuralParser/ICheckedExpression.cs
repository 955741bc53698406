/*
 * An expression kind wrapping exactly one inner Expression, which it exposes.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ICheckedExpression : IExpression {
		IExpression Expression { get; }
	}
}
