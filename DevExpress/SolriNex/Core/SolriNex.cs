using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The entry to the shared services: SolriNex.StrUtil is the one StringServices instance.
	/// </summary>
	public static class SolriNex
	{
		private static readonly object _Lock = new object();
		private static StringServices _StrUtil;

		/// <summary>
		/// Created and initialized on first use; initializing registers it with ParserServices.
		/// </summary>
		public static StringServices StrUtil
		{
			get
			{
				lock (_Lock)
				{
					if (_StrUtil == null)
					{
						StringServices service = new StringServices();
						_StrUtil = service;
						service.InitializeService(InitializeCause.Startup);
					}
					return _StrUtil;
				}
			}
		}

		/// <summary>
		/// Regular expressions that may name shared patterns as %Alias%.
		/// </summary>
		public static class RegEx
		{
			private static readonly Regex _AliasRef = new Regex("%(\\w+)%");
			private static readonly Hashtable _Aliases = new Hashtable();

			static RegEx()
			{
				_Aliases["HexNumber"] = "0[xX][0-9A-Fa-f]+";
				_Aliases["FloatOrIntNumber"] = "[-+]?(\\d+\\.?\\d*|\\.\\d+)([eE][-+]?\\d+)?";
			}

			/// <summary>
			/// Replaces each %Alias% with its pattern; unknown names stay as written.
			/// </summary>
			private static string Expand(string pattern)
			{
				return _AliasRef.Replace(pattern, delegate(Match m)
				{
					string alias = (string)_Aliases[m.Groups[1].Value];
					return alias == null ? m.Value : alias;
				});
			}

			public static bool IsMatch(string text, string pattern)
			{
				return Regex.IsMatch(text, Expand(pattern));
			}
		}

		/// <summary>
		/// String providers called by name with comma-separated parameters: "Set" stores
		/// "name,value".
		/// </summary>
		public static class Strings
		{
			private static readonly Hashtable _Variables = Hashtable.Synchronized(new Hashtable());

			public static string Get(string name, string parameters)
			{
				if (name == "Set")
				{
					int comma = parameters.IndexOf(',');
					if (comma >= 0)
						_Variables[parameters.Substring(0, comma)] = parameters.Substring(comma + 1);
				}
				return string.Empty;
			}
		}

		public static class Constants
		{
			/// <summary>Opens a text command such as «Caret».</summary>
			public const char TextCommandBegin = '«';
			/// <summary>Closes a text command.</summary>
			public const char TextCommandEnd = '»';
		}
	}
}
