/*
 * A CollectionBase list of TextRange values, read back through a typed indexer.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class TextRangeCollection : CollectionBase, ITextRangeCollection {
		public int Add(TextRange range) {
			// Goes through List rather than InnerList, so CollectionBase's validation hooks run.
			return List.Add(range);
		}

		public TextRange this[int index] {
			get { return (TextRange)List[index]; }
		}
	}
}
