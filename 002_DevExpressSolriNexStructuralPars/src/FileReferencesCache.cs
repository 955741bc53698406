namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The lite symbols of one file of a project's symbol cache.
	/// </summary>
	public class FileReferencesCache {
		IElementCollection _LiteElements;

		public FileReferencesCache(IElementCollection liteElements) {
			_LiteElements = liteElements;
		}
		public IElementCollection LiteElements {
			get { return _LiteElements; }
		}
	}
}
