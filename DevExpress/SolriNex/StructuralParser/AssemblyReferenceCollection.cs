/*
 * A typed list of assembly references over CollectionBase: Add returns the new item's index,
 * Remove drops the first equal item, and ToArray copies them in list order.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class AssemblyReferenceCollection : CollectionBase {
		public int Add(AssemblyReference reference) {
			return List.Add(reference);
		}
		public void Remove(AssemblyReference reference) {
			List.Remove(reference);
		}
		public AssemblyReference[] ToArray() {
			AssemblyReference[] result = new AssemblyReference[Count];
			List.CopyTo(result, 0);
			return result;
		}
		public AssemblyReference this[int index] {
			get { return (AssemblyReference)List[index]; }
		}
	}
}
