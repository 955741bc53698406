using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Values stored by name; a lookup may match the name exactly or without regard to case.
	/// </summary>
	public class HybridObjectStorage {
		Hashtable _Exact = new Hashtable();
		Hashtable _IgnoreCase = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public void Add(string key, object value) {
			_Exact[key] = value;
			_IgnoreCase[key] = value;
		}
		public bool Contains(string key, bool ignoreCase) {
			return ignoreCase ? _IgnoreCase.ContainsKey(key) : _Exact.ContainsKey(key);
		}
		public object Get(string key, bool ignoreCase) {
			return ignoreCase ? _IgnoreCase[key] : _Exact[key];
		}
	}
}
