/*
 * Finds a tag's attributes among its owner's children and stores only the owner, so each lookup,
 * count or enumeration walks Children again.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The attributes among a tag's nodes, found by name without regard to case.
	/// </summary>
	public class HtmlAttributeCollection : IEnumerable {
		IElement _Owner;

		public HtmlAttributeCollection(IElement owner) {
			_Owner = owner;
		}
		/// <summary>
		/// Returns the first attribute whose name matches regardless of case, or null if none does;
		/// a later attribute with the same name is never returned.
		/// </summary>
		public HtmlAttribute this[string name] {
			get {
				foreach (IElement child in _Owner.Children) {
					HtmlAttribute attribute = child as HtmlAttribute;
					if (attribute != null && String.Compare(attribute.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						return attribute;
				}
				return null;
			}
		}
		ArrayList GetAttributes() {
			ArrayList result = new ArrayList();
			foreach (IElement child in _Owner.Children)
				if (child is HtmlAttribute)
					result.Add(child);
			return result;
		}
		/// <summary>
		/// The index counts attributes only: with children [text, a, b], index 1 gives b.
		/// </summary>
		public HtmlAttribute this[int index] {
			get { return (HtmlAttribute)GetAttributes()[index]; }
		}
		public int Count {
			get { return GetAttributes().Count; }
		}
		public IEnumerator GetEnumerator() {
			return GetAttributes().GetEnumerator();
		}
	}
}
