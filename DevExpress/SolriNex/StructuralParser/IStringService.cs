using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The string utilities the parser reaches through ParserServices.StringService.
	/// </summary>
	public interface IStringService
	{
		string[] FillArray(string text, int length);
		string SetText(string text, SourceRange[] ranges, string newText, out SourceRange[] newRanges);
		bool IsNullOrEmpty(string value);
	}
}
