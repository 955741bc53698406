using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A list of elements, in the order they were added.
	/// </summary>
	public partial class IElementCollection : CollectionBase {
		public int Add(IElement element) {
			return List.Add(element);
		}

		public IElement this[int index] {
			get { return (IElement)List[index]; }
			set { List[index] = value; }
		}
	}
}
