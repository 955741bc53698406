namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A project's reference that stands for an assembly reference kept by the manager.
	/// </summary>
	public class AssemblyReferenceProxy : AssemblyReference {
		AssemblyReference _Assembly;

		public AssemblyReferenceProxy(AssemblyReference assembly) : base(assembly.FilePath) {
			_Assembly = assembly;
		}
		public AssemblyReference Assembly {
			get { return _Assembly; }
		}
	}
}
