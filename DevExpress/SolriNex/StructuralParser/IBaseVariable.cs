namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A field, a local variable or a parameter.
	/// </summary>
	public interface IBaseVariable : IMemberElement {
		/// <summary>
		/// True for a variable declared by a server control tag of a page; false in code files.
		/// </summary>
		bool IsAspxTag { get; }
		bool IsRunAtServer { get; }
	}
}
