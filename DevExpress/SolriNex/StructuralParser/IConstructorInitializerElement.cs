/*
 * A constructor initializer exposing its InitializerTarget and its argument expressions.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IConstructorInitializerElement : IElement {
		InitializerTarget Target { get; }
		IExpressionCollection Arguments { get; }
	}
}
