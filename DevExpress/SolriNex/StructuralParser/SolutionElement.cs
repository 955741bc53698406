using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The open solution: its projects are its nodes; the caches of its projects and assemblies
	/// are kept in the ".cache" folder beside its solution file.
	/// </summary>
	public class SolutionElement : LanguageElement {
		string _FilePath;

		public SolutionElement(string name, string filePath) : base(name) {
			_FilePath = filePath;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Solution; }
		}
		public void AddProject(ProjectElement project) {
			AddNode(project);
			project.Solution = this;
		}
		/// <summary>
		/// The ".cache" folder beside the solution file; empty when the solution has no file.
		/// </summary>
		public string GetStorageBasePath() {
			if (string.IsNullOrEmpty(_FilePath))
				return string.Empty;
			return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_FilePath)), ".cache");
		}
		/// <summary>
		/// The resolver keeps no results between calls, so there is nothing to drop.
		/// </summary>
		public void ClearResolvingCache() {
		}
	}
}
