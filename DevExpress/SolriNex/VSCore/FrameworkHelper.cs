using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.VSCore
{
	/// <summary>
	/// Finds the assemblies of the running framework: the shared ones in its runtime folder, the
	/// reference ones in its Facades folder.
	/// </summary>
	public static class FrameworkHelper
	{
		public static string GetActiveMSCorLibPath()
		{
			return typeof(object).Assembly.Location;
		}
		public static string GetVBRuntimeLibPath()
		{
			return GetAssemblyPath("Microsoft.VisualBasic");
		}
		/// <summary>
		/// The shared assembly with the simple name, or null when the runtime folder has none.
		/// </summary>
		public static string GetAssemblyPath(string assemblyName)
		{
			return GetAssemblyPath(assemblyName, new string[] { RuntimeEnvironment.GetRuntimeDirectory() });
		}
		public static string[] GetAssemblyFoldersPaths()
		{
			string facades = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "Facades");
			return Directory.Exists(facades) ? new string[] { facades } : new string[0];
		}
		/// <summary>
		/// The first "name.dll" or "name.exe" in the folders, or null.
		/// </summary>
		public static string GetAssemblyPath(string assemblyName, string[] folders)
		{
			if (string.IsNullOrEmpty(assemblyName) || folders == null)
				return null;
			foreach (string folder in folders)
				foreach (string extension in new string[] { ".dll", ".exe" })
				{
					string path = Path.Combine(folder, assemblyName + extension);
					if (File.Exists(path))
						return path;
				}
			return null;
		}
	}
}
