using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A list of language elements; adding a collection adds its elements.
	/// </summary>
	public class LanguageElementCollection : CollectionBase {
		public void Add(LanguageElement element) {
			List.Add(element);
		}
		public LanguageElement this[int index] {
			get { return (LanguageElement)List[index]; }
		}
		public void Add(LanguageElementCollection elements) {
			foreach (LanguageElement element in elements)
				List.Add(element);
		}
	}
}
