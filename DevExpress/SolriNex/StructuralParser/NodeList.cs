/*
 * Keeps elements in insertion order; the indexer casts each stored item back to IElement.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class NodeList : CollectionBase {
		public int Add(IElement node) {
			return List.Add(node);
		}
		public IElement this[int index] {
			get { return (IElement)List[index]; }
		}
	}
}
