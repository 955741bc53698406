namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A reference to a type by name, such as the type of a field or a base class.
	/// </summary>
	public interface ITypeReferenceExpression : IExpression {
	}
}
