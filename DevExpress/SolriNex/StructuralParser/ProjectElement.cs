using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A project: its source files (each knows the project through AssignProject), its assembly
	/// references and its settings. Lookups by full name walk the namespaces and types of its
	/// files.
	/// </summary>
	public class ProjectElement : LanguageElement, IProjectElement {
		string _FilePath;
		string _RootNamespace;
		string _AssemblyName;
		SourceFileCollection _Files = new SourceFileCollection();
		AssemblyReferenceCollection _References = new AssemblyReferenceCollection();
		Hashtable _Aliases = new Hashtable();
		StringCollection _ImportedNamespaces = new StringCollection();
		ProjectSourceModelCache _SourceModel;
		SolutionElement _Solution;
		string[] _Defines = new string[0];

		public ProjectElement(string name, string filePath) : base(name) {
			_FilePath = filePath;
			_AssemblyName = name;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.Project; }
		}
		public void AddFile(SourceFile file) {
			_Files.Add(file);
			file.AssignProject(this);
		}
		public void AddReference(AssemblyReference reference, string alias) {
			_References.Add(reference);
			if (!String.IsNullOrEmpty(alias))
				_Aliases[alias] = reference;
		}
		public string FilePath {
			get { return _FilePath; }
		}
		public ProjectSourceModelCache SourceModel {
			get {
				if (_SourceModel == null)
					_SourceModel = new ProjectSourceModelCache(this);
				return _SourceModel;
			}
		}
		public SolutionElement Solution {
			get { return _Solution; }
			set { _Solution = value; }
		}
		/// <summary>
		/// The conditional compilation symbols.
		/// </summary>
		public string[] Defines {
			get { return _Defines; }
			set { _Defines = value; }
		}
		/// <summary>
		/// The project of loose files that belong to no project; its symbols are not cached on disk.
		/// </summary>
		public bool IsMiscProject {
			get { return false; }
		}
		/// <summary>
		/// Whether the root namespace is put before every declaration of the project, as Basic does.
		/// </summary>
		public bool SupportsRootNamespace {
			get { return ParserServices.LanguageService != null && ParserServices.LanguageService.IsBasic; }
		}
		/// <summary>
		/// Symbols the language declares in every project; a C#-like project has none.
		/// </summary>
		public LanguageElementCollection GetDefaultProjectSymbols() {
			return null;
		}
		/// <summary>
		/// The files are the caller's parsed trees, kept as handed in: there is no parsed copy to
		/// release or to read again from disk.
		/// </summary>
		public void ReleaseDiskFile(SourceFile file) {
		}
		public void SynchronizeDiskFile(string path, object document) {
		}
		public string RootNamespace {
			get { return _RootNamespace; }
			set { _RootNamespace = value; }
		}
		public string AssemblyName {
			get { return _AssemblyName; }
		}
		public string[] FriendAssemblyNames {
			get { return SourceModel.FriendAssemblyNames; }
		}
		public bool CanUseAspImportedNamespaces {
			get { return false; }
		}
		public bool IsWebSite {
			get { return false; }
		}
		public bool HasNativeCompileOptions {
			get { return false; }
		}
		public bool IsCaseSensitiveLanguage {
			get { return ParserServices.LanguageService == null || ParserServices.LanguageService.IsCaseSensitive; }
		}
		public StringCollection ImportedNamespaces {
			get { return _ImportedNamespaces; }
		}
		public NodeList AllFiles {
			get {
				NodeList result = new NodeList();
				foreach (ISourceFile file in _Files)
					result.Add(file);
				return result;
			}
		}
		public string GetFullPath(string path) {
			if (String.IsNullOrEmpty(_FilePath) || Path.IsPathRooted(path))
				return path;
			return Path.Combine(Path.GetDirectoryName(_FilePath), path);
		}
		public bool IsCaseSensitive(IElement element) {
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService == null || languageService.IsLanguageCaseSensitive(element);
		}
		public ISourceFileCollection GetAllFiles() {
			return _Files;
		}
		public SourceFile FindDiskFile(ISourceFile file) {
			return file == null ? null : FindDiskFile(file.Name);
		}
		public SourceFile FindDiskFile(string path) {
			foreach (ISourceFile file in _Files)
				if (String.Compare(file.Name, path, StringComparison.OrdinalIgnoreCase) == 0)
					return file as SourceFile;
			return null;
		}
		ISourceFile IProjectElement.FindDiskFile(ISourceFile file) {
			return FindDiskFile(file);
		}
		ISourceFile IProjectElement.FindDiskFile(string path) {
			return FindDiskFile(path);
		}
		/// <summary>
		/// The files that declare something with the name.
		/// </summary>
		public FilteredSourceFile[] FilterDiskFiles(string name) {
			ArrayList result = new ArrayList();
			foreach (ISourceFile file in _Files)
				foreach (IElement element in file.AllChildren)
					if (element.Name == name && (element is IMemberElement || element is INamespaceElement)) {
						result.Add(new FilteredSourceFile(file));
						break;
					}
			return (FilteredSourceFile[])result.ToArray(typeof(FilteredSourceFile));
		}
		public IElement FindElementByFullName(string fullName) {
			return FindElementByFullName(fullName, IsCaseSensitiveLanguage);
		}
		public IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool searchInReferences, bool caseSensitive) {
			IElement result = FindElementByFullName(fullName, caseSensitive);
			if (result == null)
				result = FindByFullNameInsideAssemblies(fullName, searchInReferences, caseSensitive);
			return result;
		}
		IElement FindElementByFullName(string fullName, bool caseSensitive) {
			if (String.IsNullOrEmpty(fullName))
				return null;
			foreach (ISourceFile file in _Files) {
				IElement result = FindByPath(file, fullName.Split('.'), 0, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Walks the parts of a dotted name down through namespaces (whose own names may be
		/// dotted) and types.
		/// </summary>
		static IElement FindByPath(IElement scope, string[] parts, int index, bool caseSensitive) {
			if (index == parts.Length)
				return scope;
			foreach (IElement child in scope.Children) {
				if (!(child is INamespaceElement) && !(child is ITypeElement))
					continue;
				string[] childParts = child.Name == null ? new string[0] : child.Name.Split('.');
				if (index + childParts.Length > parts.Length)
					continue;
				bool matches = childParts.Length > 0;
				for (int i = 0; i < childParts.Length && matches; i++)
					matches = LiteModelUtils.NamesMatch(childParts[i], parts[index + i], caseSensitive);
				if (!matches)
					continue;
				IElement result = FindByPath(child, parts, index + childParts.Length, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		public IElement FindElementInsideNamespace(string namespaceName, string name, bool caseSensitive) {
			return FindElementByFullName(String.IsNullOrEmpty(namespaceName) ? name : namespaceName + "." + name, caseSensitive);
		}
		public IElement FindElementInsideDefaultNamespace(string name, bool caseSensitive) {
			return FindElementInsideNamespace(_RootNamespace, name, caseSensitive);
		}
		public IElement FindElementInsideParentNamespace(IElement start, string name) {
			for (INamespaceElement ns = start == null ? null : start.ParentNamespace; ns != null; ns = ns.ParentNamespace) {
				IElement result = FindElementInsideNamespace(ns.FullName, name, IsCaseSensitive(start));
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// C++ include files; a C#-like project has none.
		/// </summary>
		public IElement FindElementInsideIncludes(string fileName, string name) {
			return null;
		}
		public IElement FindByFullNameInsideAssemblies(string fullName, bool searchInReferences, bool caseSensitive) {
			if (!searchInReferences)
				return null;
			foreach (AssemblyReference reference in _References) {
				IElement result = reference.FindElementByFullName(fullName, true, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		public AssemblyReference FindAssemblyByAlias(string alias) {
			return alias == null ? null : _Aliases[alias] as AssemblyReference;
		}
		/// <summary>
		/// The extension methods with the name declared by the static types of the namespace.
		/// </summary>
		public IElementCollection FindExtensionMethods(string namespaceName, string name, bool caseSensitive) {
			IElementCollection result = new IElementCollection();
			INamespaceElement ns = FindElementByFullName(namespaceName, caseSensitive) as INamespaceElement;
			if (ns == null)
				return result;
			foreach (IElement type in ns.Children) {
				if (!(type is ITypeElement))
					continue;
				foreach (IElement member in type.Children) {
					IMethodElement method = member as IMethodElement;
					if (method != null && method.IsExtensionMethod() && LiteModelUtils.NamesMatch(method.Name, name, caseSensitive))
						result.Add(method);
				}
			}
			return result;
		}
		/// <summary>
		/// Members of the project's modules (Basic) with the name: members of a module are seen
		/// without qualification.
		/// </summary>
		public IElementCollection GetModuleMembers(string name) {
			IElementCollection result = new IElementCollection();
			foreach (ISourceFile file in _Files)
				foreach (IElement element in file.AllChildren)
					if (element is IModuleElement)
						foreach (IElement member in element.Children)
							if (LiteModelUtils.NamesMatch(member.Name, name, IsCaseSensitiveLanguage))
								result.Add(member);
			return result;
		}
		public IElementFilter GetDirectlyVisibleMembersFilter() {
			return new ElementTypeFilter(LanguageElementType.Module);
		}
		/// <summary>
		/// The project imports and the namespaces the file's using directives name.
		/// </summary>
		public StringCollection GetFileImportedNamespaces(ISourceFile file) {
			StringCollection result = new StringCollection();
			foreach (string ns in _ImportedNamespaces)
				result.Add(ns);
			if (file == null)
				return result;
			foreach (IElement child in file.Children)
				if (child is INamespaceReference && !result.Contains(child.Name))
					result.Add(child.Name);
			return result;
		}
		public bool IsBuiltInType(IElement start, string name) {
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService != null && languageService.IsBuiltInType(name);
		}
		public string GetFullTypeName(IElement start, string name) {
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService == null ? name : languageService.GetFullTypeName(name, languageService.GetLanguageID(start));
		}
	}
}
