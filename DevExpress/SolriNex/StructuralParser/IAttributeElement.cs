/*
 * An attribute element exposing its argument expressions and a Qualifier expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAttributeElement : IElement {
		IExpressionCollection Arguments { get; }
		IExpression Qualifier { get; }
	}
}
