namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A constant (or variable) with the expression that gives its value.
	/// </summary>
	public interface IConstElement : IElement {
		bool IsConst { get; }
		IExpression Expression { get; }
	}
}
