using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The open solution: its projects are its nodes; the caches of its assemblies are kept in
	/// the folder of its solution file.
	/// </summary>
	public class SolutionElement : LanguageElement {
		string _FilePath;

		public SolutionElement(string name, string filePath) : base(name) {
			_FilePath = filePath;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Solution; }
		}
		public string FilePath {
			get { return _FilePath; }
		}
		public void AddProject(ProjectElement project) {
			AddNode(project);
		}
		/// <summary>
		/// The folder of the solution file; empty when the solution has no file.
		/// </summary>
		public string GetStorageBasePath() {
			if (string.IsNullOrEmpty(_FilePath))
				return string.Empty;
			return Path.GetDirectoryName(Path.GetFullPath(_FilePath));
		}
	}
}
