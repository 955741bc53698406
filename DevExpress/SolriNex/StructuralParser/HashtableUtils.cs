using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public static class HashtableUtils {
		/// <summary>
		/// A table keyed by names, compared with or without regard to case.
		/// </summary>
		public static Hashtable CreateHashtable(bool caseSensitive) {
			if (caseSensitive)
				return new Hashtable();
			return new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
	}
}
