using System;

namespace DevExpress.DXCore.IO
{
	public static class PathUtils
	{
		/// <summary>
		/// The local file path of a file URI ("file:///c:/a.dll" gives "c:\a.dll"); any other path
		/// comes back as it is.
		/// </summary>
		public static string GetLocalPath(string path)
		{
			Uri uri;
			if (!string.IsNullOrEmpty(path) && Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsFile)
				return uri.LocalPath;
			return path;
		}
	}
}
