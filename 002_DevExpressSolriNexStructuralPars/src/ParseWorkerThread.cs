namespace DevExpress.SolriNex.StructuralParser.Provider {
	/// <summary>
	/// The background parser. The files are handed in parsed, so nothing parses behind the
	/// cache's back: IsParsing stays false.
	/// </summary>
	public class ParseWorkerThread {
		static readonly ParseWorkerThread _Instance = new ParseWorkerThread();

		public static ParseWorkerThread Instance {
			get { return _Instance; }
		}
		public bool IsParsing {
			get { return false; }
		}
	}
}
