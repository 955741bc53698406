namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A disk file of a project that passed a name filter.
	/// </summary>
	public class FilteredSourceFile {
		ISourceFile _File;

		public FilteredSourceFile(ISourceFile file) {
			_File = file;
		}
		public ISourceFile File {
			get { return _File; }
		}
	}
}
