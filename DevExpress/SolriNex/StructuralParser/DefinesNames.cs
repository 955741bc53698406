/*
 * Maps each name to the list of file paths registered for it. AddDefineNames and Remove update
 * those lists one file at a time, and the indexer returns null for an unknown name instead of
 * throwing.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// For each macro name, the files that call it.
	/// </summary>
	public class DefinesNames : Dictionary<string, List<string>> {
		/// <summary>
		/// A name's list is created on first use, and a path is added to it at most once.
		/// </summary>
		public void AddDefineNames(List<string> names, string filePath) {
			if (names == null)
				return;
			foreach (string name in names) {
				List<string> files;
				if (!TryGetValue(name, out files))
					this[name] = files = new List<string>();
				if (!files.Contains(filePath))
					files.Add(filePath);
			}
		}
		/// <summary>
		/// Removing a path leaves the name's list in place, even when it becomes empty.
		/// </summary>
		public void Remove(List<string> names, string filePath) {
			if (names == null)
				return;
			foreach (string name in names) {
				List<string> files;
				if (TryGetValue(name, out files))
					files.Remove(filePath);
			}
		}
		public new List<string> this[string name] {
			get {
				List<string> files;
				return TryGetValue(name, out files) ? files : null;
			}
			set { base[name] = value; }
		}
	}
}
