/*
 * A typed list of members built on CollectionBase. GetEnumerable yields its items lazily, in list
 * order, as IElement.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public class MemberElementCollection : CollectionBase, IMemberElementCollection {
		public int Add(IMemberElement member) {
			return List.Add(member);
		}
		public System.Collections.Generic.IEnumerable<IElement> GetEnumerable() {
			foreach (IElement member in List)
				yield return member;
		}
		public IMemberElement this[int index] {
			get { return (IMemberElement)List[index]; }
		}
	}
}
