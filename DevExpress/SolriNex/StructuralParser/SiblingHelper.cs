using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Remembers the position of each child in its parent's child list, so the declarations that
	/// precede an element are found without searching the list again.
	/// </summary>
	public class SiblingHelper {
		Hashtable _Indexes = new Hashtable();

		/// <summary>
		/// The children of the element's parent that come before it, nearest first.
		/// </summary>
		public IElementCollection GetPreviousSiblings(IElement element) {
			IElementCollection result = new IElementCollection();
			if (element == null || element.Parent == null)
				return result;
			IElementCollection children = element.Parent.Children;
			object index = _Indexes[element];
			if (index == null) {
				for (int i = 0; i < children.Count; i++)
					_Indexes[children[i]] = i;
				index = _Indexes[element];
			}
			if (index == null)
				return result;
			for (int i = (int)index - 1; i >= 0; i--)
				result.Add(children[i]);
			return result;
		}
	}
}
