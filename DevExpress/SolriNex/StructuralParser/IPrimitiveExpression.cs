/*
 * An expression carrying an untyped object Value tagged with its PrimitiveType.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IPrimitiveExpression : IExpression {
		object Value { get; }
		PrimitiveType PrimitiveType { get; }
	}
}
