using System;

namespace DevExpress.SolriNex.Text
{
	/// <summary>
	/// A piece of text found in a string, with the indexes of its first and last character.
	/// </summary>
	public class TagText
	{
		public static readonly TagText Empty = new TagText(-1, -1, string.Empty);

		private int _StartIndex;
		private int _EndIndex;
		private string _Text;

		public TagText(int start, int end, string text)
		{
			_StartIndex = start;
			_EndIndex = end;
			_Text = text;
		}

		public int StartIndex { get { return _StartIndex; } }
		public int EndIndex { get { return _EndIndex; } }
		public string Text { get { return _Text; } }
	}
}
