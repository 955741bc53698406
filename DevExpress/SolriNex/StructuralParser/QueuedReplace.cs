namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A replacement of a range of a document by a text, waiting for the document to apply its
	/// queued edits. While bound, the document keeps BoundRange on the replaced text as edits land.
	/// </summary>
	public class QueuedReplace {
		SourceRange _Range;
		string _Text;
		IDocument _Document;
		SourceRange _BoundRange;

		public QueuedReplace(SourceRange range, string text) {
			_Range = range;
			_Text = text;
		}

		public void BindToCode(IDocument document) {
			_Document = document;
			_BoundRange = _Range;
		}

		public void RemoveBinding() {
			_Document = null;
		}

		public SourceRange Range {
			get { return _Range; }
		}

		public string Text {
			get { return _Text; }
		}

		public SourceRange BoundRange {
			get { return _BoundRange; }
			set { _BoundRange = value; }
		}
	}
}
