/*
 * Supplies the active project and receives notices as cached files are updated, parsed and loaded,
 * with one before and one after notice around each update; it also supplies a project's
 * page-imported namespaces.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceModelService {
		IProjectElement ActiveProject { get; }
		void OnFarCacheInSync();
		void OnBeforeCacheElementUpdate(string fileName);
		void OnAfterCacheElementUpdate(string fileName);
		void OnProjectItemParsed(string fileName);
		void OnProjectItemLoaded(string fileName);
		System.Collections.Specialized.StringCollection GetAspImportedNamespaces(ProjectElement project);
	}
}
