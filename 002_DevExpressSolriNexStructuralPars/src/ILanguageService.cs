namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What the parser needs to know about the language of the code being parsed.
	/// </summary>
	public interface ILanguageService {
		bool IsBasic { get; }
		bool IsCPlusPlus { get; }
	}
}
