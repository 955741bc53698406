// Stands in for ProjectSourceModelCache.cs (issue 10) while that file is out of the build: only the
// members the resolver reads, over an empty project cache. Drop this file when that one joins.
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class ProjectSourceModelCache {
		Hashtable _FileTables = new Hashtable();
		IElementCollection _RootProjectSymbols = new IElementCollection();
		Hashtable _FileSnapshots = new Hashtable();

		public Hashtable FileTables {
			get { return _FileTables; }
		}
		public IElementCollection RootProjectSymbols {
			get { return _RootProjectSymbols; }
		}
		public IElementCollection GetFileSnapshotList(string fileName) {
			return _FileSnapshots[fileName] as IElementCollection;
		}
		public void CompleteElementIfNeeded(IElement element) {
		}
	}
}
