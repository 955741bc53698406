namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A namespace that a page or markup file imports, with the assembly it comes from (null when
	/// any assembly may hold it).
	/// </summary>
	public class NamespaceInfo {
		string _NamespaceName;
		string _AssemblyName;

		public NamespaceInfo(string namespaceName, string assemblyName) {
			_NamespaceName = namespaceName;
			_AssemblyName = assemblyName;
		}
		public string NamespaceName {
			get { return _NamespaceName; }
		}
		public string AssemblyName {
			get { return _AssemblyName; }
		}
	}
}
