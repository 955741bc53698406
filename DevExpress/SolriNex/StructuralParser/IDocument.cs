namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A text document open in the editor: edits are queued, then applied together.
	/// </summary>
	public interface IDocument {
		QueuedReplace QueueReplace(SourceRange range, string text);
		void ApplyQueuedEdits();
		/// <summary>
		/// Set when the macros the document uses were defined anew, so that it is parsed again.
		/// </summary>
		bool MacrosRedefined { get; set; }
		ISourceFile FileNode { get; }
	}
}
