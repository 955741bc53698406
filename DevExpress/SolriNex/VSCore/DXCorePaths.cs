using System;
using System.IO;

namespace DevExpress.SolriNex.VSCore
{
	/// <summary>
	/// The folders the parser keeps its per-user data in.
	/// </summary>
	public class DXCorePaths
	{
		static readonly DXCorePaths _Instance = new DXCorePaths();

		public static DXCorePaths GetInstance()
		{
			return _Instance;
		}
		/// <summary>
		/// The user's local application data folder, in a SolriNex subfolder.
		/// </summary>
		public string UserPath
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolriNex"); }
		}
	}
}
