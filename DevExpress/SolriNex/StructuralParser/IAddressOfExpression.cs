/*
 * An expression kind that exposes the one inner Expression it wraps.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAddressOfExpression : IExpression {
		IExpression Expression { get; }
	}
}
