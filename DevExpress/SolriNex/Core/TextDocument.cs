using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A document's text, read by one-based line and offset.
	/// </summary>
	public class TextDocument
	{
		private string _Text;

		public TextDocument(string text)
		{
			_Text = text == null ? string.Empty : text;
		}

		/// <summary>
		/// The text of a line, without its terminator.
		/// </summary>
		public string GetLine(int line)
		{
			return SolriNex.StrUtil.GetLineText(_Text, line);
		}

		public int GetLineLength(int line)
		{
			return SolriNex.StrUtil.GetLineLength(_Text, line);
		}

		/// <summary>
		/// The text from the start position up to, not including, the end position.
		/// </summary>
		public string GetText(int startLine, int startOffset, int endLine, int endOffset)
		{
			return SolriNex.StrUtil.GetText(_Text, startLine, startOffset, endLine, endOffset);
		}
	}
}
