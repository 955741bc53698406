using System;

namespace DevExpress.SolriNex.Text
{
	/// <summary>
	/// Returns the text that replaces the given text.
	/// </summary>
	public delegate string ReplaceTextDelegate(string text);
}
