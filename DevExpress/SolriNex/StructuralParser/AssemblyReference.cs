using System;
using System.Reflection;
using DevExpress.DXCore.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An assembly a project references, known by its file or by its full name (with the file it
	/// was read from), with the model of the types read from it. The model is created by
	/// AssemblyReferenceManager the first time it is asked for.
	/// </summary>
	public class AssemblyReference : LanguageElement {
		string _FilePath;
		string _FullName;
		AssemblyModelBase _AssemblyModel;

		public AssemblyReference(string filePath) : base(System.IO.Path.GetFileNameWithoutExtension(filePath)) {
			_FilePath = filePath;
		}
		/// <summary>
		/// A reference by full name; the code base of the name (set when it was read from a file)
		/// is its file.
		/// </summary>
		public AssemblyReference(AssemblyName assemblyName) : base(assemblyName.Name) {
			_FullName = assemblyName.FullName;
			_FilePath = assemblyName.CodeBase;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AssemblyReference; }
		}
		public string FilePath {
			get { return _FilePath; }
		}
		public string LocalPath {
			get { return PathUtils.GetLocalPath(_FilePath); }
		}
		public bool HasFullName {
			get { return !string.IsNullOrEmpty(_FullName); }
		}
		public new string FullName {
			get { return _FullName; }
		}
		public new AssemblyModelBase AssemblyModel {
			get {
				// The manager's lock: models are made on the parsing thread too.
				AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
				lock (manager) {
					if (_AssemblyModel == null)
						_AssemblyModel = manager.CreateAssemblyModel(this);
					return _AssemblyModel;
				}
			}
		}
		/// <summary>
		/// The same assembly: equal full names, or else equal local paths (case ignored).
		/// </summary>
		public bool IsEqual(AssemblyReference reference) {
			if (reference == null)
				return false;
			if (HasFullName && reference.HasFullName)
				return string.Compare(_FullName, reference._FullName, true) == 0;
			return !string.IsNullOrEmpty(_FilePath) && string.Compare(LocalPath, reference.LocalPath, true) == 0;
		}
		/// <summary>
		/// The model reads the assembly again the next time it is asked.
		/// </summary>
		public void InvalidateAssembly() {
			if (_AssemblyModel != null)
				_AssemblyModel.Invalidate();
		}
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive) {
			return FindElementByFullName(fullName, cache, caseSensitive, true);
		}
		/// <summary>
		/// The namespace or type with the full name, nested types by "Outer.Inner"; with complete a
		/// type comes with its members. The model keeps every element it read, so cache changes
		/// nothing.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete) {
			AssemblyModelBase model = AssemblyModel;
			if (model == null)
				return null;
			model.LoadIfNeeded();
			IElement result = model.FindElementByFullName(fullName, caseSensitive);
			if (result != null && complete)
				model.CompleteElementIfNeeded(result);
			return result;
		}
		/// <summary>
		/// The extension methods with the name that the static types of the namespace declare.
		/// </summary>
		public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive) {
			IElementCollection result = new IElementCollection();
			IElement ns = FindElementByFullName(nameSpace, true, isCaseSensitive, false) as INamespaceElement;
			if (ns == null)
				return result;
			foreach (IElement type in ns.Children) {
				if (!(type is ITypeElement))
					continue;
				AssemblyModel.CompleteElementIfNeeded(type);
				foreach (IElement member in type.Children) {
					IMethodElement method = member as IMethodElement;
					if (method != null && method.IsExtensionMethod() && LiteModelUtils.NamesMatch(method.Name, name, isCaseSensitive))
						result.Add(method);
				}
			}
			return result;
		}
	}
}
