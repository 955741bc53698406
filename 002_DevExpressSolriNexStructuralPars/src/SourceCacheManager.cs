using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The cache file of a model: created for writing and kept open (others may read it) until
	/// Close.
	/// </summary>
	class SourceCacheManager {
		FileStream _Stream;

		public Stream Create(string fileName) {
			Close();
			_Stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			return _Stream;
		}
		public void Close() {
			if (_Stream == null)
				return;
			_Stream.Close();
			_Stream = null;
		}
	}
}
