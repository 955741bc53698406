namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The source model and profiling services; the host that runs the parser registers them.
	/// </summary>
	public static partial class ParserServices {
		static ISourceModelService _SourceModelService;
		static IProfilingService _ProfilingService = new ProfilingService();

		public static ISourceModelService SourceModelService {
			get { return _SourceModelService; }
			set { _SourceModelService = value; }
		}
		public static bool HasSourceModelService {
			get { return _SourceModelService != null; }
		}
		public static bool HasLanguageService {
			get { return LanguageService != null; }
		}
		public static IProfilingService ProfilingService {
			get { return _ProfilingService; }
			set { _ProfilingService = value; }
		}
	}
}
