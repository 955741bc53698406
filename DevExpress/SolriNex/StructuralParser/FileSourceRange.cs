namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A range in one file.
	/// </summary>
	public class FileSourceRange {
		SourceRange _Range;

		public SourceRange Range {
			get { return _Range; }
			set { _Range = value; }
		}
	}
}
