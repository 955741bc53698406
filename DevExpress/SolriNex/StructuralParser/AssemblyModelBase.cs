using DevExpress.DXCore.MetaData;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The model of a referenced assembly: its namespaces and types, read once when first asked
	/// (LoadIfNeeded); a type's members are read when the type is completed.
	/// </summary>
	public abstract class AssemblyModelBase : IAssemblyModel {
		AssemblyReference _Assembly;
		bool _Loaded;

		protected AssemblyModelBase(AssemblyReference assembly) {
			_Assembly = assembly;
		}
		public AssemblyReference Assembly {
			get { return _Assembly; }
		}
		IElement IAssemblyModel.Assembly {
			get { return _Assembly; }
		}
		public string Name {
			get { return _Assembly == null ? null : _Assembly.Name; }
		}
		public abstract string[] FriendAssemblyNames { get; }

		public void LoadIfNeeded() {
			LoadIfNeeded(ScopeOptions.None);
		}
		public void LoadIfNeeded(ScopeOptions options) {
			lock (this) {
				if (_Loaded)
					return;
				Load(options);
				_Loaded = true;
			}
		}
		/// <summary>
		/// The next LoadIfNeeded reads the assembly again.
		/// </summary>
		public void Invalidate() {
			lock (this)
				_Loaded = false;
		}
		protected abstract void Load(ScopeOptions options);

		public IElement FindElementByFullName(string fullName, bool caseSensitive) {
			return FindElementByFullName(fullName, true, caseSensitive);
		}
		public abstract IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool caseSensitive);

		public void CompleteElementIfNeeded(IElement element) {
			CompleteElement(element, false);
		}
		/// <summary>
		/// Reads the members of a type of this model that has not got them yet; full makes no
		/// difference, since the model reads all of a type's members at once.
		/// </summary>
		public abstract void CompleteElement(IElement element, bool full);
	}
}
