/*
 * An expression whose only exposed part is its list of initializer expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IArrayInitializerExpression : IExpression {
		IExpressionCollection Initializers { get; }
	}
}
