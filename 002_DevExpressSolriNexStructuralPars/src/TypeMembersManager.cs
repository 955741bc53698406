namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Keeps the members of cached types, with the cache they are read from.
	/// </summary>
	public class TypeMembersManager {
		SourceCacheManager _CacheManager;

		internal TypeMembersManager(SourceCacheManager cacheManager) {
			_CacheManager = cacheManager;
		}
	}
}
