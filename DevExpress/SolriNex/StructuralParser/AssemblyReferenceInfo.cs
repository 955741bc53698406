using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// One row of the assembly cache table: an assembly file, the GUID of its cache, and the size
	/// and write time the file had when it was cached.
	/// </summary>
	public class AssemblyReferenceInfo {
		string _Path;
		string _Guid;
		DateTime _LastWriteTime;
		long _LastFileSize;

		public AssemblyReferenceInfo() {
		}
		public AssemblyReferenceInfo(string path, string guid, DateTime lastWriteTime, long lastFileSize) {
			_Path = path;
			_Guid = guid;
			_LastWriteTime = lastWriteTime;
			_LastFileSize = lastFileSize;
		}
		public string Path {
			get { return _Path; }
			set { _Path = value; }
		}
		public string Guid {
			get { return _Guid; }
			set { _Guid = value; }
		}
		public DateTime LastWriteTime {
			get { return _LastWriteTime; }
			set { _LastWriteTime = value; }
		}
		public long LastFileSize {
			get { return _LastFileSize; }
			set { _LastFileSize = value; }
		}
		/// <summary>
		/// A missing file, another size or another write time counts as changed. Times are compared
		/// to the second, the precision the table file keeps them in.
		/// </summary>
		public bool WasChanged(string path) {
			FileInfo fileInfo = new FileInfo(path);
			if (!fileInfo.Exists || fileInfo.Length != _LastFileSize)
				return true;
			return fileInfo.LastWriteTime.Ticks / TimeSpan.TicksPerSecond != _LastWriteTime.Ticks / TimeSpan.TicksPerSecond;
		}
		/// <summary>
		/// An assembly of the running framework: its file lies under the folder that holds the
		/// framework's runtime folder (and so its shared assemblies).
		/// </summary>
		public static bool IsSystemAssembly(string path) {
			if (string.IsNullOrEmpty(path))
				return false;
			string runtimeFolder = RuntimeEnvironment.GetRuntimeDirectory().TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
			string frameworkFolder = System.IO.Path.GetDirectoryName(runtimeFolder) + System.IO.Path.DirectorySeparatorChar;
			return System.IO.Path.GetFullPath(path).StartsWith(frameworkFolder, StringComparison.OrdinalIgnoreCase);
		}
	}
}
