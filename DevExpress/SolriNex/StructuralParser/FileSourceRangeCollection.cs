/*
 * A list of file ranges read by index, each cast back from the untyped list.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class FileSourceRangeCollection : CollectionBase {
		public FileSourceRange this[int index] {
			get { return (FileSourceRange)List[index]; }
		}
	}
}
