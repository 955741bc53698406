namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What the resolver may search: assemblies referenced by the project and extern aliases.
	/// </summary>
	public class SourceTreeResolverOptions {
		public static readonly SourceTreeResolverOptions Default = new SourceTreeResolverOptions();
		bool _SearchInAssemblies = true;
		bool _ResolveAliases = true;
		bool _CacheElementsFromAssemblies = true;

		public bool SearchInAssemblies {
			get { return _SearchInAssemblies; }
			set { _SearchInAssemblies = value; }
		}
		public bool ResolveAliases {
			get { return _ResolveAliases; }
			set { _ResolveAliases = value; }
		}
		public bool CacheElementsFromAssemblies {
			get { return _CacheElementsFromAssemblies; }
			set { _CacheElementsFromAssemblies = value; }
		}
	}
}
