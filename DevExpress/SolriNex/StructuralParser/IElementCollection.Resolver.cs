using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	// The list operations the resolver uses.
	public partial class IElementCollection : IEnumerable<IElement> {
		/// <summary>
		/// A shared empty list for "nothing found" results; callers must not add to it.
		/// </summary>
		public static readonly IElementCollection Empty = new IElementCollection();

		public void AddRange(IEnumerable elements) {
			if (elements == null)
				return;
			foreach (IElement element in elements)
				Add(element);
		}
		public void Remove(IElement element) {
			List.Remove(element);
		}
		public void Sort(IComparer comparer) {
			InnerList.Sort(comparer);
		}
		public Array ToArray(Type elementType) {
			return InnerList.ToArray(elementType);
		}
		IEnumerator<IElement> IEnumerable<IElement>.GetEnumerator() {
			return GetEnumerable().GetEnumerator();
		}
		public IEnumerable<IElement> GetEnumerable() {
			foreach (IElement element in List)
				yield return element;
		}
	}
}
