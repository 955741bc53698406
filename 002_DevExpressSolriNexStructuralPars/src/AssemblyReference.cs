namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An assembly a project references, with the model of the types read from it.
	/// </summary>
	public class AssemblyReference {
		string _FilePath;
		IAssemblyModel _AssemblyModel;

		public AssemblyReference(string filePath, IAssemblyModel assemblyModel) {
			_FilePath = filePath;
			_AssemblyModel = assemblyModel;
		}
		public AssemblyReference(string filePath) : this(filePath, null) {
		}
		public AssemblyReference(System.Reflection.AssemblyName assemblyName) : this(new System.Uri(assemblyName.CodeBase).LocalPath, null) {
		}
		public string FilePath {
			get { return _FilePath; }
		}
		public IAssemblyModel AssemblyModel {
			get { return _AssemblyModel; }
		}
		public IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool caseSensitive) {
			if (_AssemblyModel == null)
				return null;
			return _AssemblyModel.FindElementByFullName(fullName, searchInNestedTypes, caseSensitive);
		}
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete) {
			return FindElementByFullName(fullName, true, caseSensitive);
		}
		public IElementCollection FindExtensionMethods(string namespaceName, string name, bool caseSensitive) {
			return null;
		}
	}
}
