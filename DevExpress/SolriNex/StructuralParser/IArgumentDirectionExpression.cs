namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An argument marked ref or out.
	/// </summary>
	public interface IArgumentDirectionExpression : IExpression {
		IExpression Expression { get; }
		ArgumentDirection Direction { get; }
	}
}
