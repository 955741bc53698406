using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
//
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;
//
using ParserServices = DevExpress.SolriNex.StructuralParser.ParserServices;

namespace DevExpress.SolriNex.Core
{
	using Core = DevExpress.SolriNex.Diagnostics.Core;

	/// <summary>
	/// Exposes string utilities.
	/// </summary>
	public sealed class StringServices : Service, IStringService
	{
		// Syntax tagging
		public const string DefaultStartTag = "««OpenTag";
		public const string DefaultEndTag = "CloseTag»»";

		public const string TypeStartTag = "««type";
		public const string TypeEndTag = "type»»";
		public const string NameStartTag = "««name";
		public const string NameEndTag = "name»»";
		public const string ExprStartTag = "««expr";
		public const string ExprEndTag = "expr»»";
		public const string LinkStartTag = "««link";
		public const string LinkEndTag = "link»»";

		private const string STR_LineBreak = "$LineBreak$";
		private const string STR_Funt = "$";
		private const string STR_Percent = "%";
		private const string STR_CodeBase = "$";
		private const string STR_Quote = "\"";

		internal StringServices() : base()
		{
		}

		private static char[] CH_SpecialChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|', '_' };

		#region StringServices methods

		/// <summary>
		/// Adds double quotation marks around a string.
		/// </summary>
		/// <param name="text">The string to process.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string AddQuotes(string text)
		{
			string content = text;
			if (content == null)
				content = string.Empty;
			return STR_Quote + content + STR_Quote;
		}

		public string RemoveQuotes(string text)
		{
			string result = text;
			if (text == null)
				result = string.Empty;
			// One quote is stripped from each end independently, so a lone quote becomes an empty
			// string.
			if (result.StartsWith(STR_Quote))
				result = result.Substring(1);
			if (result.EndsWith(STR_Quote))
				result = result.Substring(0, result.Length - 1);

			return result;
		}

		/// <summary>
		/// Indicates whether the specified character is a member
		/// of the 7-bit ASCII character set.
		/// </summary>
		public bool CharIn(char character, char low, char high)
		{
			// The range test is inclusive on both ends and works for any bounds.
			return character >= low && character <= high;
		}

		/// <summary>
		/// Indicates whether the specified character is a member 
		/// of the specified string.
		/// </summary>
		public bool CharIn(char character, string text)
		{
			return (text.IndexOf(character) > -1);
		}

		/// <summary>
		/// Indicates whether the specified character is a member 
		/// of the specified array.
		/// </summary>
		public bool CharIn(char character, char[] characters)
		{
			return Array.IndexOf(characters, character) > -1;
		}

		/// <summary>
		/// Appends line terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SolriNex.StrUtil.CombineLines is obsolete -- use SolriNex.StrUtil.JoinLines instead")]
		public string CombineLines(string[] lines)
		{
			return JoinLines(lines);
		}

		/// <summary>
		/// Appends line terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("SolriNex.StrUtil.CombineLines is obsolete -- use SolriNex.StrUtil.JoinLines instead")]
		public string CombineLines(StringCollection lines)
		{
			return JoinLines(lines);
		}

		/// <summary>
		/// Converts a string array into a comma-separated list of values.
		/// </summary>
		/// <param name="parts">An array of strings to convert into a comma-separated string.</param>
		/// <param name="quoteCommas">Whether to surround the part containing the comma in quotes.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string ConvertToCSV(string[] parts, bool quoteCommas)
		{
			if (parts == null)
				throw new ArgumentNullException("parts");
			if (parts.Length == 0)
				return string.Empty;
			SharedStringBuilder CSV = GetSharedStringBuilder();
			for (int Index = 0; Index < parts.Length; Index++)
			{
				if (Index > 0)
					CSV.Append(',');
				// Only parts that contain a comma are quoted, and embedded quotes are not escaped.
				// A part with both a comma and a quote does not round-trip through ParseCSV.
				if (quoteCommas && parts[Index].IndexOf(',') >= 0)
					CSV.Append('"' + parts[Index] + '"');
				else
					CSV.Append(parts[Index]);
			}
			return CSV.ToString();
		}

		/// <summary>
		/// Converts a string array into a comma-separated list of values.
		/// </summary>
		/// <param name="parts">An array of strings to convert into a comma-separated string.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string ConvertToCSV(string[] parts)
		{
			return ConvertToCSV(parts, true);
		}

		/// <summary>
		/// Duplicates an array of strings.
		/// </summary>
		/// <param name="array">The array to duplicate.</param>
		/// <returns>A new array.</returns>
		/// <group>String</group>
		public string[] DuplicateArray(string[] array)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			return array.Clone() as string[];
		}

		/// <summary>
		/// Extracts the starting word from the passed in string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public string ExtractStartingWord(string s)
		{
			return StringUtils.ExtractStartingWord(s);
		}

		/// <summary>
		/// Returns the first character of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="throwOnError">Whether to throw an exception if the string is null or empty.</param>
		/// <group>String</group>
		/// <returns>The character in the string.</returns>
		public char FirstChar(string text, bool throwOnError)
		{
			if (text == null)
			{
				if (!throwOnError)
					return '\0';
				throw new ArgumentNullException("text");
			}

			if (text == string.Empty)
			{
				if (!throwOnError)
					return '\0';
				throw new ArgumentException("Text cannot be empty.", "text");
			}
			return text[0];
		}

		/// <summary>
		/// Returns the first character of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <group>String</group>
		/// <returns>The character in the string.</returns>
		public char FirstChar(string text)
		{
			return FirstChar(text, false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string FormatForInsertText(string aText)
		{
			// remove CR characters as they mess up calculation of cursor position
			aText = aText.Replace("\r", string.Empty);
			return aText;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string FormatForTextBox(string aText)
		{
			// Add CR chars before every LF char
			aText = aText.Replace("\n", "\r\n");
			return aText;
		}

		/// <summary>
		/// Gets the number of characters at the beginning of a string that are considered to be whitespace.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>An integer indicating the count of the whitespace characters found at the beginning of the string.</returns>
		/// <group>String</group>
		public int GetLeadingWhiteSpaceCharCount(string text)
		{
			return StringUtils.GetLeadingWhiteSpaceCharCount(text);
		}

		/// <summary>
		/// Gets the whitespace at the beginning of a string.
		/// </summary>
		/// <param name="text">The string to extract leading whitespace from.</param>
		/// <returns>The leading whitespace, if any.</returns>
		/// <group>String</group>
		public string GetLeadingWhiteSpace(string text)
		{
			SharedStringBuilder Leading = GetSharedStringBuilder();
			for (int Index = 0; Index < text.Length; Index++)
			{
				if (!char.IsWhiteSpace(text[Index]))
					break;
				Leading.Append(text[Index]);
			}
			return Leading.ToString();
		}

		/// <summary>
		/// Gets the whitespace at the beginning of a string.
		/// </summary>
		/// <param name="text">The string to extract leading whitespace from.</param>
		/// <param name="line"> The line number from wich to get the leading whitespace</param>
		/// <returns>The leading whitespace, if any.</returns>
		/// <group>String</group>
		public string GetLeadingWhiteSpace(string text, int line)
		{
			return GetLeadingWhiteSpace(GetLineText(text, line));
		}

		/// <summary>
		/// Gets the whitespace at the end of a string.
		/// </summary>
		/// <param name="text">The string to extract leading whitespace from.</param>
		/// <returns>The leading whitespace, if any.</returns>
		/// <group>String</group>
		public string GetClosingWhiteSpace(string text)
		{
			SharedStringBuilder Closing = GetSharedStringBuilder();
			for (int Index = text.Length - 1; Index >= 0; Index--)
			{
				if (!char.IsWhiteSpace(text[Index]))
					break;
				Closing.Insert(0, text[Index]);
			}
			return Closing.ToString();
		}

		/// <summary>
		/// Gets the whitespace at the end of a string.
		/// </summary>
		/// <param name="text">The string that may contain whitespace at the end.</param>
		/// <param name="line">The line number in the text from which to extract the whitespace.</param>
		/// <returns>The leading whitespace, if any.</returns>
		/// <group>String</group>
		public string GetClosingWhiteSpace(string text, int line)
		{
			return GetClosingWhiteSpace(GetLineText(text, line));
		}

		/// <summary>
		/// Gets the number of characters at the end of a string that are considered to be whitespace.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>The leading whitespace, if any.</returns>
		/// <group>String</group>
		public int GetClosingWhiteSpaceCharCount(string text)
		{
			int Count = 0;
			for (int Index = text.Length - 1; Index >= 0; Index--)
			{
				if (!char.IsWhiteSpace(text[Index]))
					break;
				Count++;
			}
			return Count;
		}

		/// <summary>
		/// Gets the first set of parameters in parenthesis from a command name,
		/// then removes the parameters from the command name.
		/// </summary>
		/// <param name="command">The command to retrieve parameters from.</param>
		/// <returns>An empty string if no parameters were found; otherwise the parameters.</returns>
		/// <group>String</group>
		public string GetParameters(ref string command)
		{
			string result = string.Empty;
			int LeftParen = command.IndexOf("(");
			// A parenthesis at index 0 is ignored, so a command with no name before it keeps its
			// text and returns no parameters.
			if (LeftParen > 0)
			{
				int RightParen = command.IndexOf(")", LeftParen);
				if (RightParen > 0)
				{
					int Length = RightParen - LeftParen - 1;
					result = command.Substring(LeftParen + 1, Length);
					command = command.Substring(0, LeftParen);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the applicable line terminator char structure for the designated character.
		/// </summary>
		/// <param name="character">A character to check.</param>
		/// <returns>A line terminator character structure.</returns>
		/// <group>String</group>
		public LineTerminatorChar GetLineTerminatorChar(char character)
		{
			switch (character)
			{
				case '\r':
					return LineTerminatorChar.CarriageReturn;
				case '\n':
					return LineTerminatorChar.LineFeed;
				case '\u2028':
					return LineTerminatorChar.LineSeparator;
				case '\u2029':
					return LineTerminatorChar.ParagraphSeparator;
				default: break;
			}
			return LineTerminatorChar.Unknown;
		}

		/// <summary>
		/// Returns the designated character for a line terminator character content structure.
		/// </summary>
		/// <param name="terminatorChar">A line terminator character content structure.</param>
		/// <returns>A character.</returns>
		/// <group>String</group>
		public char GetLineTerminatorChar(LineTerminatorChar terminatorChar)
		{
			switch (terminatorChar)
			{
				case LineTerminatorChar.CarriageReturn:
					return '\r';
				case LineTerminatorChar.LineFeed:
					return '\n';
				case LineTerminatorChar.LineSeparator:
					return '\u2028';
				case LineTerminatorChar.ParagraphSeparator:
					return '\u2029';
				default: break;
			}
			return '\0';
		}

		/// <summary>
		/// Returns the appplicable lien terminator type for the designated position.
		/// </summary>
		/// <param name="text">A string to check within.</param>
		/// <returns>A line terminator type.</returns>
		public LineTerminator GetLineTerminator(string text)
		{
			return GetLineTerminator(text, 0);
		}

		/// <summary>
		/// Returns the appplicable lien terminator type for the designated position.
		/// </summary>
		/// <param name="text">A string to check within.</param>
		/// <param name="index">The offset within text to check at.</param>
		/// <returns>A line terminator type.</returns>
		/// <group>String</group>
		public LineTerminator GetLineTerminator(string text, int index)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (text == string.Empty)
				throw new ArgumentException("Cannot check empty string", "text");
			if (text.Length <= index)
				throw new ArgumentOutOfRangeException("index", index, "index is out of range.");

			switch (GetLineTerminatorChar(text[index]))
			{
				case LineTerminatorChar.CarriageReturn:
					if (index < text.Length - 1 && GetLineTerminatorChar(text[index + 1]) == LineTerminatorChar.LineFeed)
						return LineTerminator.MSDOS;
					return LineTerminator.Mac;
				case LineTerminatorChar.LineFeed:
					return LineTerminator.Unix;
				case LineTerminatorChar.LineSeparator:
					return LineTerminator.LineSeparator;
				case LineTerminatorChar.ParagraphSeparator:
					return LineTerminator.ParagraphSeparator;
				default: break;
			}
			return LineTerminator.None;
		}

		/// <summary>
		/// Gets the length(s) of a specified line-terminator type.
		/// </summary>
		/// <param name="lineTerm">The type for which the lengths are calculated.</param>
		/// <returns>An integer indicating the length of the line terminator.</returns>
		/// <group>String</group>
		public int GetLineTerminatorLength(LineTerminator lineTerm)
		{
			switch (lineTerm)
			{
				case LineTerminator.MSDOS:
					return 2;
				case LineTerminator.Mac:
				case LineTerminator.Unix:
				case LineTerminator.LineSeparator:
				case LineTerminator.ParagraphSeparator:
					return 1;
				default: break;
			}
			return 0;
		}

		/// <summary>
		/// Returns the operating system line terminator for a specified line-terminator type.
		/// </summary>
		/// <param name="lineTerm">The type for which the text is determined.</param>
		/// <returns>A string.</returns>
		/// <group>String</group>
		public string GetLineTerminatorText(LineTerminator lineTerm)
		{
			switch (lineTerm)
			{
				case LineTerminator.MSDOS:
					return "\r\n";
				case LineTerminator.Mac:
					return "\r";
				case LineTerminator.Unix:
					return "\n";
				case LineTerminator.LineSeparator:
					return "\u2028";
				case LineTerminator.ParagraphSeparator:
					return "\u2029";
				default: break;
			}
			return string.Empty;
		}

		/// <summary>
		/// Creates a unique string for a list.
		/// </summary>
		/// <param name="baseName">The original string name.</param>
		/// <param name="list">The list containing the base name.</param>
		/// <returns>The new string.</returns>
		public string GetUniqueName(string baseName, IList list)
		{
			// Numbering starts at 1, so the base name alone is never returned even if it is free.
			// Elements are compared by ToString().
			int Iterator = 1;
			string result;
			while (true)
			{
				result = baseName + Iterator.ToString();
				bool Taken = false;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i].ToString() == result)
					{
						Taken = true;
						break;
					}
				}
				if (!Taken)
					break;
				Iterator++;
			}
			return result;
		}

		/// <summary>
		/// Gets the total number of whitespace characters in a string.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>An integer indicating the number of whitespace characters found in the string.</returns>
		/// <group>String</group>
		public int GetWhiteSpaceCount(string text)
		{
			int result = 0;
			if (text == null || text == string.Empty)
				return result;
			for (int i = 0; i < text.Length; i++)
			{
				if (char.IsWhiteSpace(text, i))
					result++;
			}
			return result;
		}

		/// <summary>
		/// Indicates whether both strings are between a paren starting left string and a paren ending right string.
		/// </summary>
		/// <param name="leftText">The left string to compare.</param>
		/// <param name="rightText">The right string to compare.</param>
		/// <returns>A Boolean value indicating whether the paren scores are either negative or positive.</returns>
		/// <group>String</group>
		public bool InsideParens(string leftText, string rightText)
		{
			if (leftText == null)
				throw new ArgumentNullException("leftText");
			if (rightText == null)
				throw new ArgumentNullException("rightText");

			// The parens are enclosing if the left side has more '(' than ')' or the right side
			// has more ')' than '('. Either condition alone is enough.
			return ParenScore(leftText) < 0 || ParenScore(rightText) > 0;
		}

		public bool IsNullOrEmpty(string value)
		{
			return StringUtils.IsNullOrEmpty(value);
		}

		/// <summary>
		/// Whether or not the text is a valid number.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>TRUE if the string is a valid number.</returns>
		/// <group>String</group>
		public bool IsNumber(string text)
		{
			// Both branches sit inside the anchored group, so the whole text must be the number.
			return SolriNex.RegEx.IsMatch(text, "^((%HexNumber%)|(%FloatOrIntNumber%))$");
		}

		/// <summary>
		/// Appends terminators to an array of strings.
		/// </summary>
		/// <param name="lines">The array of strings to combine.</param>
		/// <param name="lineTerm">The line terminator to use.</param>
		/// <param name="lineTermAtEnd">Whether to use the line terminator as the string is ending.</param>
		/// <returns>A new string.</returns>
		public string JoinLines(string[] lines, LineTerminator lineTerm, bool lineTermAtEnd)
		{
			if (lines == null)
				throw new ArgumentNullException("lines");

			SharedStringBuilder result = GetSharedStringBuilder();
			int Index;
			string LineTerminatorText = GetLineTerminatorText(lineTerm);
			int LastIndex = lines.Length - 1;

			for (Index = 0; Index < lines.Length; Index++)
			{
				if (Index < LastIndex)
				{
					// A line that already ends with the terminator is not given a second one. The
					// last line gets one only when lineTermAtEnd is set, and it gets one even if
					// it already ends with it.
					if (!lines[Index].EndsWith(LineTerminatorText))
						result.Append(lines[Index] + LineTerminatorText);
					else
						result.Append(lines[Index]);
				}
				else
				{
					if (lineTermAtEnd)
						result.Append(lines[Index] + LineTerminatorText);
					else
						result.Append(lines[Index]);
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Appends terminators to an array of strings.
		/// </summary>
		/// <param name="lines">The array of strings to combine.</param>
		/// <param name="lineTerm">The line terminator to use.</param>
		/// <returns>A new string.</returns>
		public string JoinLines(string[] lines, LineTerminator lineTerm)
		{
			return JoinLines(lines, lineTerm, false);
		}

		/// <summary>
		/// Appends terminators to an array of strings.
		/// </summary>
		/// <param name="lines">The array of strings to combine.</param>
		/// <param name="lineTermAtEnd">Whether to use the line terminator as the string is ending..</param>
		/// <returns>A new string.</returns>
		public string JoinLines(string[] lines, bool lineTermAtEnd)
		{
			return JoinLines(lines, LineTerminator.MSDOS, lineTermAtEnd);
		}

		/// <summary>
		/// Appends terminators to an array of strings.
		/// </summary>
		/// <param name="lines">The array of strings to combine.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string JoinLines(string[] lines)
		{
			return JoinLines(lines, LineTerminator.MSDOS, false);
		}

		/// <summary>
		/// Appends terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <param name="lineTerm">The line terminator to use.</param>
		/// <param name="lineTermAtEnd">Whether to use the line terminator as the string is ending.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string JoinLines(StringCollection lines, LineTerminator lineTerm, bool lineTermAtEnd)
		{
			if (lines == null)
				throw new ArgumentNullException("lines");

			SharedStringBuilder result = GetSharedStringBuilder();
			int Index;
			string LineTerminatorText = GetLineTerminatorText(lineTerm);
			int LastIndex = lines.Count - 1;
			for (Index = 0; Index < lines.Count; Index++)
			{
				if (Index < LastIndex)
				{
					if (!lines[Index].EndsWith(LineTerminatorText))
						result.Append(lines[Index] + LineTerminatorText);
					else
						result.Append(lines[Index]);
				}
				else
					if (lineTermAtEnd)
					result.Append(lines[Index] + LineTerminatorText);
				else
					result.Append(lines[Index]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Appends line terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <param name="lineTerm">The line terminator to use.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string JoinLines(StringCollection lines, LineTerminator lineTerm)
		{
			return JoinLines(lines, lineTerm, false);
		}

		/// <summary>
		/// Appends line terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <param name="lineTermAtEnd">Whether to use the line terminator as the string is ending.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string JoinLines(StringCollection lines, bool lineTermAtEnd)
		{
			return JoinLines(lines, LineTerminator.MSDOS, lineTermAtEnd);
		}

		/// <summary>
		/// Appends line terminators to a collection of lines.
		/// </summary>
		/// <param name="lines">A collection of lines to combine.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string JoinLines(StringCollection lines)
		{
			return JoinLines(lines, LineTerminator.MSDOS, false);
		}

		/// <summary>
		/// Returns the last character of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="throwOnError">Whether to throw an exception if the string is null or empty.</param>
		/// <group>String</group>
		/// <returns>The character in the string.</returns>
		public char LastChar(string text, bool throwOnError)
		{
			if (text == null)
			{
				if (!throwOnError)
					return '\0';
				throw new ArgumentNullException("text");
			}

			if (text == string.Empty)
			{
				if (!throwOnError)
					return '\0';
				throw new ArgumentException("Text cannot be empty.", "text");
			}
			return text[text.Length - 1];
		}

		/// <summary>
		/// Returns the last character of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <group>String</group>
		/// <returns>The character in the string.</returns>
		public char LastChar(string text)
		{
			return LastChar(text, false);
		}

		/// <summary>
		/// Returns a count of characters from the left of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="count">The number of characters to return.</param>
		/// <param name="throwOnError">Whether to throw an exception if the string is null or empty, or if the count is out of range.</param>
		/// <group>String</group>
		/// <returns>A new string.</returns>
		public string LeftString(string text, int count, bool throwOnError)
		{
			if (text == null)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentNullException("text");
			}

			if (text == string.Empty)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentException("Text cannot be empty.", "text");
			}

			if (count <= 0)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentOutOfRangeException("count", count, "Count is out of range.");
			}

			if (count > text.Length)
				count = text.Length;

			return text.Substring(0, count);
		}

		/// <summary>
		/// Returns a count of characters from the left of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="count">The number of characters to return.</param>
		/// <group>String</group>
		/// <returns>A new string.</returns>
		public string LeftString(string text, int count)
		{
			return LeftString(text, count, false);
		}

		/// <summary>
		/// Appends a suffix to the end of a string, if the string does not end with the suffix.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <param name="suffix">The suffix to compare.</param>
		/// <group>String</group>
		public void MustEndWith(ref string text, string suffix)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			if (text.EndsWith(suffix))
				return;
			text = text + suffix;
		}

		/// <summary>
		/// Adds a prefix to the start of a string, if the string doesn't start with the prefix.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <param name="prefix">The prefix to compare.</param>
		/// <group>String</group>
		public void MustStartWith(ref string text, string prefix)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			if (text.StartsWith(prefix))
				return;
			text = prefix + text;
		}

		/// <summary>
		/// Determines the balance of open and closing parenthesis.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>A negative value if open parens prevail, a positive value if closing parens prevail, or 0 if balanced.</returns>
		/// <group>String</group>
		public int ParenScore(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			int Result = 0;
			for (int Index = 0; Index < text.Length; Index++)
			{
				if (text[Index] == '(')
					Result -= 1;
				else
					if (text[Index] == ')')
					Result += 1;
			}
			return Result;
		}

		/// <summary>
		/// Converts a comma-separated list of values into a string array.
		/// </summary>
		/// <param name="commaSeparatedString">The string to convert into an array.</param>
		/// <param name="lookForCmdQuote"></param>
		/// <returns>A new array of strings.</returns>
		/// <group>String</group>
		public string[] ParseCSV(string commaSeparatedString, bool lookForCmdQuote)
		{
			StringCollection TempList = new StringCollection();
			SharedStringBuilder OneValue = GetSharedStringBuilder();
			bool InQuote = false, InTextCommand = false;

			int i;
			for (i = 0; i < commaSeparatedString.Length; i++)
			{
				// A quote or text-command opener starts a protected span only at the beginning of
				// a value. Commas inside such a span do not split, and the opening and closing
				// characters stay in the value.
				if (OneValue.Length == 0 && commaSeparatedString[i] == '"')
				{
					OneValue.Append(commaSeparatedString[i]);
					InQuote = true;
				}
				else
					if (OneValue.Length == 0 && commaSeparatedString[i] == SolriNex.Constants.TextCommandBegin && lookForCmdQuote != false)
				{
					OneValue.Append(commaSeparatedString[i]);
					InTextCommand = true;
				}
				else
					if (InQuote)
				{
					// A quote preceded by a backslash does not close the span. The check uses i -
					// 1 safely because a span always begins with at least one character already
					// consumed.
					if (commaSeparatedString[i] == '"' && commaSeparatedString[i - 1] != '\\')
						InQuote = false;
					OneValue.Append(commaSeparatedString[i]);
				}
				else
					if (InTextCommand)
				{
					if (commaSeparatedString[i] == SolriNex.Constants.TextCommandEnd)
						InTextCommand = false;
					OneValue.Append(commaSeparatedString[i]);
				}
				else
					if (commaSeparatedString[i] == ',')
				{
					TempList.Add(OneValue.ToString());
					OneValue.Length = 0;
				}
				else
					OneValue.Append(commaSeparatedString[i]);
			}
			// The trailing value is always added, so empty input gives one empty entry and a
			// trailing comma gives an empty last entry.
			TempList.Add(OneValue.ToString());
			string[] Result = new string[TempList.Count];
			TempList.CopyTo(Result, 0);
			return Result;
		}
		/// <summary>
		/// Converts a comma-separated list of values into a string array.
		/// </summary>
		/// <param name="commaSeparatedString">The string to convert into an array.</param>
		/// <returns>A new array of strings.</returns>
		/// <group>String</group>
		public string[] ParseCSV(string commaSeparatedString)
		{
			return ParseCSV(commaSeparatedString, false);
		}

		/// <summary>
		/// Returns a count of characters from the right of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="count">The number of characters to return.</param>
		/// <param name="throwOnError">Whether to throw an exception if the string is null or empty, or if the count is out of range.</param>
		/// <group>String</group>
		/// <returns>A new string.</returns>
		public string RightString(string text, int count, bool throwOnError)
		{
			if (text == null)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentNullException("text");
			}

			if (text == string.Empty)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentException("Text cannot be empty.", "text");
			}

			if (count <= 0)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentOutOfRangeException("count", count, "Count is out of range.");
			}

			if (count > text.Length)
				count = text.Length;

			return text.Substring(text.Length - count);
		}

		/// <summary>
		/// Replaces the text between two specified strings.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <param name="start">The string to search for. Text following this string will be 
		/// sent to the delegate.</param>
		/// <param name="end">The string to end the search.
		/// No text following this string will be sent to the Delegate.</param>
		/// <param name="replacer">The delegate to send the text to; new text is returned.</param>
		/// <returns>The text with the replacement text included.</returns>
		/// <group>String</group>
		public string ReplaceInnerText(string text, string start, string end, ReplaceTextDelegate replacer)
		{
			string result = text;
			bool Stop = false;
			if (result != null && start != null && end != null && result.Length > 0 && start.Length > 0 && end.Length > 0)
			{
				while (!Stop)
				{
					int StartIndex = result.IndexOf(start);
					// The search continues only while a complete start marker plus an end marker
					// still fit after the start position. When IndexOf returns -1, this check
					// still passes for long text, and the StartIndex > -1 test below catches it.
					if (StartIndex + start.Length <= result.Length - end.Length)
					{
						// The end marker is searched only after the start marker, so a start and
						// end that overlap are not paired.
						int EndIndex = result.IndexOf(end, StartIndex + start.Length);
						if (StartIndex > -1 && EndIndex > StartIndex)
						{
							string TempStart = string.Empty;
							if (StartIndex > 0)
								TempStart = result.Substring(0, StartIndex);
							string TempEnd = result.Substring(EndIndex + end.Length);
							string TempCenter = result.Substring(StartIndex + start.Length, EndIndex - StartIndex - start.Length);
							TempCenter = replacer(TempCenter);
							result = TempStart + TempCenter + TempEnd;
							// After a replacement the search restarts from the beginning of the
							// rebuilt string, because the markers have been consumed. If the
							// replacer returns text containing both markers, it is processed again
							// and the loop may not end.
							continue;
						}
					}
					Stop = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Removes the last line terminator, if any, from the end of the string.
		/// </summary>
		/// <param name="s">The string to edit.</param>
		/// <returns>The ending point, if any.</returns>
		/// <group>String</group>
		public string RemoveLastLineTerminator(string s)
		{
			TagText Last = GetLastLineTerminator(s);
			int Index = Last.StartIndex;
			// Only a terminator that ends the string is removed. A terminator at index 0 is not
			// removed, so a string that consists only of a terminator is returned unchanged.
			if (Index > 0 && Last.EndIndex == s.Length - 1)
			{
				return s.Substring(0, Index);
			}
			return s;
		}

		/// <summary>
		/// Removes any leading digits from a string and returns the result.
		/// </summary>
		/// <param name="s">The string to reference.</param>
		/// <returns>A new string with the leading digits removed.</returns>
		/// <group>String</group>
		public string RemoveLeadingDigits(string s)
		{
			// Characters are removed one at a time. char.IsDigit also accepts non-ASCII decimal
			// digits.
			while (s.Length > 0 && char.IsDigit(s, 0))
				s = s.Remove(0, 1);
			return s;
		}

		/// <summary>
		/// Removes any trailing digits from a string and returns the result.
		/// </summary>
		/// <param name="s">The string to reference.</param>
		/// <returns>A new string with the trailing digits removed.</returns>
		/// <group>String</group>
		public string RemoveTrailingDigits(string s)
		{
			while (s.Length > 0 && char.IsDigit(s, s.Length - 1))
				s = s.Remove(s.Length - 1, 1);
			return s;
		}

		/// <summary>
		/// Returns a count of characters from the right of the string.
		/// </summary>
		/// <param name="text">The string being checked.</param>
		/// <param name="count">The the number of characters to return.</param>
		/// <group>String</group>
		/// <returns>A new string.</returns>
		public string RightString(string text, int count)
		{
			return RightString(text, count, false);
		}

		public void SetVariables(string parameters)
		{
			// Each "name=value" pair is split on the first '='. The name is trimmed but the value
			// is not, and pairs with no '=' are skipped.
			string[] Params = parameters.Split(',');
			foreach (string Param in Params)
			{
				int Index = Param.IndexOf("=");
				if (Index >= 0)
				{
					string Name = Param.Substring(0, Index).Trim();
					string Value = Param.Substring(Index + 1);
					SolriNex.Strings.Get("Set", Name + "," + Value);
				}
			}
		}

		/// <summary>
		/// Formats a newline-delimited string into an array of strings -- one for each line.
		/// </summary>
		/// <param name="text">The string to format.</param>
		/// <param name="removeLastEmpty">Whether to remove the last empty line.</param>
		/// <returns>An array of strings.</returns>
		[Obsolete("SolriNex.StrUtil.SeparateLines is obsolete -- use SolriNex.StrUtil.SplitLines instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] SeparateLines(string text, bool removeLastEmpty)
		{
			return SplitLines(text, removeLastEmpty);
		}

		/// <summary>
		/// Removes parameters from the original string and returns them in the out parameter.
		/// </summary>
		/// <param name="text">The string to check.</param>
		/// <param name="parameters">The list of parameters that were removed.</param>
		/// <returns>TRUE if there were any parameters passed.</returns>
		/// <group>String</group>
		public bool SeparateParams(ref string text, out string[] parameters)
		{
			string parameterText;
			bool Result = SeparateParams(ref text, out parameterText);
			parameters = SolriNex.StrUtil.ParseCSV(parameterText, true);

			return Result;
		}

		/// <summary>
		/// Removes parameters from the original string and returns them in the out parameter.
		/// </summary>
		/// <param name="text">The string to check.</param>
		/// <param name="parameters">The list of parameters that were removed.</param>
		/// <returns>TRUE if there were any parameters passed.</returns>
		/// <group>String</group>
		public bool SeparateParams(ref string text, out string parameters)
		{
			int LeftParen = text.IndexOf("(");
			// This takes everything from the first '(' to a final ')'. Nested parentheses stay in
			// the parameter text.
			if (LeftParen > -1 && text.EndsWith(")"))
			{
				parameters = text.Substring(LeftParen + 1);
				parameters = parameters.Substring(0, parameters.Length - 1);
				text = text.Substring(0, LeftParen);
				return true;
			}
			else
			{
				parameters = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// Separates a string array of values with a string separator.
		/// </summary>
		/// <param name="strings">The array of strings to separate.</param>
		/// <param name="separator">The separator to use.</param>
		/// <param name="addQuotes">Whether to add quotes to the string if it contains the separator text itself.</param>
		/// <returns></returns>
		public string SeparateValues(string[] strings, string separator, bool addQuotes)
		{
			if (strings == null || strings.Length == 0)
				return string.Empty;

			SharedStringBuilder Results = GetSharedStringBuilder();
			for (int Index = 0; Index < strings.Length; Index++)
			{
				if (Index > 0)
					Results.Append(separator);
				if (addQuotes && strings[Index].IndexOf(separator) >= 0)
                    Results.Append("\"" + strings[Index] + "\"");
				else
					Results.Append(strings[Index]);
			}
			return Results.ToString();
		}

		/// <summary>
		/// Separates a string array of values with a string separator.
		/// </summary>
		/// <param name="strings">The array of strings to separate.</param>
		/// <param name="separator">The separator to use.</param>
		/// <returns></returns>
		public string SeparateValues(string[] strings, string separator)
		{
			return SeparateValues(strings, separator, false);
		}

		/// <summary>
		/// Separates a string array of values with a string separator.
		/// </summary>
		/// <param name="strings">The array of strings to separate.</param>
		/// <param name="separator">The separator to use.</param>
		/// <param name="addQuotes">Whether to add quotes to the string if it contains the separator text itself.</param>
		/// <returns></returns>
		public string SeparateValues(StringCollection strings, string separator, bool addQuotes)
		{
			if (strings == null || strings.Count == 0)
				return string.Empty;

			SharedStringBuilder result = GetSharedStringBuilder();
			for (int Index = 0; Index < strings.Count; Index++)
			{
				if (Index > 0)
					result.Append(separator);
				if (addQuotes && strings[Index].IndexOf(separator) >= 0)
					result.Append("\"" + strings[Index] + "\"");
				else
					result.Append(strings[Index]);
			}
			return result.ToString();
		}
		/// <summary>
		/// Separates a string array of values with a string separator.
		/// </summary>
		/// <param name="strings">The array of strings to separate.</param>
		/// <param name="separator">The separator to use.</param>
		/// <returns></returns>
		public string SeparateValues(StringCollection strings, string separator)
		{
			return SeparateValues(strings, separator, false);
		}

		/// <summary>
		/// Fractures a string at a designated string index into a list, including a safety check if the offset is greater than the length of the string.
		/// </summary>
		/// <param name="textLine">The main string.</param>
		/// <param name="offset">The string offset.</param>
		/// <param name="leftText">The out text starting at zero.</param>
		/// <param name="rightText">The out text after the offset is defined.</param>
		/// <group>String</group>
		public void SplitCodeLine(string textLine, int offset, out string leftText, out string rightText)
		{
			if (textLine == null)
				throw new ArgumentNullException("textLine");

			leftText = string.Empty;
			rightText = string.Empty;

			if (textLine.Length == 0)
				return;

			int Length = textLine.Length;
			// offset is one-based, so it is converted to a zero-based cut position clamped to the
			// string length. Offset 1 or less yields an empty left part.
			int CutPoint = Math.Min(offset - 1, Length);  // default: Make sure we don't cut past the end of the string.

			if (CutPoint < 0)
				CutPoint = 0;
			leftText = textLine.Substring(0, CutPoint);
			if (leftText.Length < Length)
				rightText = textLine.Substring(CutPoint);
		}

		/// <summary>
		/// Breaks a string into an arrayList of strings.
		/// </summary>
		/// <param name="text">The string to divide.</param>
		/// <returns>The array list of strings.</returns>
		/// <group>String</group>
		public string[] SplitLines(string text)
		{
			return SplitLines(text, true);
		}

		/// <summary>
		/// Breaks a string into an arrayList of strings.
		/// </summary>
		/// <param name="text">The string to divide.</param>
		/// <returns>The array list of strings.</returns>
		/// <group>String</group>
		public string[] SplitLines(string text, bool removeLastIfEmpty)
		{
			if (text == null || text == string.Empty)
			{
				return new string[0];
			}

			ArrayList Lines = new ArrayList();
			int Index = 0,
				BeginLineIDx = 0,
				TextLen = text.Length;

			while (Index < TextLen)
			{
				// At each terminator character, the pending line is emitted and the index skips
				// the whole terminator, which is two characters for CRLF. This keeps CRLF from
				// producing a blank line.
				if (GetLineTerminatorChar(text[Index]) != LineTerminatorChar.Unknown)
				{
					Lines.Add(text.Substring(BeginLineIDx, Index - BeginLineIDx));
					Index += GetLineTerminatorLength(GetLineTerminator(text, Index));
					BeginLineIDx = Index;
				}
				else
					Index++;
			}

			// The text after the last terminator is always added. Text ending in a terminator
			// therefore yields a trailing empty entry, which is dropped when removeLastIfEmpty is
			// set.
			Lines.Add(text.Substring(BeginLineIDx));

			if (removeLastIfEmpty && (string)Lines[Lines.Count - 1] == string.Empty)
				Lines.RemoveAt(Lines.Count - 1);

			string[] StringArray = new String[Lines.Count];
			Lines.CopyTo(StringArray);
			return StringArray;
		}

		public string SubstringToUpper(string s, int start, int count)
		{
			return StringUtils.SubstringToUpper(s, start, count);
		}

		public string SubstringToLower(string s, int start, int count)
		{
			System.Text.StringBuilder Result = new System.Text.StringBuilder(string.Empty);
			if (s.Length > 0)
			{
				Result.Append(s.Substring(0, start));
				Result.Append(s.Substring(start, count).ToLower());
				Result.Append(s.Substring(start + count));
			}
			return Result.ToString();
		}

		/// <summary>
		/// Adds a default LineTerminator (\r\n) if the provided string does not already end with one.
		/// </summary>
		/// <param name="s">The string to examine.</param>
		/// <returns>The string with added LineTerminator, if needed; otherwise the original string.</returns>
		/// <group>String</group>
		public string AddLineTerminatorIfNecessary(string s)
		{
			if (s == null)
				s = string.Empty;
			if (EndsWithLineTerminator(s))
				return s;
			s += "\r\n";
			return s;
		}

		/// <summary>
		/// Whether or not the string ends with a line terminator (\r, \n or any other Unicode line terminator string).
		/// </summary>
		/// <param name="s">String to check.</param>
		/// <returns><i><b>True</b></i> if ends with; otherwise <b><i>False</i></b>.</returns>
		/// <group>String</group>
		public bool EndsWithLineTerminator(string s)
		{
			int index = GetLastLineTerminatorIndex(s);
			if (index < 0)
				return false;
			string Left = s.Substring(index);
			// The last terminator counts as ending the text only if nothing but whitespace follows
			// it. For "a\n " the result is true.
			Left = Left.Trim();
			return Left.Length == 0;
		}

		/// <summary>
		/// Returns a structure that specifies the last line terminator found within a string.
		/// </summary>
		/// <group>String</group>
		public TagText GetLastLineTerminator(string s)
		{
			ArrayList Terminators = GetLineTerminators(s);
			if (Terminators != null && Terminators.Count > 0)
				return (TagText)Terminators[Terminators.Count - 1];
			return TagText.Empty;
		}

		/// <summary>
		/// Returns the index of the last line terminator found, or -1 if not found.
		/// </summary>
		/// <group>String</group>
		public int GetLastLineTerminatorIndex(string s)
		{
			ArrayList Terminators = GetLineTerminators(s);
			if (Terminators != null && Terminators.Count > 0)
				return ((TagText)Terminators[Terminators.Count - 1]).StartIndex;
			return -1;
		}

		/// <summary>
		/// Whether or not the string starts with a line terminator (\r, \n or any other Unicode line terminator string).
		/// </summary>
		/// <param name="s">String to check.</param>
		/// <group>String</group>
		/// <returns><i><b>True</b></i> if starts with; otherwise <b><i>False</i></b>.</returns>
		public bool StartsWithLineTerminator(string s)
		{
			int index = GetFirstLineTerminatorIndex(s);
			if (index < 0)
				return false;
			string Left = s.Substring(0, index);
			Left = Left.Trim();
			return Left.Length == 0;
		}

		/// <summary>
		/// Returns the index of the first line terminator found, or -1 if not found.
		/// </summary>
		/// <group>String</group>
		public int GetFirstLineTerminatorIndex(string s)
		{
			LineTerminator[] terminators = (LineTerminator[])System.Enum.GetValues(typeof(LineTerminator));
			int index = -1;
			int first = -1;
			for (int i = 0; i < terminators.Length; i++)
			{
				if (terminators[i] != LineTerminator.None)
				{
					string lineTerm = GetLineTerminatorText(terminators[i]);
					// Every terminator kind is searched and the smallest index wins. A lone CR or
					// LF inside a CRLF pair can match at the same index as the pair.
					index = s.IndexOf(lineTerm);
					if (index > -1)
					{
						if (first < 0)
							first = index;
						else if (index < first)
							first = index;
					}
				}
			}
			return first;
		}
		#endregion

		#region To Text

		/// <summary>
		/// Converts a column reference to an offset.
		/// </summary>
		/// <param name="lineText">The text of the line to get the offset from.</param>
		/// <param name="tabSize">The size of a tab.</param>
		/// <param name="column">The column to convert.</param>
		/// <group>String</group>
		public int TabColumnToOffset(string lineText, int tabSize, int column)
		{
			// Columns and offsets are one-based. Column 1 always maps to offset 1.
			if (column == 1) return 1;

			int length = lineText.Length;
			int colPos = 0;
			int offset = 0;

			while (offset < length && colPos < (column - 1))
			{
				if (lineText[offset] == '\t')
					colPos += tabSize - (colPos % tabSize);
				else
					colPos++;
				offset++;
			}
			// Past the end of the line, each missing column counts as one character, so positions
			// beyond the text still map to offsets.
			int extraCols = column > colPos ? column - colPos : 0;
			return offset + extraCols;
		}

		/// <summary>
		/// Converts an offset to a column.
		/// </summary>
		/// <group>String</group>
		public int OffsetToTabColumn(string lineText, int tabSize, int offset)
		{
			if (offset == 1) return 1;

			int length = lineText.Length;
			int colPos = 0;
			// The offset is one-based, so chars is the number of characters before the position.
			// Characters past the end of the line each add one column.
			int chars = offset - 1;
			int upTo = Math.Min(length, chars);

			for (int i = 0; i < upTo; i++)
			{
				if (lineText[i] == '\t')
					colPos += tabSize - (colPos % tabSize);
				else
					colPos++;
			}
			int extraChars = chars > length ? chars - length : 0;
			// For "\tx", tabSize 4, offset 3: the tab gives colPos 4, then 'x' makes it 5, and
			// adding 1 gives column 6.
			colPos += extraChars + 1;
			return colPos;
		}

		/// <summary>
		/// Returns a substring from the designated starting offset to the ending offset.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <param name="start">The start index.</param>
		/// <param name="end">The end index.</param>
		/// <param name="throwOnError">Whether to throw on error.</param>
		/// <returns>A substring.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use GetSubstring instead.")]
		public string CenterString(string text, int start, int end, bool throwOnError)
		{
			return GetSubstring(text, start, end, throwOnError);
		}

		/// <summary>
		/// Returns a substring from the designated starting offset to the ending offset.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <param name="start">The start index.</param>
		/// <param name="end">The end index.</param>
		/// <returns>A substring.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use GetSubstring instead.")]
		public string CenterString(string text, int start, int end)
		{
			return GetSubstring(text, start, end);
		}

		/// <summary>
		/// Returns a substring from the designated starting offset to the ending offset.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <param name="start">The start offset.</param>
		/// <param name="end">The end offset.</param>
		/// <param name="throwOnError">Whether to throw on error.</param>
		/// <returns>A substring.</returns>
		/// <example>SolriNex.StrUtil.GetSubstring(textLine.Text, selStart, selEnd, true);</example>
		/// <group>String</group>
		public string GetSubstring(string text, int start, int end, bool throwOnError)
		{
			if (text == null)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentNullException("text");
			}

			if (text == string.Empty)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentException("Text cannot be empty.", "text");
			}

			if (start < 0)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentOutOfRangeException("start", start, "Start is out of range.");
			}

			// end must be a valid index inside the text. An end equal to text.Length is rejected
			// even though it would mark the end.
			if (end > text.Length - 1)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentOutOfRangeException("end", end, "End is out of range.");
			}

			if (end < start)
			{
				if (!throwOnError)
					return string.Empty;
				throw new ArgumentOutOfRangeException("end", end, "End is less than start.");
			}

			// Both start and end are inclusive indexes. For start 2 and end 4, three characters
			// are returned.
			return text.Substring(start, end - start + 1);
		}

		/// <summary>
		/// Returns a substring from the designated starting offset to the ending offset.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <param name="start">The start offset.</param>
		/// <param name="end">The end offset.</param>
		/// <returns>A substring.</returns>
		/// <example>SolriNex.StrUtil.GetSubstring(textLine.Text, selStart, selEnd);</example>
		/// <group>String</group>
		public string GetSubstring(string text, int start, int end)
		{
			return GetSubstring(text, start, end, false);
		}

		/// <summary>
		/// Fetches text within a string from the designated starting location to the ending location.
		/// </summary>
		/// <param name="text">The initial string.</param>
		/// <param name="startLine">The starting line number.</param>
		/// <param name="startOffset">The starting offset.</param>
		/// <param name="endLine">The ending line number.</param>
		/// <param name="endOffset">The ending offset.</param>
		/// <returns>A substring.</returns>
		/// <group>String</group>
		public string GetText(string text, int startLine, int startOffset, int endLine, int endOffset)
		{
			SourcePoint start = new SourcePoint(startLine, startOffset);
			SourcePoint end = new SourcePoint(endLine, endOffset);

			return GetText(text, start, end);
		}

		/// <summary>
		/// Fetches text within a string from the designated starting point to the ending point.
		/// </summary>
		/// <param name="text">The initial string.</param>
		/// <param name="start">The starting offset.</param>
		/// <param name="end">The ending offset.</param>
		/// <returns>A substring.</returns>
		/// <group>String</group>
		public string GetText(string text, SourcePoint start, SourcePoint end)
		{
			// ToIndex on the end point yields an exclusive index, so 1 is subtracted for
			// GetSubstring's inclusive end.
			return GetSubstring(text, ToIndex(text, start), ToIndex(text, end) - 1);
		}

		/// <summary>
		/// Fetches text within a string from the designated starting location to the ending location.
		/// </summary>
		/// <param name="text">The initial string.</param>
		/// <param name="r">The source range.</param>
		/// <returns>A substring.</returns>
		public string GetText(string text, SourceRange r)
		{
			return GetText(text, r.Start, r.End);
		}

		/// <summary>
		/// Fetches the source text between the designated lines.
		/// </summary>
		/// <param name="text">The source text to reference.</param>
		/// <param name="startLine">The line to start at.</param>
		/// <param name="endLine">The line to end at.</param>
		/// <returns></returns>
		public string GetText(string text, int startLine, int endLine)
		{
			StringBuilder Result = new StringBuilder();
			for (int Index = startLine; Index <= endLine; Index++)
				Result.Append(GetLineText(text, Index));
			return Result.ToString();
		}

		/// <summary>
		/// Fetches the source text between the designated lines.
		/// </summary>
		/// <param name="terminators">A list of the terminators within the text.</param>
		/// <param name="text">The source text to reference.</param>
		/// <param name="startLine">The line to start at.</param>
		/// <param name="endLine">The line to end at.</param>
		/// <example>SolriNex.StrUtil.GetText(termList, text, 6, 7);</example>
		public string GetText(ArrayList terminators, string text, int startLine, int endLine)
		{
			StringBuilder Result = new StringBuilder();
			for (int Index = startLine; Index <= endLine; Index++)
				Result.Append(GetLineText(terminators, text, Index));
			return Result.ToString();
		}

		/// <summary>
		/// Calculates the length of the text between the designated positions.
		/// </summary>
		/// <param name="text">The source text to reference.</param>
		/// <param name="startLine">The line number to start at.</param>
		/// <param name="startOffset">The offset to start at.</param>
		/// <param name="endLine">The line number to end at.</param>
		/// <param name="endOffset">The offset to end at.</param>
		/// <returns>The length of the text between the designated positions.</returns>
		public int GetTextLength(string text, int startLine, int startOffset, int endLine, int endOffset)
		{
			SourcePoint sp = new SourcePoint(startLine, startOffset);
			SourcePoint ep = new SourcePoint(endLine, endOffset);

			return GetTextLength(text, sp, ep);
		}

		/// <summary>
		/// Calculates the length of the text between the designated positions.
		/// </summary>
		/// <param name="text">The source text to reference.</param>
		/// <param name="startPoint">The point to start at.</param>
		/// <param name="endPoint">The point to end at.</param>
		/// <returns>The length of the text between the designated positions.</returns>
		public int GetTextLength(string text, SourcePoint startPoint, SourcePoint endPoint)
		{
			int startIndex = ToIndex(text, startPoint);
			int endIndex = ToIndex(text, endPoint);
			return endIndex - startIndex;
		}

		/// <summary>
		/// Returns a range pointing to the first occurrence of the designated string within a source range.
		/// </summary>
		/// <param name="text">The main string to query.</param>
		/// <param name="fromPos">The starting point to begin with.</param>
		/// <param name="value">The string to look for.</param>
		/// <returns>An instance of the source range class containing the position of the designated string.</returns>
		/// <group>String</group>
		public SourceRange RangeOf(string text, SourcePoint fromPos, string value)
		{
			int fromIndex = ToIndex(text, fromPos);
			return RangeOf(text, fromIndex, value);
		}

		/// <summary>
		/// Returns a range pointing to the first occurrence of the designated string within a source range.
		/// </summary>
		/// <param name="text">The main string to query.</param>
		/// <param name="fromIndex">The string index to begin with.</param>
		/// <param name="value">The string to look for.</param>
		/// <returns>An instance of the source range class containing the position of the designated string.</returns>
		/// <group>String</group>
		public SourceRange RangeOf(string text, int fromIndex, string value)
		{
			int foundIndex = text.IndexOf(value, fromIndex);
			if (foundIndex > -1)
			{
				// endIndex is inclusive, and ToSourceRange adds one to make the range end
				// exclusive.
				int endIndex = foundIndex + value.Length - 1;
				return ToSourceRange(text, foundIndex, endIndex);
			}
			return SourceRange.Empty;
		}

		/// <summary>
		/// Attempts to find the line termination format used in a given string.
		/// </summary>
		/// <param name="text">The text to examine.</param>
		/// <returns>A member of the LineTerminator enumeration indicating the operating system line termination character(s).</returns>
		/// <group>String</group>
		public LineTerminator GuessLineTerminator(string text)
		{
			if (text != null && text.Length > 0)
			{
				// CRLF is checked first because any text containing it also contains CR and LF.
				// Checking Mac or Unix first would misreport Windows text.
				if (text.IndexOf(GetLineTerminatorText(LineTerminator.MSDOS)) >= 0)
					return LineTerminator.MSDOS;
				else
					if (text.IndexOf(GetLineTerminatorText(LineTerminator.Mac)) >= 0)
					return LineTerminator.Mac;
				else
					if (text.IndexOf(GetLineTerminatorText(LineTerminator.Unix)) >= 0)
					return LineTerminator.Unix;
				else
					if (text.IndexOf(GetLineTerminatorText(LineTerminator.LineSeparator)) >= 0)
					return LineTerminator.LineSeparator;
				else
					if (text.IndexOf(GetLineTerminatorText(LineTerminator.ParagraphSeparator)) >= 0)
					return LineTerminator.ParagraphSeparator;
			}
			// Null, empty, or terminator-free text is reported as CRLF.
			return LineTerminator.MSDOS;   // Assume Windows
		}

		/// <summary>
		/// Returns the character offset to the beginning of a given line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <param name="terminator">The type of endings used in the text.</param>
		/// <returns>The character offset to the beginning of the given line.</returns>
		public int GetLineStartIndex(string text, int line, LineTerminator terminator)
		{
			// Line 0 and line 1 both start at 0. Text with no terminator type is treated as a
			// single line.
			if (line == 0 || terminator == LineTerminator.None)
				return 0;
			int start = line - 1;
			int index = 0;
			int foundIndex = 0;
			string termString = GetLineTerminatorText(terminator);
			// This walks forward through start terminators, one per preceding line. Line 1
			// performs no iteration and starts at 0.
			for (; index != -1 && start > 0; start--)
			{
				foundIndex = text.IndexOf(termString, index);

				// A line that lies beyond the text resolves to text.Length.
				if (foundIndex < 0)
					return text.Length; //One past the length of the text.
				index = foundIndex + termString.Length;
			}
			// foundIndex is -1 only when no search ran.
			if (foundIndex == -1) //There was no line termination
				index = text.Length; //One past the last character in text.

			return index;
		}

		/// <summary>
		/// Returns the character offset to the beginning of a given line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <returns>The character offset for the beginning of the given line.</returns>
		/// <group>String</group>
		public int GetLineStartIndex(string text, int line)
		{
			// Lines 0 and 1 both start at 0.
			if (text == null || text.Length == 0 || line <= 1)
				return 0;

			ArrayList Terminators = GetLineTerminators(text);
			return GetLineStartIndex(Terminators, text, line);
		}

		/// <summary>
		/// Returns the character offset to the end of a given line, excluding the line terminator.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <param name="terminator">The type of endings used in the text.</param>
		/// <returns>The character offset to the end of he given line.</returns>
		/// <group>String</group>
		public int GetLineEndIndex(string text, int line, LineTerminator terminator)
		{
			if (text == null || text.Length == 0)
				return 0;

			int Index = GetLineStartIndex(text, line, terminator);

			string termString = GetLineTerminatorText(terminator);

			int foundIndex = text.IndexOf(termString, Index);
			if (foundIndex < 0)
				return text.Length - 1;

			// The end index is the line's last character before the terminator, as in the
			// terminator-list overload. For "ab\r\ncd", line 1 ends at index 1.
			return foundIndex - 1;
		}

		/// <summary>
		/// Returns the character offset to the end of a given line, excluding the line terminator.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <returns>The character offset to the end of he given line.</returns>
		/// <group>String</group>
		public int GetLineEndIndex(string text, int line)
		{
			if (text == null || text.Length == 0)
				return 0;

			int Index = GetLineStartIndex(text, line);
			ArrayList Terminators = GetLineTerminators(text, Index);
			if (Terminators.Count == 0)
				return text.Length - 1;
			// The line ends one character before its terminator, so the terminator is excluded.
			return ((TagText)Terminators[0]).StartIndex - 1;
		}

		/// <summary>
		/// Returns the column reference to the end of a given line, excluding the line terminator.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <param name="terminator">The type of endings used in the text.</param>
		/// <returns>A source point indicating the position for the end of a given line.</returns>
		public SourcePoint GetLineEndPoint(string text, int line, LineTerminator terminator)
		{
			// Empty text is reported at line 1, column 1 no matter which line was asked for.
			if (text == string.Empty || text.Length == 0)
				return new SourcePoint(1, 1);

			int result = GetLineLength(text, line, terminator);
			return new SourcePoint(line, result + 1);
		}

		/// <summary>
		/// Returns the column reference to the end of a given line, excluding the line terminator.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <returns>A source point indicating the position for the end of a given line.</returns>
		public SourcePoint GetLineEndPoint(string text, int line)
		{
			if (text == string.Empty || text.Length == 0)
				return new SourcePoint(1, 1);

			int result = GetLineLength(text, line);
			return new SourcePoint(line, result + 1);
		}

		/// <summary>
		/// Gets the overall length of a particular line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The number of the line to calculate.</param>
		/// <param name="terminator">The type of line terminator that is used in the text.</param>
		/// <returns>The length of the given line.</returns>
		/// <group>String</group>
		public int GetLineLength(string text, int line, LineTerminator terminator)
		{
			if (text == string.Empty || text.Length == 0)
				return 0;

			int BeforeLineIndex = GetLineStartIndex(text, line, terminator);
			int AfterLineIndex = GetLineEndIndex(text, line, terminator);
			return AfterLineIndex - BeforeLineIndex + 1;
		}

		/// <summary>
		/// Gets the overall length of a particular line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The number of the line to calculate.</param>
		/// <returns>The length of the given line.</returns>
		/// <group>String</group>
		public int GetLineLength(string text, int line)
		{
			if (text == string.Empty || text.Length == 0)
				return 0;

			int BeforeLineIndex = GetLineStartIndex(text, line);
			int AfterLineIndex = GetLineEndIndex(text, line);
			return AfterLineIndex - BeforeLineIndex + 1;
		}

		/// <summary>
		/// Gets the overall length of a particular line.
		/// </summary>
		/// <param name="terminators"></param>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The number of the line to calculate.</param>
		/// <returns>The length of the given line.</returns>
		/// <group>String</group>
		public int GetLineLength(ArrayList terminators, string text, int line)
		{
			if (text == string.Empty || text.Length == 0)
				return 0;

			int BeforeLineIndex = GetLineStartIndex(terminators, text, line);
			int AfterLineIndex = GetLineEndIndex(terminators, text, line);
			return AfterLineIndex - BeforeLineIndex + 1;
		}

		/// <summary>
		/// Returns the text for a given line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <param name="terminator">The type of endings used in the text.</param>
		/// <returns>The text for the given line.</returns>
		/// <group>String</group>
		public string GetLineText(string text, int line, LineTerminator terminator)
		{
			if (text == string.Empty || text.Length == 0)
				return string.Empty;

			int BeforeLineIndex = GetLineStartIndex(text, line, terminator);
			int AfterLineIndex = GetLineEndIndex(text, line, terminator);
			return GetSubstring(text, BeforeLineIndex, AfterLineIndex);
		}

		/// <summary>
		/// Returns the text for a given line.
		/// </summary>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <returns>The text for the given line.</returns>
		/// <group>String</group>
		public string GetLineText(string text, int line)
		{
			if (text == string.Empty || text.Length == 0)
				return string.Empty;

			int BeforeLineIndex = GetLineStartIndex(text, line);
			int AfterLineIndex = GetLineEndIndex(text, line);
			return GetSubstring(text, BeforeLineIndex, AfterLineIndex);
		}

		/// <summary>
		/// Returns the text for a given line.
		/// </summary>
		/// <param name="terminators">The line terminator list indicating the lines within the source text.</param>
		/// <param name="text">The text containing the line.</param>
		/// <param name="line">The line number whose offset should be determined.</param>
		/// <returns>The text for the given line.</returns>
		/// <group>String</group>
		public string GetLineText(ArrayList terminators, string text, int line)
		{
			if (text == string.Empty || text.Length == 0)
				return string.Empty;

			int BeforeLineIndex = GetLineStartIndex(terminators, text, line);
			int AfterLineIndex = GetLineEndIndex(terminators, text, line);
			return GetSubstring(text, BeforeLineIndex, AfterLineIndex);
		}

		/// <summary>
		/// A new array of the element type is returned unless the length already matches, in which
		/// case the same instance is returned.
		/// </summary>
		private Array ResizeArray(Array array, int newLength)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			if (newLength < 0)
				throw new ArgumentOutOfRangeException("newLength");
			if (array.Length == newLength)
				return array;

			// Elements are kept up to the shorter of the two lengths. Growing leaves new slots at
			// their default value, and shrinking drops the tail.
			int copyLength = Math.Min(newLength, array.Length);
			Array newArray = Array.CreateInstance(array.GetType().GetElementType(), newLength);
			if (copyLength > 0)
				Array.Copy(array, 0, newArray, 0, copyLength);
			return newArray;
		}
		#endregion

		#region Text Tags

		/// <summary>
		/// Adds flags to a string.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string AddTypeTagsToText(string text)
		{
			return StringUtils.AddTypeTagsToText(text);
		}

		/// <summary>
		/// Removes type tags from a string and returns a collection containing their positions.
		/// </summary>
		/// <param name="text">The original string to check. The type tags are removed from this string.</param>
		/// <returns>An array of the line content found.</returns>
		/// <group>String</group>
		public ArrayList RemoveTypeTags(ref string text)
		{
			return new ArrayList(RemoveTextTags(ref text, TypeStartTag, TypeEndTag));
		}

		/// <summary>
		/// Adds name tags to a string.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string AddNameTagsToText(string text)
		{
			return AddTagsToText(text, NameStartTag, NameEndTag);
		}

		/// <summary>
		/// Removes name tags from a string and returns a collection containing their positions.
		/// </summary>
		/// <param name="text">The original string to check. The name tags are removed from this string.</param>
		/// <returns>An array of the line content found.</returns>
		/// <group>String</group>
		public ArrayList RemoveNameTags(ref string text)
		{
			return new ArrayList(RemoveTextTags(ref text, NameStartTag, NameEndTag));
		}

		/// <summary>
		/// Adds expression tags to a string.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string AddExpressionTagsToText(string text)
		{
			return AddTagsToText(text, ExprStartTag, ExprEndTag);
		}

		/// <summary>
		/// Removes expression tags from a string and returns a collection containing their positions.
		/// </summary>
		/// <param name="text">The original string to check. The expression tags are removed from this string.</param>
		/// <returns>An array of the line content found.</returns>
		/// <group>String</group>
		public ArrayList RemoveExpressionTags(ref string text)
		{
			return new ArrayList(RemoveTextTags(ref text, ExprStartTag, ExprEndTag));
		}

		/// <summary>
		/// Adds link tags to a string.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <returns>A new string.</returns>
		/// <group>String</group>
		public string AddLinkTagsToText(string text)
		{
			return AddTagsToText(text, LinkStartTag, LinkEndTag);
		}

		/// <summary>
		/// Removes link tags from a string and returns a collection containing their positions.
		/// </summary>
		/// <param name="text">The original string to check. The link tags are removed from this string.</param>
		/// <returns>An array of the line content found.</returns>
		/// <group>String</group>
		public ArrayList RemoveLinkTags(ref string text)
		{
			return new ArrayList(RemoveTextTags(ref text, LinkStartTag, LinkEndTag));
		}

		/// <summary>
		/// Adds tags to a string.
		/// </summary>
		/// <param name="text">The string to alter.</param>
		/// <param name="openTag">The open tag.</param>
		/// <param name="closeTag">The close tag.</param>
		/// <returns>The newly tagged string.</returns>
		/// <group>String</group>
		public string AddTagsToText(string text, string openTag, string closeTag)
		{
			return openTag + text + closeTag;
		}

		/// <summary>
		/// Adds default tags that are used when inserting text into the IDE.
		/// </summary>
		/// <param name="text">The string to alter.</param>
		/// <returns>The newly tagged string.</returns>
		public string AddTagsToText(string text)
		{
			return AddTagsToText(text, DefaultStartTag, DefaultEndTag);
		}

		/// <summary>
		/// Gets the default tags that are used when inserting text into the IDE, and also return the reference of the clean string in the same parameter.
		/// </summary>
		/// <param name="value">The default tags string.</param>
		/// <returns>The reference of the clean string in the same parameter.</returns>
		/// <group>String</group>
		public TagText[] RemoveTextTags(ref string value)
		{
			return RemoveTextTags(ref value, DefaultStartTag, DefaultEndTag);
		}

		/// <summary>
		/// Gets the attached start and end tags from a string, then removes them.
		/// </summary>
		/// <param name="value">A string containing the tags and content to retrieve.</param>
		/// <param name="startTag"></param>
		/// <param name="endTag">The ending tags.</param>
		/// <group>String</group>
		/// <returns></returns>
		public TagText[] RemoveTextTags(ref string value, string startTag, string endTag)
		{
			if (IsNullOrEmpty(value) || IsNullOrEmpty(startTag) || IsNullOrEmpty(endTag))
				return new TagText[0];

			TagText[] List = new TagText[4];
			int ListIndex = 0; //where the next item in the array will be placed
			int StartIndex = 0;
			int EndIndex = 0;

			int StartTagLen = startTag.Length;
			int EndTagLen = endTag.Length;

			StringBuilder Result = new StringBuilder(value);

			while (true)
			{
				// Each pass removes the first start tag, then searches for the end tag after it in
				// the already shortened text. After both removals, StartIndex and EndIndex bracket
				// the bare content in the cleaned text.
				StartIndex = Result.ToString().IndexOf(startTag);
				if (StartIndex < 0)
					break;
				Result.Remove(StartIndex, StartTagLen);

				EndIndex = Result.ToString().IndexOf(endTag, StartIndex);
				// An unmatched start tag stops the scan, but the start tag has already been
				// removed from the result.
				if (EndIndex < 0)
					break;
				Result.Remove(EndIndex, EndTagLen);

				// The array capacity doubles when full: 4, 8, 16, and so on. It is trimmed to the
				// real count after the loop.
				if (ListIndex == List.Length) //oops, ran out of space in the array
					List = (TagText[])ResizeArray(List, List.Length * 2);

				string TagValue = Result.ToString().Substring(StartIndex, EndIndex - StartIndex);

				// The positions refer to the text after tag removal. EndIndex - 1 is the last
				// content character, so empty content gives an end one below the start.
				List[ListIndex] = new TagText(StartIndex, EndIndex - 1, TagValue);
				ListIndex++;
			}
			value = Result.ToString();
			// The array is trimmed to the number of tags actually found, so with no matches it
			// becomes empty.
			List = (TagText[])ResizeArray(List, ListIndex);
			return List;
		}

		/// <summary>
		/// Retrieves the start and end tags from a string.
		/// </summary>
		/// <param name="value">A string containing the tags and content to retrieve.</param>
		/// <param name="startTag"></param>
		/// <param name="endTag">The ending tags.</param>
		/// <group>String</group>
		/// <returns></returns>
		public TagText[] GetTextTags(string value, string startTag, string endTag)
		{
			if (IsNullOrEmpty(value) || IsNullOrEmpty(startTag) || IsNullOrEmpty(endTag))
				return new TagText[0];

			TagText[] List = new TagText[4];
			int ListIndex = 0; //where the next item in the array will be placed
			int StartIndex = 0;
			int EndIndex = 0;

			int StartTagLen = startTag.Length;
			int EndTagLen = endTag.Length;

			while (true)
			{
				// Unlike RemoveTextTags, the value is not changed. Each TagText holds the start
				// tag's index and the end tag's index in the original string, and only the text
				// between the tags is its value.
				StartIndex = value.IndexOf(startTag, StartIndex);
				if (StartIndex < 0)
					break;
				EndIndex = value.IndexOf(endTag, StartIndex + StartTagLen);
				if (EndIndex < 0)
					break;

				if (ListIndex == List.Length) //oops, ran out of space in the array
					List = (TagText[])ResizeArray(List, List.Length * 2);

				int TagStart = StartIndex + StartTagLen;
				List[ListIndex] = new TagText(StartIndex, EndIndex, value.Substring(TagStart, EndIndex - TagStart));

				ListIndex++;

				// Scanning resumes after the end tag, so tags do not overlap and each pair is
				// reported once.
				StartIndex = EndIndex + EndTagLen;
			}
			List = (TagText[])ResizeArray(List, ListIndex);
			return List;
		}

		/// <summary>
		/// Removes special text tag content from a string.
		/// </summary>
		/// <param name="value">The string containing the content.</param>
		/// <group>String</group>
		public void RemoveTagsForPreview(ref string value)
		{
			// Each call modifies value in place, so later tag kinds are searched in text from
			// which earlier kinds have already been stripped.
			RemoveTextTags(ref value, "«Link(", ")»");
			RemoveTextTags(ref value, "«MultiLink(", ")»");
			RemoveTextTags(ref value, NameStartTag, NameEndTag);
			RemoveTextTags(ref value, TypeStartTag, TypeEndTag);

			if (value != null)
			{
				value = value.Replace(DevExpress.DXCore.Constants.TextCommands.Caret, string.Empty);
				value = value.Replace(DevExpress.DXCore.Constants.TextCommands.BlockAnchor, string.Empty);
				value = value.Replace(DevExpress.DXCore.Constants.TextCommands.FieldStart(), string.Empty);
				value = value.Replace(DevExpress.DXCore.Constants.TextCommands.FieldEnd(), string.Empty);
			}
		}

		#endregion
		#region To Index

		/// <summary>
		/// Return a regular expression object which matches line terminators.
		/// </summary>
		/// <returns></returns>
		public Regex GetLineTerminatorRegex()
		{
			// Alternation order matters: "\r\n" is tried before "\r", so a CRLF pair matches once
			// as one terminator instead of twice.
			string pattern = "(\r\n|\r|\n|\u2028|\u2029)";
			return new Regex(pattern);
		}

		/// <summary>
		/// Returns the number of lines found in a string.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <param name="terminator">The type of line terminator to look for.</param>
		/// <returns>An integer indicating the total lines found.</returns>
		/// <group>String</group>
		public int CountLines(string text, LineTerminator terminator)
		{
			if (terminator == LineTerminator.None)
				return 1;
			int LinesFound = 0;
			int endIndex = text.Length;
			string TerminatorText = GetLineTerminatorText(terminator);
			for (; endIndex >= 0; endIndex--)
			{
				// This scans backward from the end. When a match is found, the loop decrement
				// moves the next search start one before the match. Once nothing is found,
				// endIndex becomes -1 and the loop ends.
				endIndex = text.LastIndexOf(TerminatorText, endIndex);
				if (endIndex >= 0)
					LinesFound++;
			}
			// The line count is one more than the terminator count, so empty text counts as one
			// line.
			return LinesFound + 1;
		}

		/// <summary>
		/// Returns the number of lines found in a string.
		/// </summary>
		/// <param name="text">The string to examine.</param>
		/// <returns>An integer indicating the total lines found.</returns>
		/// <group>String</group>
		public int CountLines(string text)
		{
			ArrayList Terminators = GetLineTerminators(text);
			// Terminators of all kinds are counted, CRLF as one. Text ending in a terminator
			// counts an empty final line.
			return Terminators.Count + 1;
		}

		/// <summary>
		/// Returns a collection of all line terminators from the beginning of a string.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <group>String</group>
		/// <returns>An array of the found line terminators.</returns>
		public ArrayList GetLineTerminators(string text)
		{
			return GetLineTerminators(text, 0);
		}

		/// <summary>
		/// Returns a collection of all line terminators from a string, starting at an index offset.
		/// </summary>
		/// <param name="text">The string to reference.</param>
		/// <param name="index">The starting point to look at.</param>
		/// <group>String</group>
		/// <returns>An array of the found line terminators.</returns>
		public ArrayList GetLineTerminators(string text, int index)
		{
			ArrayList LineTerminators = new ArrayList();
			if (text != null && text != string.Empty && index < text.Length)
			{
				for (int i = index; i < text.Length; i++)
				{
					switch (text[i])
					{
						// A CR directly followed by LF is recorded as one two-character
						// terminator, and the inner assignment advances i past the LF so the LF is
						// not added again. For "a\r\nb" the entry is StartIndex 1, EndIndex 2.
						case '\r':
							if (i < text.Length - 1 && text[i + 1] == '\n')
								LineTerminators.Add(new TagText(i, i = i + 1, "\r\n"));
							else
								LineTerminators.Add(new TagText(i, i, "\r"));
							break;

						case '\n':
							LineTerminators.Add(new TagText(i, i, "\n"));
							break;

						case '\u2028':
							LineTerminators.Add(new TagText(i, i, "\u2028"));
							break;

						case '\u2029':
							LineTerminators.Add(new TagText(i, i, "\u2029"));
							break;

						default:
							break;
					}
				}
			}
			return LineTerminators;
		}

		/// <summary>
		/// Returns the string offset to a specified character position.
		/// </summary>
		/// <param name="lineStartIndex">The offset position of the beginning of the designated line.</param>
		/// <param name="lineText">The source text to reference.</param>
		/// <param name="p">The point to reference.</param>
		/// <returns>An integer indicating the position specified.</returns>
		/// <group>String</group>
		public int ToIndex(int lineStartIndex, string lineText, SourcePoint p)
		{
			int Offset = p.Offset;
			// Offset 0 is treated as the first column.
			if (Offset == 0)
				Offset = 1;
			int Length = lineText.Length;
			if (Length == 0)
				return lineStartIndex;

			// A trailing terminator is not part of the addressable line, so its length is excluded
			// before clamping. Any offset past the content maps to just after the last content
			// character.
			if (EndsWithLineTerminator(lineText))
			{
				LineTerminator Type = GuessLineTerminator(lineText);
				Length -= GetLineTerminatorText(Type).Length;
			}
			if (Offset > Length)
				Offset = Length + 1;

			return lineStartIndex + Offset - 1;
		}

		/// <summary>
		/// Returns the string offset to a specified character position.
		/// </summary>
		/// <param name="text">The source text to reference.</param>
		/// <param name="p">The point to reference.</param>
		/// <group>String</group>
		/// <returns>An integer indicating the position specified.</returns>
		public int ToIndex(string text, SourcePoint p)
		{
			int LineStartIndex = GetLineStartIndex(text, p.Line);
			string LineText = GetLineText(text, p.Line);
			return ToIndex(LineStartIndex, LineText, p);
		}

		/// <summary>
		/// Returns a SourcePoint that points to the character position in a string specified.
		/// </summary>
		/// <param name="text">The source text to reference.</param>
		/// <param name="index">The position to reference.</param>
		/// <group>String</group>
		/// <returns>A Source Point object representing the point requested.</returns>
		public SourcePoint ToSourcePoint(string text, int index)
		{
			// The prefix up to index is cut off, and the line number is the number of terminators
			// in it plus one.
			string TempText = LeftString(text, index);
			int Line = CountLines(TempText);
			// The offset is one-based within the line. With "ab\r\ncd" and index 4, the line is 2,
			// it starts at 4, and the offset is 1.
			int offset = index - GetLineStartIndex(text, Line) + 1;
			return new SourcePoint(Line, offset);
		}

		private int GetLine(ArrayList terminators, int index)
		{
			if (terminators == null || terminators.Count == 0)
				return 1;

			// The comparer compares a TagText's StartIndex with a raw int, so this search is valid
			// only when the terminator list is sorted by StartIndex, as GetLineTerminators
			// produces it.
			int foundIndex = terminators.BinarySearch(index, TagTextStartComparer.Default);
			if (foundIndex < 0)
				foundIndex = ~foundIndex; //1's compliment = index of element gtr than item searched for
			return foundIndex + 1;
		}

		private class TagTextStartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Null sorts before everything. y is the boxed int being searched for, not a
				// TagText.
				if (x == null)
					return -1;
				int val = ((TagText)x).StartIndex;
				return val.CompareTo(y);
			}

			public static readonly TagTextStartComparer Default = new TagTextStartComparer();
		}

		/// <summary>
		/// Returns a SourcePoint that points to the character position in a string specified.
		/// </summary>
		/// <param name="terminators">The line terminator list indicating the lines within the source text.</param>
		/// <param name="text">The source text to reference.</param>
		/// <param name="index">The position to reference.</param>
		/// <group>String</group>
		/// <returns>A SourcePoint object representing the point requested.</returns>
		public SourcePoint ToSourcePoint(ArrayList terminators, string text, int index)
		{
			int Line = GetLine(terminators, index);

			int Offset = index - GetLineStartIndex(terminators, text, Line) + 1;
			return new SourcePoint(Line, Offset);
		}

		/// <summary>
		/// Returns a source range object containing positioning references from specified string offsets.
		/// </summary>
		/// <param name="text">The string that positions should be calculated from.</param>
		/// <param name="startIndex">The character offset that the position will be calculated from.</param>
		/// <param name="endIndex">The position to end the calculation at.</param>
		/// <returns>A source range object containing the source points of the two specified offsets.</returns>
		/// <group>String</group>
		public SourceRange ToSourceRange(string text, int startIndex, int endIndex)
		{
			if (text == null || text.Length == 0)
				return SourceRange.Empty;
			// The end point is taken at endIndex + 1, so the range end is exclusive and lies one
			// past the last included character.
			return new SourceRange(ToSourcePoint(text, startIndex), ToSourcePoint(text, endIndex + 1));
		}

		/// <summary>
		/// Returns a source range object containing positioning references from specified string offsets.
		/// </summary>
		/// <param name="terminators">The line terminator list indicating the lines within the source text.</param>
		/// <param name="text">The text.</param>
		/// <param name="startIndex">The character offset that the position will be calculated from.</param>
		/// <param name="endIndex">The position to end the calculation at.</param>
		/// <group>String</group>
		/// <returns>A source range object containing the source points of the two specified offsets.</returns>
		public SourceRange ToSourceRange(ArrayList terminators, string text, int startIndex, int endIndex)
		{
			if (text == null || text.Length == 0)
				return SourceRange.Empty;
			return new SourceRange(ToSourcePoint(terminators, text, startIndex), ToSourcePoint(terminators, text, endIndex + 1));
		}
		#endregion
		#region Sets

		/// <summary>
		/// Removes an instance of characters from a string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="startIndex">The starting index.</param>
		/// <param name="endIndex">The ending index.</param>
		/// <returns></returns>
		public string RemoveText(string text, int startIndex, int endIndex)
		{
			// The inclusive end index is clamped to the last character.
			if (endIndex > text.Length - 1)
				endIndex = text.Length - 1;
			return text.Remove(startIndex, endIndex - startIndex + 1);
		}

		/// <summary>
		/// Removes an instance of characters from a string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="line">The line number of the starting point.</param>
		/// <param name="offset">The offset of the starting point.</param>
		/// <param name="textLength">The number of characters to remove.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string RemoveText(string text, int line, int offset, int textLength)
		{
			int startIndex = ToIndex(text, new SourcePoint(line, offset));
			// The removal length is clamped so it cannot run past the end of the text.
			if (startIndex + textLength > text.Length)
				textLength = text.Length - startIndex;
			return text.Remove(startIndex, textLength);
		}

		/// <summary>
		/// Removes an instance of characters from a string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="startPoint">The staring point.</param>
		/// <param name="endPoint">The ending point.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string RemoveText(string text, SourcePoint startPoint, SourcePoint endPoint)
		{
			int startIndex = ToIndex(text, startPoint);
			int endIndex = ToIndex(text, endPoint);
			int textLength = endIndex - startIndex;
			return RemoveText(text, startPoint.Line, startPoint.Offset, textLength);
		}

		/// <summary>
		/// Adds text to an existing string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="value">The text to add.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string PasteText(string text, string value)
		{
			return PasteText(text, 1, 1, value);
		}

		/// <summary>
		/// Adds text to an existing string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="line">The line number of the starting point.</param>
		/// <param name="offset">The offset of the starting point.</param>
		/// <param name="value">The text to add.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string PasteText(string text, int line, int offset, string value)
		{
			int insertIndex = ToIndex(text, new SourcePoint(line, offset));
			return PasteText(text, insertIndex, value);
		}

		/// <summary>
		/// Adds text to an existing string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="insertIndex">The index to insert the text.</param>
		/// <param name="value">The text to add.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string PasteText(string text, int insertIndex, string value)
		{
			// An index at or beyond the end appends, so positions past the text are treated as the
			// end.
			if (insertIndex <= text.Length - 1)
				return text.Insert(insertIndex, value);
			else
				return text + value;
		}

		/// <summary>
		/// Adds text to an existing string.
		/// </summary>
		/// <param name="text">The text to alter.</param>
		/// <param name="pastePoint">The starting point.</param>
		/// <param name="value">The text to add.</param>
		/// <group>String</group>
		/// <returns></returns>
		public string PasteText(string text, SourcePoint pastePoint, string value)
		{
			return PasteText(text, pastePoint.Line, pastePoint.Offset, value);
		}
		#endregion

		#region Shared String Builder

		public SharedStringBuilder GetSharedStringBuilder()
		{
			// The builder manager is created on first use and is disposed when the service
			// finalizes.
			if (_StringBuilders == null)
				_StringBuilders = new SharedStringBuilderManager();
			return _StringBuilders.Request();
		}

		private SharedStringBuilderManager _StringBuilders;
		#endregion
		#region Misc
		public string TrimLinesEnd(string s)
		{
			string[] Lines = SolriNex.StrUtil.SplitLines(s, true);
			for (int i = 0; i < Lines.Length; i++)
				Lines[i] = Lines[i].TrimEnd();
			return JoinLines(Lines);
		}

		private string EncodeChar(char ch)
		{
			return EncodeChar(STR_CodeBase, ch);
		}

		private string EncodeChar(string codeBase, char ch)
		{
			// Each character is written as the prefix followed by its code in lowercase hex.
			return string.Format("{0}{1:x}", codeBase, (int)ch);
		}

		public string EncodeText(string value)
		{
			if (value == null || value == string.Empty)
				return string.Empty;

			// CRLF is replaced before CR and LF so that one pair becomes one marker rather than
			// two.
			string Result = value.Replace("\r\n", STR_LineBreak);
			Result = Result.Replace("\r", STR_LineBreak);
			Result = Result.Replace("\n", STR_LineBreak);
			Result = Result.Replace("\u2028", STR_LineBreak);
			Result = Result.Replace("\u2029", STR_LineBreak);

			return Result;
		}

		public string DecodeText(string value)
		{
			if (value == null || value == string.Empty)
				return string.Empty;

			// Every marker becomes CRLF on the first replacement, so the later replacements find
			// nothing. Decoding always yields CRLF.
			string Result = value.Replace(STR_LineBreak, "\r\n");
			Result = Result.Replace(STR_LineBreak, "\r");
			Result = Result.Replace(STR_LineBreak, "\n");
			Result = Result.Replace(STR_LineBreak, "\u2028");
			Result = Result.Replace(STR_LineBreak, "\u2029");

			return Result;
		}

		public string EncodeName(string value)
		{
			if (value == null || value == string.Empty)
				return string.Empty;

			// The code prefix itself is encoded first, so text that looks like a code stays text;
			// DecodeName turns it back last.
			string Result = value.Replace(STR_CodeBase, EncodeChar(STR_CodeBase[0]));
			for (int Index = 0; Index < CH_SpecialChars.Length; Index++)
			{
				char Current = CH_SpecialChars[Index];
				// Special characters are encoded one by one in array order, and DecodeName
				// reverses them in the same order.
				Result = Result.Replace(Current.ToString(), EncodeChar(Current));
			}

			return Result;
		}

		public string DecodeName(string value)
		{
			if (value == null || value == string.Empty)
				return string.Empty;

			string Result = value;
			for (int Index = 0; Index < CH_SpecialChars.Length; Index++)
			{
				char Current = CH_SpecialChars[Index];
				Result = Result.Replace(EncodeChar(Current), Current.ToString());
			}
			Result = Result.Replace(EncodeChar(STR_CodeBase[0]), STR_CodeBase);

			return Result;
		}

		public StringCollection CollectionFromString(string text)
		{
			StringCollection Result = new StringCollection();
			string[] Lines = SolriNex.StrUtil.SplitLines(text);
			for (int Index = 0; Index < Lines.Length; Index++)
				Result.Add(Lines[Index]);
			return Result;
		}

		public StringCollection CloneStringCollection(StringCollection collection)
		{
			if (collection == null)
				return null;

			StringCollection Clone = new StringCollection();
			for (int Index = 0; Index < collection.Count; Index++)
				Clone.Add(collection[Index]);
			return Clone;
		}

		#region Paste Strings

		/// <summary>
		/// Whether or not the paste string will need to have a leading line terminator added
		/// when pasted at the point specified within the main text.
		/// </summary>
		/// <param name="text">The context string.</param>
		/// <param name="pastePoint">The point to check.</param>
		/// <returns>TRUE if a terminator is needed to be added.</returns>
		public bool IsStartLineTerminatorNeeded(string text, SourcePoint pastePoint)
		{
			if (text == null || text == string.Empty || pastePoint.IsEmpty)
				return false;

			string originalLine = GetLineText(text, pastePoint.Line);
			if (originalLine == null)
				return false;
			int LeadingSpaceLength = GetLeadingWhiteSpaceCharCount(originalLine);

			// Add leading terminator if paste point is after leading whitespace 
			// and the line is not empty
			if (pastePoint.Offset <= LeadingSpaceLength + 1 || originalLine.Length == 0)
				return false;

			return true;

		}

		/// <summary>
		/// Whether or not the paste string will need to have a leading line terminator added
		/// when pasted at the point specified within the main text.
		/// </summary>
		/// <param name="document">The document context string.</param>
		/// <param name="pastePoint">The point to check.</param>
		/// <returns>TRUE if a terminator is needed to be added.</returns>
		public bool IsStartLineTerminatorNeeded(TextDocument document, SourcePoint pastePoint)
		{
			if (document == null || pastePoint.IsEmpty)
				return false;

			string originalLine = document.GetLine(pastePoint.Line);
			if (originalLine == null)
				return false;
			int LeadingSpaceLength = GetLeadingWhiteSpaceCharCount(originalLine);

			// Add leading terminator if paste point is after leading whitespace 
			// and the line is not empty
			if (pastePoint.Offset <= LeadingSpaceLength + 1 || originalLine.Length == 0)
				return false;

			return true;

		}

		/// <summary>
		/// Whether or not the paste string will need to have an ending line terminator added
		/// when pasted at the point specified within the main text.
		/// </summary>
		/// <param name="document">The context document.</param>
		/// <param name="pastePoint">The point within the main string to check.</param>
		/// <returns>TRUE if an ending terminator will need to be added.</returns>
		public bool IsEndLineTerminatorNeeded(TextDocument document, SourcePoint pastePoint)
		{
			if (document == null || pastePoint.IsEmpty)
				return false;

			int LineLength = document.GetLineLength(pastePoint.Line);

			string TrailingText = document.GetText(pastePoint.Line, pastePoint.Offset, pastePoint.Line, LineLength + 1);
			if (TrailingText == null)
				return false;
			TrailingText = TrailingText.Trim();
			// Nothing but whitespace after the paste point means the paste already ends the line,
			// so no terminator is added.
			if (TrailingText.Length == 0)
				return false;

			return !StartsWithLineTerminator(TrailingText);
		}

		/// <summary>
		/// Whether or not the paste string will need to have an ending line terminator added
		/// when pasted at the point specified within the main text.
		/// </summary>
		/// <param name="text">The main string that will be appended to.</param>
		/// <param name="pastePoint">The point within the main string to check.</param>
		/// <returns>TRUE if an ending terminator will need to be added.</returns>
		public bool IsEndLineTerminatorNeeded(string text, SourcePoint pastePoint)
		{
			if (text == null || text == string.Empty || pastePoint.IsEmpty)
				return false;

			int LineLength = GetLineLength(text, pastePoint.Line);

			string TrailingText = GetText(text, pastePoint.Line, pastePoint.Offset, pastePoint.Line, LineLength + 1);
			TrailingText = TrailingText.Trim();
			if (TrailingText.Length == 0)
				return false;

			return !StartsWithLineTerminator(TrailingText);
		}

		#endregion

		#region Tabify/Untabify

		private char[] GetCharsToNextTabStop(string lineText, int startIndex, int tabSize)
		{
			// The buffer holds at most one tab stop's worth of characters.
			char[] sourceChars = new char[tabSize];
			int sourceLength = 0;
			while (sourceLength < tabSize)
			{
				int currIndex = startIndex + sourceLength;
				// Characters are collected up to the next tab stop, stopping early after a tab or
				// at the end of the line. The chunk is shortened when the line ends before the
				// stop.
				if (currIndex >= lineText.Length)
					break;

				sourceChars[sourceLength] = lineText[currIndex];
				sourceLength++;

				if (sourceChars[sourceLength - 1] == '\t')
					break;
			}
			if (sourceLength < tabSize)
			{
				// There was not enough room to get next tab stop; we hit end-of-line.
				char[] newArray = new char[sourceLength];
				Array.Copy(sourceChars, 0, newArray, 0, sourceLength);
				sourceChars = newArray;
			}
			return sourceChars;
		}

		/// <summary>
		/// Tabifies a line by replacing each valid space run with a tab character.
		/// </summary>
		/// <param name="lineText">The line of text to tabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <returns>A tabified line.</returns>
		/// <group>String</group>
		public string TabifyLine(string lineText, int tabSize)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'lineText' parameter is null.");
				return null;
			}
			return TabifyLine(lineText, tabSize, 0, lineText.Length);
		}

		/// <summary>
		/// Tabifies a line by replacing each valid space run with a tab character, from a starting point to the end of the line.
		/// </summary>
		/// <param name="lineText">The line of text to tabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <param name="startIndex">The index (in characters) to start tabifying</param>
		/// <returns>A tabified line.</returns>
		/// <group>String</group>
		public string TabifyLine(string lineText, int tabSize, int startIndex)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'lineText' parameter is null.");
				return null;
			}
			return TabifyLine(lineText, tabSize, startIndex, lineText.Length - startIndex);
		}

		/// <summary>
		/// Tabifies a line by replacing each valid space run with a tab character, for a set character length starting at a given point.
		/// </summary>
		/// <param name="lineText">The line of text to tabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <param name="startIndex">The index (in characters) to start tabifying</param>
		/// <param name="length">The number of characters to tabify.</param>
		/// <returns>A tabified string.</returns>
		/// <group>String</group>
		public string TabifyLine(string lineText, int tabSize, int startIndex, int length)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'lineText' parameter is null.");
				return null;
			}
			if (tabSize <= 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'tabSize' parameter is less than or equal to zero.");
				return lineText;
			}
			if (startIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLine(): 'startIndex' parameter is less that zero -- changed to zero.");
				startIndex = 0;
			}
			if (length < 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'length' parameter is less than zero.");
				return lineText;
			}
			if (length + startIndex > lineText.Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLine(): 'length' parameter extends past the length of 'lineText' -- modified.");
				length = lineText.Length - startIndex;
			}
			int sourceIndex = 0;
			int endIndex = startIndex + length;
			int sourceLength = lineText.Length;

			if (sourceLength == 0)
				return lineText;

			StringBuilder tabbifiedLine = new StringBuilder(lineText.Length);
			while (sourceIndex < sourceLength)
			{
				char[] sourceChars = this.GetCharsToNextTabStop(lineText, sourceIndex, tabSize);
				if (sourceChars.Length == 0)
					break;
				int from = sourceIndex;
				int to = sourceIndex + sourceChars.Length;
				// A chunk that straddles startIndex is considered only from startIndex on, so
				// spaces before the start are never converted.
				if (from < startIndex && to > startIndex)
					from = startIndex;
				int endSpacesIndex = -1;
				// Only chunks lying fully inside the requested range may be converted.
				// endSpacesIndex marks the first space of the trailing run that reaches the tab
				// stop.
				if (from >= startIndex && to <= endIndex)
				{
					int offset = from - sourceIndex;
					for (int charIndex = sourceChars.Length - 1; charIndex >= offset; charIndex--)
					{
						if (sourceChars[charIndex] != ' ')
							break;
						endSpacesIndex = charIndex;
					}
				}
				// A trailing space run in a full chunk becomes one tab. A short final chunk (end of
				// line) reaches no tab stop, so its trailing spaces stay.
				if (endSpacesIndex >= 0 && sourceChars.Length == tabSize)
				{
					// Does the space run end on a tabstop?
					if (endSpacesIndex > 0)
						tabbifiedLine.Append(sourceChars, 0, endSpacesIndex);
					tabbifiedLine.Append('\t');
				}
				else
					tabbifiedLine.Append(sourceChars);

				sourceIndex += sourceChars.Length;
			}
			return tabbifiedLine.ToString();
		}

		/// <summary>
		/// Tabifies any valid space runs found in each string using the indicated tabSize.
		/// </summary>
		/// <param name="lines">The lines of text to tabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <group>String</group>
		public void TabifyLines(string[] lines, int tabSize)
		{
			if (lines == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLines(): 'lines' parameter is null.");
				return;
			}
			if (lines.Length == 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'lines' parameter is an empty array.");
				return;
			}
			TabifyLines(lines, tabSize, 0, lines[lines.Length - 1].Length);
		}

		/// <summary>
		/// Tabifies any valid space run found in each string using the indicated tabSize, starting at 'startIndex' of the first  string to 'endIndex' of the last string.
		/// </summary>
		/// <param name="lines">The lines of text to tabify.</param>
		/// <param name="tabSize">The number of space characetrs needed to insert a tab character.</param>
		/// <param name="startIndex">The character to start tabifying at.</param>
		/// <param name="endIndex">The index to stop tabifying at.</param>
		/// <group>String</group>
		public void TabifyLines(string[] lines, int tabSize, int startIndex, int endIndex)
		{
			if (lines == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLines(): 'lines' parameter is null.");
				return;
			}
			if (lines.Length == 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'lines' parameter is an empty array.");
				return;
			}
			if (tabSize <= 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLines(): 'tabSize' parameter is less than or equal to zero.");
				return;
			}
			if (startIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'startIndex' parameter is less that zero -- changed to zero.");
				startIndex = 0;
			}
			if (startIndex > lines[0].Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'startIndex' parameter is greater than the length of the first line -- changed to the length of the first line.");
				startIndex = lines[0].Length;
			}
			if (endIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'endIndex' parameter is less than zero -- changed to zero.");
				endIndex = 0;
			}
			if (endIndex > lines[lines.Length - 1].Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.TabifyLines(): 'endIndex' parameter is greater than the length of the last line -- changed to the length of the last line.");
				endIndex = lines[lines.Length - 1].Length;
			}
			int lineCount = lines.Length;
			if (lineCount == 1)
			{
				lines[0] = TabifyLine(lines[0], tabSize, startIndex, endIndex - startIndex);
				return;
			}
			// More than one line
			lines[0] = TabifyLine(lines[0], tabSize, startIndex);		// From startIndex to end of line.
			for (int i = 1; i < lineCount - 1; i++)
				lines[i] = TabifyLine(lines[i], tabSize);				// Whole line
			int lastIndex = lineCount - 1;
			lines[lastIndex] = TabifyLine(lines[lastIndex], tabSize, 0, endIndex);	// From 0 chars to endIndex
		}

		/// <summary>
		/// Untabifies the source line using the given tab size.
		/// </summary>
		/// <param name="lineText">The line of text to untabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <returns>An untabified line.</returns>
		/// <group>String</group>
		public string UntabifyLine(string lineText, int tabSize)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'lineText' parameter is null.");
				return null;
			}
			return UntabifyLine(lineText, tabSize, 0, lineText.Length);
		}

		/// <summary>
		/// Untabifies the source line using the given tab size, from the offset to the end of the line.
		/// </summary>
		/// <param name="lineText">The line of text to untabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <param name="startIndex">The index (in characters) to start untabifying.</param>
		/// <returns>An untabified line.</returns>
		/// <group>String</group>
		public string UntabifyLine(string lineText, int tabSize, int startIndex)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'lineText' parameter is null.");
				return null;
			}
			return UntabifyLine(lineText, tabSize, startIndex, lineText.Length - startIndex);
		}

		/// <summary>
		/// Untabifies a line contained in the document, using the given tab size, starting at a designated point and ending at its designated length.
		/// </summary>
		/// <param name="lineText">The line of text to untabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <param name="startIndex">The index (in characters) to start untabifying.</param>
		/// <param name="length">The length (in characters) to untabify.</param>
		/// <returns>An untabified line.</returns>
		/// <group>String</group>
		public string UntabifyLine(string lineText, int tabSize, int startIndex, int length)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'lineText' parameter is null.");
				return null;
			}
			if (tabSize < 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'tabSize' parameter is less than zero.");
				return lineText;
			}
			if (startIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.Untabify(): 'startIndex' parameter is less that zero -- changed to zero.");
				startIndex = 0;
			}
			if (length < 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.Untabify(): 'length' parameter is less than zero.");
				return lineText;
			}
			if (length + startIndex > lineText.Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.Untabify(): 'length' parameter extends past the length of 'lineText' -- modified.");
				length = lineText.Length - startIndex;
			}
			int sourceIndex = 0;
			int charIndex = 0;
			int endCharIndex = startIndex + length;

			int sourceLength = lineText.Length;
			if (sourceLength == 0)
				return lineText;
			StringBuilder untabifiedLine = new StringBuilder(lineText.Length);
			while (sourceIndex < sourceLength)
			{
				char ch = lineText[sourceIndex];
				if (ch == '\t')
				{
					// Deposit spaces rather than the tab.
					int spaceDepositLength = 0;
					// A tabSize of zero passes the earlier check, which only rejects negatives,
					// and turns each in-range tab into no spaces, preventing a modulo by zero.
					if (tabSize > 0)
						spaceDepositLength = tabSize - (charIndex % tabSize);
					charIndex += spaceDepositLength;
					// Columns are tracked for all tabs so the widths stay right, but only tabs
					// within the range are expanded.
					if (sourceIndex >= startIndex && sourceIndex < endCharIndex)
						untabifiedLine.Append(' ', spaceDepositLength);
					else
						untabifiedLine.Append(ch);
				}
				else
				{
					untabifiedLine.Append(ch);
					charIndex++;
				}
				sourceIndex++;
			}
			return untabifiedLine.ToString();
		}

		/// <summary>
		/// Untabifies the given source lines using the given tab size.
		/// </summary>
		/// <param name="lines">The lines of text to untabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <group>String</group>
		public void UntabifyLines(string[] lines, int tabSize)
		{
			if (lines == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.UntabifyLines(): 'lines' parameter is null.");
				return;
			}
			if (lines.Length == 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'lines' parameter is an empty array.");
				return;
			}
			UntabifyLines(lines, tabSize, 0, lines[lines.Length - 1].Length);
		}

		/// <summary>
		/// Untabifies the given source lines using the given tab size, starting the first line at the 'startIndex' offset and ending the last line at the 'endIndex' offset.
		/// </summary>
		/// <param name="lines">The lines of text to untabify.</param>
		/// <param name="tabSize">The number of space characters needed to insert a tab character.</param>
		/// <param name="startIndex">The character to start untabifying at.</param>
		/// <param name="endIndex">The index to stop untabifying at.</param>
		/// <group>String</group>
		public void UntabifyLines(string[] lines, int tabSize, int startIndex, int endIndex)
		{
			if (lines == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.UntabifyLines(): 'lines' parameter is null.");
				return;
			}
			if (lines.Length == 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'lines' parameter is an empty array.");
				return;
			}
			if (tabSize <= 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.UntabifyLines(): 'tabSize' parameter is less than or equal to zero.");
				return;
			}
			if (startIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'startIndex' parameter is less that zero -- changed to zero.");
				startIndex = 0;
			}
			if (startIndex > lines[0].Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'startIndex' parameter is greater than the length of the first line -- changed to the length of the first line.");
				startIndex = lines[0].Length;
			}
			if (endIndex < 0)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'endIndex' parameter is less than zero -- changed to zero.");
				endIndex = 0;
			}
			if (endIndex > lines[lines.Length - 1].Length)
			{
				Core.Log.SendWarningWithStackTrace("StringServices.UntabifyLines(): 'endIndex' parameter is greater than the length of the last line -- changed to the length of the last line.");
				endIndex = lines[lines.Length - 1].Length;
			}
			int lineCount = lines.Length;
			if (lineCount == 1)
			{
				lines[0] = UntabifyLine(lines[0], tabSize, startIndex, endIndex - startIndex);
				return;
			}
			// More than one line
			lines[0] = UntabifyLine(lines[0], tabSize, startIndex);		// From startIndex to end of line
			for (int i = 1; i < lineCount - 1; i++)
				lines[i] = UntabifyLine(lines[i], tabSize);			// Whole line
			int lastIndex = lineCount - 1;
			lines[lastIndex] = UntabifyLine(lines[lastIndex], tabSize, 0, endIndex); // From 0 to endIndex
		}

		/// <summary>
		/// Replaces spaces and tabs with visible markers.
		/// </summary>
		/// <param name="lineText">The line of text to process.</param>
		/// <param name="tabSize">The size of the tab to use.</param>
		/// <group>String</group>
		public string ShowWhitespace(string lineText, int tabSize)
		{
			if (lineText == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'lineText' parameter is null.");
				return null;
			}
			if (tabSize <= 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'tabSize' parameter is less than or equal to zero.");
				return lineText;
			}
			int sourceIndex = 0;
			int charIndex = 0;

			int sourceLength = lineText.Length;
			if (sourceLength == 0)
				return lineText;
			StringBuilder whitespaceShown = new StringBuilder(lineText.Length);
			while (sourceIndex < sourceLength)
			{
				char ch = lineText[sourceIndex];
				if (ch == ' ')
				{
					whitespaceShown.Append('·');
					charIndex++;
				}
				else if (ch == '\t')
				{
					// Deposit spaces rather than the tab.
					int spaceDepositLength = 0;
					if (tabSize > 0)
						spaceDepositLength = tabSize - (charIndex % tabSize);
					charIndex += spaceDepositLength;
					whitespaceShown.Append('→');
					// The tab cell is drawn as an arrow followed by spaces, filling exactly the
					// width the tab covers so later columns stay aligned.
					if (spaceDepositLength > 1)
						whitespaceShown.Append(' ', spaceDepositLength - 1);
				}
				else
				{
					whitespaceShown.Append(ch);
					charIndex++;
				}
				sourceIndex++;
			}
			return whitespaceShown.ToString();
		}

		/// <summary>
		/// Replaces spaces and tabs with visible markers in each line.
		/// </summary>
		/// <param name="lines">The lines of text to process.</param>
		/// <param name="tabSize">The size of the tab to use.</param>
		/// <group>String</group>
		public void ShowWhitespace(string[] lines, int tabSize)
		{
			if (lines == null)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'lineText' parameter is null.");
				return;
			}
			if (tabSize <= 0)
			{
				Core.Log.SendErrorWithStackTrace("StringServices.TabifyLine(): 'tabSize' parameter is less than or equal to zero.");
				return;
			}
			for (int line = 0; line < lines.Length; line++)
				lines[line] = ShowWhitespace(lines[line], tabSize);
		}
		#endregion

		#region XML

		public string TextToXML(string text)
		{
			if (IsNullOrEmpty(text))
				return text;

			StringBuilder Result = new StringBuilder(text);
			// The ampersand is escaped first so the entities added afterwards are not escaped
			// twice.
			Result.Replace("&", "&amp;");
			Result.Replace("\"", "&quot;");
			Result.Replace("<", "&lt;");
			Result.Replace(">", "&gt;");
			return Result.ToString();
		}
		#endregion
		#region Obsolete

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetLineStartIndex(ArrayList terminators, string text, int line)
		{
			// Lines at or before 1 start at index 0. terminators must come from this same text.
			if (text == null || text.Length == 0 || line <= 1 || terminators == null)
				return 0;
			// A line beyond the last terminator plus one does not exist; the text length is
			// returned as a one-past-the-end position.
			if (line > terminators.Count + 1)
				return text.Length;
			// Line N starts right after terminator N-2 because the list is zero-based and line 2
			// follows the first terminator. With terminators at 1..2 in "a\r\nb", line 2 starts at
			// index 3.
			TagText term = (TagText)terminators[line - 2];
			int result = term.EndIndex + 1;
			if (result > text.Length)
				result = text.Length;
			return result;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetLineEndIndex(ArrayList terminators, string text, int line)
		{
			if (text == null || text.Length == 0 || line < 1 || terminators == null)
				return 0;
			if (line > terminators.Count + 1)
				return text.Length;
			// The last line has no terminator after it, so it runs to the final character of the
			// text.
			if (line == terminators.Count + 1)
				return text.Length - 1;
			TagText term = (TagText)terminators[line - 1];
			// The line ends one character before its own terminator, so the result excludes the
			// terminator. An empty line gives start minus one, which yields a length of zero.
			int result = term.StartIndex - 1;
			if (result > text.Length)
				result = text.Length;
			return result;

		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ToIndex(ArrayList terminators, string text, SourcePoint p)
		{
			int LineStartIndex = GetLineStartIndex(terminators, text, p.Line);
			int LineEndIndex = GetLineEndIndex(terminators, text, p.Line);
			string LineText = SolriNex.StrUtil.GetSubstring(text, LineStartIndex, LineEndIndex);
			return ToIndex(LineStartIndex, LineText, p);
		}

		public string[] FillArray(string text, int length)
		{
			if (text == null)
				text = string.Empty;

			if (length < 0)
				length = 0;

			string[] result = new string[length];
			for (int i = 0; i < length; i++)
				result[i] = text;

			return result;
		}

		/// <summary>
		/// Replaces the text within the designated range positions with a new string.
		/// </summary>
		/// <param name="text">The context string.</param>
		/// <param name="terminators">The current line terminators, if any.</param>
		/// <param name="range">The range to replace.</param>
		/// <param name="newText">The new text to inject at the designated range.</param>
		/// <returns>The revised string.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string SetText(string text, ArrayList terminators, SourceRange range, string newText)
		{
			int start = ToIndex(terminators, text, range.Start);
			int end = ToIndex(terminators, text, range.End);
			// Range end is exclusive here: the characters from start up to, but not including, end
			// are removed before the new text is inserted at start.
			text = text.Remove(start, end - start);
			text = text.Insert(start, newText);
			return text;
		}
		
		/// <summary>
		/// Replaces the text contained within the designated positions with a new string.
		/// </summary>
		/// <param name="text">The string to edit.</param>
		/// <param name="ranges">A collection of source ranges to edit.</param>
		/// <param name="newText">The replacement text.</param>
		/// <returns>A new string.</returns>
		public string SetText(string text, SourceRangeCollection ranges, string newText)
		{
			// Unlike the array overloads, empty text or no ranges gives null rather than the input
			// text.
			if (text == null || text.Length == 0 || ranges == null || ranges.Count == 0)
				return null;
			SourceRange[] rangeArray = new SourceRange[ranges.Count];
			ranges.CopyTo(rangeArray, 0);
			return SetText(text, rangeArray, newText);
		}


		/// <summary>
		/// Replaces the text contained within the designated positions with a new string.
		/// </summary>
		/// <param name="text">The string to edit.</param>
		/// <param name="ranges">The array of positions to edit from.</param>
		/// <param name="newText">The new string to replace.</param>
		/// <returns>A new string.</returns>
		public string SetText(string text, SourceRange[] ranges, string newText)
		{
			if (text == null || ranges == null || ranges.Length == 0)
				return text;
			if (newText == null)
				newText = string.Empty;
			string[] newTexts = FillArray(newText, ranges.Length);
			return SetText(text, ranges, newTexts);
		}

		/// <summary>
		/// Replaces the text contained within the designated positions with a new set of strings.
		/// </summary>
		/// <param name="text">The string to edit.</param>
		/// <param name="ranges">The array of positions to edit from.</param>
		/// <param name="newTexts">The new strings to replace.</param>
		/// <returns>A new string.</returns>
		public string SetText(string text, SourceRange[] ranges, string[] newTexts)
		{
			if (text == null || ranges == null || ranges.Length == 0 ||
				newTexts == null || newTexts.Length == 0 || ranges.Length != newTexts.Length)
				return text;

			SourceRangeContainer[] edits = new SourceRangeContainer[ranges.Length];
			for (int i = 0; i < ranges.Length; i++)
				edits[i] = new SourceRangeContainer(ranges[i], newTexts[i]);

			// Edits are applied from the last range start to the first. Replacing later text first
			// keeps earlier positions valid.
			Array.Sort(edits, new ReverseSourceRangeContainerSorter());

			// Each edit takes the line terminators of the text as the previous edits left it.
			for (int i = 0; i < edits.Length; i++)
				text = SetText(text, SolriNex.StrUtil.GetLineTerminators(text), edits[i].Range, edits[i].Text);

			return text;
		}

		
		/// <summary>
		/// Replaces the text contained within the designated positions with a new string.
		/// </summary>
		/// <param name="text">The string to edit.</param>
		/// <param name="ranges">An array of source ranges specifying the text to replace.</param>
		/// <param name="newText">The text to replace.</param>
		/// <param name="newRanges">An array of source ranges specifying the replaced areas.</param>
		/// <returns>The new string.</returns>
		public string SetText(string text, SourceRange[] ranges, string newText, out SourceRange[] newRanges)
		{
			newRanges = null;
			if (text == null || ranges == null || ranges.Length == 0)
				return text;
			if (newText == null)
				newText = string.Empty;
			string[] newTexts = FillArray(newText, ranges.Length);
			return SetText(text, ranges, newTexts, out newRanges);
		}

		/// <summary>
		/// Replaces the text contained within the designated positions with a new set of strings.
		/// </summary>
		/// <param name="text">The string to edit.</param>
		/// <param name="ranges">An array of source ranges specifying the text to replace.</param>
		/// <param name="newTexts">The new text to replace.</param>
		/// <param name="newRanges">An array of source ranges specifying the replaced areas.</param>
		/// <returns>The new string.</returns>
		public string SetText(string text, SourceRange[] ranges, string[] newTexts, out SourceRange[] newRanges)
		{
			newRanges = null;
			if (text == null || ranges == null || ranges.Length == 0 ||
				newTexts == null || newTexts.Length == 0 || ranges.Length != newTexts.Length)
				return null;
			string result = SetText(text, ranges, newTexts);
			int[] newLengths = new int[newTexts.Length];
			for (int i = 0; i < newLengths.Length; i++)
				newLengths[i] = newTexts[i].Length;

			DocumentHistory history = new DocumentHistory();
			// Each range's new length comes from the length of its replacement text and is used to
			// recompute where the edited ranges now lie.
			newRanges = history.UpdateRanges(ranges, newLengths);
			return result;
		}

		/// <summary>
		/// Returns an array list of all distinct elements in startTag..endTag pairs.
		/// </summary>
		/// <param name="value">The string to evalulate.</param>
		/// <param name="startTag">The beginning tag.</param>
		/// <param name="endTag">The ending tag.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use GetTextTags instead.")]
		public ArrayList GetTags(string value, string startTag, string endTag)
		{
			return new ArrayList(GetTextTags(value, startTag, endTag));
		}

		/// <summary>
		/// Parses tokens from text, and returns them in an arraylist.
		/// </summary>
		/// <param name="value">The value to parse.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use RemoveTextTags instead.")]
		public ArrayList RemoveTags(ref string value)
		{
			return new ArrayList(RemoveTextTags(ref value));
		}

		/// <summary>
		/// Parses occurrences of tags in a string, and returns them in an arraylist.
		/// </summary>
		/// <param name="value">The value to parse.</param>
		/// <param name="startTag">The beginning tag.</param>
		/// <param name="endTag">The ending tag.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use RemoveTextTags instead.")]
		public ArrayList RemoveTags(ref string value, string startTag, string endTag)
		{
			return new ArrayList(RemoveTextTags(ref value, startTag, endTag));
		}
		#endregion
		private class SourceRangeContainer
		{
			public SourceRange Range;
			public string Text;

			public SourceRangeContainer(SourceRange range, string text)
			{
				Range = range;
				Text = text;
			}
		}

		private class ReverseSourceRangeContainerSorter : IComparer
		{
			public int Compare(object x, object y)
			{
				SourcePoint A = ((SourceRangeContainer)x).Range.Start;
				SourcePoint B = ((SourceRangeContainer)y).Range.Start;
				// The sign is negated to sort in descending order of range start.
				return -A.CompareTo(B);
			}
		}
		#endregion

		protected internal override void InitializeService(InitializeCause cause)
		{
			// The service registers itself with the parser on initialize and unregisters on
			// finalize.
			ParserServices.RegisterStringService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterStringService();

			// Pooled builders are released when the service shuts down.
			if (_StringBuilders != null)
			{
				_StringBuilders.Dispose();
				_StringBuilders = null;
			}
		}

		protected internal override string Name { get { return "StrUtils"; } }
	}
}
