using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Holds the services the parser calls; each service registers itself here when it starts.
	/// </summary>
	public static partial class ParserServices
	{
		private static IStringService _StringService;

		public static void RegisterStringService(IStringService service)
		{
			_StringService = service;
		}

		public static void UnregisterStringService()
		{
			_StringService = null;
		}

		public static IStringService StringService
		{
			get
			{
				// SolriNex starts the string service on first use, and starting registers it here.
				if (_StringService == null && global::DevExpress.SolriNex.Core.SolriNex.StrUtil == null)
					return null;
				return _StringService;
			}
		}
	}
}
