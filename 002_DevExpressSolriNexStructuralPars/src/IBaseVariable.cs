namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A field, a local variable or a parameter.
	/// </summary>
	public interface IBaseVariable : IMemberElement {
	}
}
