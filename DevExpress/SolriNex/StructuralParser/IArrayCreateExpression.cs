/*
 * An array creation expression exposing its element type, dimension expressions and initializer.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IArrayCreateExpression : IExpression {
		IArrayInitializerExpression Initializer { get; }
		IExpressionCollection Dimensions { get; }
		ITypeReferenceExpression BaseType { get; }
	}
}
