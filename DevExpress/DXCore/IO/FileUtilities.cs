using System.IO;

namespace DevExpress.DXCore.IO
{
	/// <summary>
	/// Whole-file reads and writes of the cache files.
	/// </summary>
	public static class FileUtilities
	{
		public static byte[] ReadFile(string path)
		{
			return File.ReadAllBytes(path);
		}
		/// <summary>
		/// Writes all the stream holds, whatever its position.
		/// </summary>
		public static void WriteFile(string path, MemoryStream stream)
		{
			File.WriteAllBytes(path, stream.ToArray());
		}
		/// <summary>
		/// Creates the folder that the file <paramref name="filePath"/> goes into when it is missing.
		/// </summary>
		public static void CreateDirectoryIfNecessary(string filePath)
		{
			string folder = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
				Directory.CreateDirectory(folder);
		}
	}
}
