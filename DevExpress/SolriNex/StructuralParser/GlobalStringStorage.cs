using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// One shared instance of each name the assembly models read, so equal names share memory.
	/// </summary>
	public class GlobalStringStorage {
		Dictionary<string, string> _Strings = new Dictionary<string, string>();

		public string Get(string value) {
			if (value == null)
				return null;
			lock (_Strings) {
				string result;
				if (_Strings.TryGetValue(value, out result))
					return result;
				_Strings.Add(value, value);
				return value;
			}
		}
		public void ClearStrings() {
			lock (_Strings)
				_Strings.Clear();
		}
	}
}
