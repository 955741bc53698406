using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Tag prefix registrations by prefix; prefixes compare without regard to case, as in markup.
	/// </summary>
	public class TagPrefixInfoDictionary : Dictionary<string, TagPrefixInfoList> {
		public TagPrefixInfoDictionary() : base(StringComparer.OrdinalIgnoreCase) {
		}
		public void AddTagPrefix(TagPrefixInfo info) {
			TagPrefixInfoList list;
			if (!TryGetValue(info.Name, out list))
				this[info.Name] = list = new TagPrefixInfoList();
			list.Add(info);
		}
	}
}
