namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The language and document services; the host that runs the parser sets them.
	/// </summary>
	public static partial class ParserServices {
		static ILanguageService _LanguageService;
		static IDocumentServices _DocumentServices;

		public static ILanguageService LanguageService {
			get { return _LanguageService; }
			set { _LanguageService = value; }
		}

		public static IDocumentServices DocumentServices {
			get { return _DocumentServices; }
			set { _DocumentServices = value; }
		}
	}
}
