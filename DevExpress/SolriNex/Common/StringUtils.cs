/*
 * Small string helpers: reading the identifier word or whitespace run a string starts with,
 * null-or-empty tests, upper-casing a slice, and wrapping text in the type tags StringServices
 * defines.
 */
using System;
using System.Text;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Common
{
	public static class StringUtils
	{
		/// <summary>
		/// The letters, digits and underscores the string starts with.
		/// </summary>
		public static string ExtractStartingWord(string s)
		{
			if (s == null)
				return string.Empty;
			int length = 0;
			// Scanning stops at the first other character, so "foo_1(x)" gives "foo_1", and a
			// string starting with a space gives empty.
			while (length < s.Length && (char.IsLetterOrDigit(s[length]) || s[length] == '_'))
				length++;
			return s.Substring(0, length);
		}

		public static int GetLeadingWhiteSpaceCharCount(string text)
		{
			int count = 0;
			// A null text counts zero characters.
			if (text != null)
				while (count < text.Length && char.IsWhiteSpace(text[count]))
					count++;
			return count;
		}

		public static bool IsNullOrEmpty(string s)
		{
			return s == null || s.Length == 0;
		}

		/// <summary>
		/// Upper-cases count characters from start and leaves the rest.
		/// </summary>
		public static string SubstringToUpper(string s, int start, int count)
		{
			StringBuilder Result = new StringBuilder(string.Empty);
			// An empty string returns empty whatever start and count are; otherwise start and
			// start + count must lie within s, or Substring throws.
			if (s.Length > 0)
			{
				Result.Append(s.Substring(0, start));
				Result.Append(s.Substring(start, count).ToUpper());
				Result.Append(s.Substring(start + count));
			}
			return Result.ToString();
		}

		public static string AddTypeTagsToText(string text)
		{
			return StringServices.TypeStartTag + text + StringServices.TypeEndTag;
		}
	}
}
