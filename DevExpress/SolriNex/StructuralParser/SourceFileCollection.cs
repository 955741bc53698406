/*
 * A list of source files, added to and indexed as ISourceFile.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class SourceFileCollection : CollectionBase, ISourceFileCollection {
		public int Add(ISourceFile file) {
			return List.Add(file);
		}

		public ISourceFile this[int index] {
			get { return (ISourceFile)List[index]; }
		}
	}
}
