namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A literal: its value and the primitive type of that value.
	/// </summary>
	public interface IPrimitiveExpression : IExpression {
		object Value { get; }
		PrimitiveType PrimitiveType { get; }
	}
}
