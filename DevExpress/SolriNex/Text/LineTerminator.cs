using System;

namespace DevExpress.SolriNex.Text
{
	/// <summary>
	/// The character sequences that end a line.
	/// </summary>
	public enum LineTerminator
	{
		None,
		/// <summary>"\r\n"</summary>
		MSDOS,
		/// <summary>"\r"</summary>
		Mac,
		/// <summary>"\n"</summary>
		Unix,
		/// <summary>"\u2028"</summary>
		LineSeparator,
		/// <summary>"\u2029"</summary>
		ParagraphSeparator
	}

	/// <summary>
	/// The single characters a line terminator is made of.
	/// </summary>
	public enum LineTerminatorChar
	{
		Unknown,
		CarriageReturn,
		LineFeed,
		LineSeparator,
		ParagraphSeparator
	}
}
