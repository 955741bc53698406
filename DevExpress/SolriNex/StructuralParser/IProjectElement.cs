using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A project: its source files, references and settings, and lookups over its symbols.
	/// </summary>
	public interface IProjectElement : IElement {
		ProjectSourceModelCache SourceModel { get; }
		string RootNamespace { get; }
		string AssemblyName { get; }
		string[] FriendAssemblyNames { get; }
		bool CanUseAspImportedNamespaces { get; }
		bool IsCaseSensitiveLanguage { get; }
		/// <summary>
		/// Namespaces the project imports into every file (Basic project imports).
		/// </summary>
		StringCollection ImportedNamespaces { get; }
		bool HasNativeCompileOptions { get; }
		bool IsCaseSensitive(IElement element);
		ISourceFileCollection GetAllFiles();
		ISourceFile FindDiskFile(ISourceFile file);
		ISourceFile FindDiskFile(string path);
		FilteredSourceFile[] FilterDiskFiles(string name);
		IElement FindElementByFullName(string fullName);
		/// <summary>
		/// Looks the full name up in the project's files, then (with searchInReferences) in its
		/// referenced assemblies.
		/// </summary>
		IElement FindElementByFullName(string fullName, bool searchInNestedTypes, bool searchInReferences, bool caseSensitive);
		IElement FindElementInsideNamespace(string namespaceName, string name, bool caseSensitive);
		IElement FindElementInsideDefaultNamespace(string name, bool caseSensitive);
		IElement FindElementInsideParentNamespace(IElement start, string name);
		IElement FindElementInsideIncludes(string fileName, string name);
		IElement FindByFullNameInsideAssemblies(string fullName, bool searchInReferences, bool caseSensitive);
		AssemblyReference FindAssemblyByAlias(string alias);
		IElementCollection FindExtensionMethods(string namespaceName, string name, bool caseSensitive);
		IElementCollection GetModuleMembers(string name);
		IElementFilter GetDirectlyVisibleMembersFilter();
		StringCollection GetFileImportedNamespaces(ISourceFile file);
		bool IsBuiltInType(IElement start, string name);
		string GetFullTypeName(IElement start, string name);
	}
}
