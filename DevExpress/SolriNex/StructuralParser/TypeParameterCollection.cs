/*
 * A CollectionBase list of type parameters, read back through a typed indexer.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class TypeParameterCollection : CollectionBase, ITypeParameterCollection {
		public int Add(ITypeParameter parameter) {
			// Returns the new index, and rejects null through CollectionBase validation.
			return List.Add(parameter);
		}
		public ITypeParameter this[int index] {
			get { return (ITypeParameter)List[index]; }
		}
	}
}
