using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A solution: the folder its caches are kept in.
	/// </summary>
	public class SolutionElement {
		string _FilePath;

		public SolutionElement(string filePath) {
			_FilePath = filePath;
		}
		public string GetStorageBasePath() {
			return Path.Combine(Path.GetDirectoryName(_FilePath), ".cache");
		}
		/// <summary>
		/// The resolver keeps no results between calls, so there is nothing to drop.
		/// </summary>
		public void ClearResolvingCache() {
		}
	}
}
