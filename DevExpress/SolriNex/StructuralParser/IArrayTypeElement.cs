namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An array type made from an element type and a rank.
	/// </summary>
	public interface IArrayTypeElement : ITypeElement {
		ITypeElement BaseType { get; }
	}
}
