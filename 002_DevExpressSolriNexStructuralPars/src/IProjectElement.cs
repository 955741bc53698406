namespace DevExpress.SolriNex.StructuralParser {
	public interface IProjectElement : IElement {
		ProjectSourceModelCache SourceModel { get; }
		string RootNamespace { get; }
		string AssemblyName { get; }
		string[] FriendAssemblyNames { get; }
		bool CanUseAspImportedNamespaces { get; }
		bool IsCaseSensitiveLanguage { get; }
		System.Collections.Specialized.StringCollection ImportedNamespaces { get; }
		bool HasNativeCompileOptions { get; }
	}
}
