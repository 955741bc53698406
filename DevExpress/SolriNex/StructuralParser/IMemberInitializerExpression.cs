/*
 * An initializer expression whose only exposed part is its Value expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberInitializerExpression : IExpression {
		IExpression Value { get; }
	}
}
