namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Gives the documents open in the editor.
	/// </summary>
	public interface IDocumentServices {
		/// <summary>
		/// The open document of the file, or null when the file is not open.
		/// </summary>
		IDocument GetIDocumentImplementor(string path);
	}
}
