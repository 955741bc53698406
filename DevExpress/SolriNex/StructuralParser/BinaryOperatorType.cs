/*
 * Lists the binary operator kinds; None comes first, so it is the default zero value.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum BinaryOperatorType {
		None,
		Add,
		Subtract,
		Multiply,
		Divide,
		Modulus,
		IntegerDivision,
		Exponentiation,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		ShiftLeft,
		ShiftRight,
		Concatenation
	}
}
