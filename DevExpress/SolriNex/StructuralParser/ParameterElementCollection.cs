/*
 * Keeps parameters in the order added; Add returns the new item's index and the indexer casts
 * back.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class ParameterElementCollection : CollectionBase, IParameterElementCollection {
		public int Add(IParameterElement parameter) {
			return List.Add(parameter);
		}

		public IParameterElement this[int index] {
			get { return (IParameterElement)List[index]; }
		}
	}
}
