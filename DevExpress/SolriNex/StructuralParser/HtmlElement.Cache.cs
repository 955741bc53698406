namespace DevExpress.SolriNex.StructuralParser {
	// The tag parts the project symbol cache reads to declare page and markup controls.
	public partial class HtmlElement {
		SourceRange _CloseTagNameRange;

		/// <summary>
		/// The name of the closing tag; empty for a tag that closes itself.
		/// </summary>
		public SourceRange CloseTagNameRange {
			get { return _CloseTagNameRange; }
			set { _CloseTagNameRange = value; }
		}
		public bool HasCloseTag {
			get { return !_CloseTagNameRange.IsEmpty; }
		}
		public SourceFile FileNode {
			get { return FirstFile as SourceFile; }
		}
	}
}
