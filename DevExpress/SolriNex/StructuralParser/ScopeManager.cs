using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.DXCore.AssemblyParser;
using DevExpress.DXCore.IO;
using DevExpress.DXCore.MetaData;
using DevExpress.DXCore.MetaData.Internal;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The metadata scopes of the assembly files the models read, opened through the assembly
	/// reader once per file and write time (a file written since is read again) and kept until
	/// CloseAll.
	/// </summary>
	public static class ScopeManager {
		static Dictionary<string, KeyValuePair<DateTime, MetaDataScope>> _Scopes = new Dictionary<string, KeyValuePair<DateTime, MetaDataScope>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Reads the file's metadata; a file that is not a managed assembly throws ArgumentException.
		/// </summary>
		internal static MetaDataScope OpenScope(string path, ScopeOptions options) {
			lock (_Scopes) {
				KeyValuePair<DateTime, MetaDataScope> scope;
				DateTime writeTime = System.IO.File.GetLastWriteTimeUtc(path);
				if (!_Scopes.TryGetValue(path, out scope) || scope.Key != writeTime) {
					scope = new KeyValuePair<DateTime, MetaDataScope>(writeTime, new MetaDataScope(new AssemblyFile(new PEImage(path)).MetaData));
					_Scopes[path] = scope;
				}
				return scope.Value;
			}
		}
		public static void CloseAll() {
			lock (_Scopes)
				_Scopes.Clear();
		}
		/// <summary>
		/// The file of a referenced assembly with the full name, else the shared assembly with its
		/// simple name.
		/// </summary>
		public static string GetAssemblyPath(string fullName) {
			foreach (AssemblyReference reference in AssemblyReferenceManager.Instance.Assemblies)
				if (string.Compare(reference.FullName, fullName, true) == 0 && !string.IsNullOrEmpty(reference.FilePath))
					return reference.LocalPath;
			return FrameworkHelper.GetAssemblyPath(new AssemblyName(fullName).Name);
		}
	}
}
