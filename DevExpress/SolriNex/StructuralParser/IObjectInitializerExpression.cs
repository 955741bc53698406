/*
 * An initializer expression whose content is a list of Initializers expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IObjectInitializerExpression : IExpression {
		IExpressionCollection Initializers { get; }
	}
}
