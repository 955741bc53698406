// Stands in for AssemblyReferenceManager.cs (issue 10) while that file is out of the build: only
// the members the resolver reads. Drop this file when AssemblyReferenceManager.cs joins.
using System.IO;
using System.Reflection;

namespace DevExpress.SolriNex.StructuralParser {
	public class AssemblyReferenceManager {
		static AssemblyReferenceManager _Instance;
		static readonly object _InstanceLock = new object();
		AssemblyReferenceCollection _Assemblies = new AssemblyReferenceCollection();

		public AssemblyReferenceCollection Assemblies {
			get { return _Assemblies; }
		}
		/// <summary>
		/// The reference for an assembly file; a file not yet referenced is loaded and added.
		/// </summary>
		public AssemblyReference GetAssemblyReference(string path) {
			foreach (AssemblyReference reference in _Assemblies)
				if (string.Compare(reference.FilePath, path, true) == 0)
					return reference;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
				return null;
			AssemblyReference result = new AssemblyReference(path, new ReflectionAssemblyModel(Assembly.LoadFrom(path)));
			_Assemblies.Add(result);
			return result;
		}
		/// <summary>
		/// The path of the core library (mscorlib) of the running framework.
		/// </summary>
		public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly, DevExpress.DXCore.MetaData.ScopeOptions options) {
			AssemblyReference result = GetAssemblyReference(assembly.FilePath);
			return result == null ? assembly : result;
		}
		public void RemoveAssemblyReference(ProjectElement project, AssemblyReference assembly) {
		}
		public string GetAssemblyPath(string assemblyName) {
			return null;
		}
		public string GetVBRuntimeAssemblyPath() {
			return null;
		}
		public string GetCoreAssemblyPath() {
			return typeof(object).Assembly.Location;
		}
		public IElement FindElementByFullName(string assemblyPath, string fullName, bool caseSensitive) {
			AssemblyReference reference = GetAssemblyReference(assemblyPath);
			return reference == null ? null : reference.FindElementByFullName(fullName, true, caseSensitive);
		}
		public static AssemblyReferenceManager Instance {
			get {
				lock (_InstanceLock) {
					if (_Instance == null)
						_Instance = new AssemblyReferenceManager();
					return _Instance;
				}
			}
		}
	}
}
