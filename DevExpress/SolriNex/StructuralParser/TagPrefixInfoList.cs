/*
 * Turns the registrations of one prefix into namespace-and-assembly pairs.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The registrations of one tag prefix.
	/// </summary>
	public class TagPrefixInfoList : List<TagPrefixInfo> {
		/// <summary>
		/// Builds one NamespaceInfo per registration, in list order. An empty list gives an empty
		/// result, not null.
		/// </summary>
		public List<NamespaceInfo> CreateNamespaceInfoList() {
			List<NamespaceInfo> result = new List<NamespaceInfo>();
			foreach (TagPrefixInfo info in this)
				result.Add(new NamespaceInfo(info.Namespace, info.Assembly));
			return result;
		}
	}
}
