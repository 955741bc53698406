/*
 * A CollectionBase list of type elements, with a way to collect the types directly under an
 * element.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class TypeElementCollection : CollectionBase, ITypeElementCollection {
		public int Add(ITypeElement type) {
			// Adding goes through List, where CollectionBase rejects a null value with
			// ArgumentNullException.
			return List.Add(type);
		}
		/// <summary>
		/// The types among an element's children.
		/// </summary>
		public static TypeElementCollection FromChildren(IElement element) {
			TypeElementCollection result = new TypeElementCollection();
			// Looks only at direct children, so a type nested inside a child type is not included.
			foreach (IElement child in element.Children)
				if (child is ITypeElement)
					result.Add((ITypeElement)child);
			return result;
		}
	}
}
