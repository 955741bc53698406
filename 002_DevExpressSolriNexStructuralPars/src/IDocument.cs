namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A text document open in the editor: edits are queued, then applied together.
	/// </summary>
	public interface IDocument {
		QueuedReplace QueueReplace(SourceRange range, string text);
		void ApplyQueuedEdits();
	}
}
