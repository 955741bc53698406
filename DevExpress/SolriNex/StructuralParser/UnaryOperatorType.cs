/*
 * The unary operators an expression can carry; None marks an expression that has none.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum UnaryOperatorType {
		None,
		UnaryPlus,
		UnaryNegation,
		Increment,
		Decrement,
		PointerIndirection
	}
}
