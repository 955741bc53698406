/*
 * An expression kind wrapping one inner Expression, which it exposes.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IInExpression : IExpression {
		IExpression Expression { get; }
	}
}
