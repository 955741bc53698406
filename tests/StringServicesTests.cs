/*
 * Exercises the string service through the static accessor S and through
 * ParserServices.StringService, which the first test shows are one object. The first groups cover
 * quoting and CSV, line terminators, tabs, positions and ranges, text tags, name encoding and
 * number detection. The later groups pin edge cases, including null arguments and tab sizes of
 * zero or less.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;
using Xunit;

// StringServices as callers reach it, through SolriNex.StrUtil and ParserServices.StringService.
public class StringServicesTests
{
	static StringServices S { get { return SolriNex.StrUtil; } }

	/// <summary>
	/// Arguments are start line, start offset, end line, end offset, 1-based; R(2, 1, 2, 3) over
	/// "ab\r\ncd" covers "cd", so the end offset points one past the last character.
	/// </summary>
	static SourceRange R(int l1, int o1, int l2, int o2) { return new SourceRange(l1, o1, l2, o2); }

	[Fact]
	public void StrUtilRegistersItselfAsTheParsersStringService()
	{
		Assert.Same(SolriNex.StrUtil, ParserServices.StringService);
		Assert.Equal(new[] { "x", "x" }, ParserServices.StringService.FillArray("x", 2));
		Assert.True(ParserServices.StringService.IsNullOrEmpty(""));
	}

	[Fact]
	public void QuotingAndCsv()
	{
		Assert.Equal("\"a\"", S.AddQuotes("a"));
		Assert.Equal("a", S.RemoveQuotes("\"a\""));
		// Only "b,c" needs quotes, and the empty last value leaves a trailing comma; ParseCSV
		// splits it back but keeps the quotes on that field.
		string csv = S.ConvertToCSV(new[] { "a", "b,c", "" });
		Assert.Equal("a,\"b,c\",", csv);
		Assert.Equal(new[] { "a", "\"b,c\"", "" }, S.ParseCSV(csv));
		Assert.Equal("\"a;b\";c", S.SeparateValues(new[] { "a;b", "c" }, ";", true));
		// Text commands protect their commas only when asked to.
		Assert.Equal(new[] { "«F(a,b)»", "c" }, S.ParseCSV("«F(a,b)»,c", true));
		// Unprotected, both commas split, giving three pieces.
		Assert.Equal(3, S.ParseCSV("«F(a,b)»,c", false).Length);
		string text = "Cmd(x,«y,z»)";
		string[] parameters;
		// The name before the parenthesis stays in text, and the arguments split at commas outside
		// «…», so "«y,z»" stays one parameter.
		Assert.True(S.SeparateParams(ref text, out parameters));
		Assert.Equal("Cmd", text);
		Assert.Equal(new[] { "x", "«y,z»" }, parameters);
	}

	[Fact]
	public void LineTerminatorsSplitAndJoin()
	{
		string text = "a\r\nb\rc\nd\u2028e";
		// Index 1 is the '\r' followed by '\n', a DOS pair; index 4 is the lone '\r' after b, so
		// Mac.
		Assert.Equal(LineTerminator.MSDOS, S.GetLineTerminator(text, 1));
		Assert.Equal(LineTerminator.Mac, S.GetLineTerminator(text, 4));
		Assert.Equal(new[] { "a", "b", "c", "d", "e" }, S.SplitLines(text));
		// A trailing terminator yields an empty last line only when false is passed; by default it
		// is dropped.
		Assert.Equal(new[] { "a", "" }, S.SplitLines("a\n", false));
		Assert.Equal(new[] { "a" }, S.SplitLines("a\n"));
		Assert.Equal(5, S.CountLines(text));
		Assert.Equal(LineTerminator.Unix, S.GuessLineTerminator("x\ny"));
		// The first element's own "\n" is not doubled, and true makes the result end with a
		// terminator as well.
		Assert.Equal("a\nb\n", S.JoinLines(new[] { "a\n", "b" }, LineTerminator.Unix, true));
		Assert.Equal("a\r\n", S.AddLineTerminatorIfNecessary("a"));
		Assert.True(S.StartsWithLineTerminator(" \r\nx"));
	}

	[Fact]
	public void WhitespaceTabifyAndUntabify()
	{
		Assert.Equal("  ", S.GetLeadingWhiteSpace("  a "));
		Assert.Equal(" ", S.GetClosingWhiteSpace("  a "));
		// From column 2 the tab reaches the stop after column 4, so it becomes three spaces; eight
		// spaces at size 4 become two tabs.
		Assert.Equal("a   b", S.UntabifyLine("a\tb", 4));
		Assert.Equal("\t\tx", S.TabifyLine("        x", 4));
		// Only the requested range is converted.
		Assert.Equal("    \tx", S.TabifyLine("        x", 4, 4));
		string[] lines = { "\ta", "\tb" };
		S.UntabifyLines(lines, 2);
		Assert.Equal(new[] { "  a", "  b" }, lines);
		Assert.Equal("→   a·", S.ShowWhitespace("\ta ", 4));
		// The tab fills columns 1 to 4 and x sits at column 5, so offset 3, just past x, is column
		// 6; TabColumnToOffset maps 6 back to 3.
		Assert.Equal(6, S.OffsetToTabColumn("\tx", 4, 3));
		Assert.Equal(3, S.TabColumnToOffset("\tx", 4, 6));
	}

	[Fact]
	public void PositionsAndSetTextWithRanges()
	{
		string text = "ab\r\ncd";
		Assert.Equal(4, S.ToIndex(text, new SourcePoint(2, 1)));
		Assert.Equal(new SourcePoint(2, 2), S.ToSourcePoint(text, 5));
		Assert.Equal("b\r\nc", S.GetText(text, 1, 2, 2, 2));
		Assert.Equal(R(2, 1, 2, 3), S.RangeOf(text, 0, "cd"));
		Assert.Equal("a\r\ncd", S.RemoveText(text, new SourcePoint(1, 2), new SourcePoint(1, 3)));
		Assert.Equal("aXb\r\ncd", S.PasteText(text, new SourcePoint(1, 2), "X"));
		Assert.Equal(new SourcePoint(2, 3), S.GetLineEndPoint(text, 2));
		Assert.True(S.IsStartLineTerminatorNeeded(text, new SourcePoint(1, 2)));
		Assert.True(S.IsEndLineTerminatorNeeded(new TextDocument(text), new SourcePoint(1, 2)));
		Assert.False(S.IsEndLineTerminatorNeeded(new TextDocument(text), new SourcePoint(1, 3)));

		SourceRange[] newRanges;
		string result = ParserServices.StringService.SetText("ab\r\ncd\r\nef", new[] { R(3, 1, 3, 2), R(1, 2, 2, 2) }, "X", out newRanges);
		Assert.Equal("aXd\r\nXf", result);
		Assert.Equal(new[] { R(2, 1, 2, 2), R(1, 2, 1, 3) }, newRanges);
		SourceRangeCollection ranges = new SourceRangeCollection();
		ranges.Add(R(1, 1, 1, 4));
		Assert.Equal("1 two\r\nthree", S.SetText("one two\r\nthree", ranges, "1"));
	}

	[Fact]
	public void TextTags()
	{
		string value = "int ««OpenTagxCloseTag»» = ««OpenTag1CloseTag»»;";
		// "x" lands at index 4 of "int x = 1;", and its tag's StartIndex and EndIndex are both 4.
		TagText[] tags = S.RemoveTextTags(ref value);
		Assert.Equal("int x = 1;", value);
		Assert.Equal(2, tags.Length);
		Assert.Equal(4, tags[0].StartIndex);
		Assert.Equal(4, tags[0].EndIndex);
		Assert.Equal("1", tags[1].Text);

		TagText[] found = S.GetTextTags("a[b]c[d]", "[", "]");
		Assert.Equal(new[] { "b", "d" }, Array.ConvertAll(found, t => t.Text));
		Assert.Equal("««typeTtype»»", S.AddTypeTagsToText("T"));

		string preview = "«Caret»x = «Field(name)»;«BlockAnchor»";
		S.RemoveTagsForPreview(ref preview);
		Assert.Equal("x = name;", preview);
	}

	[Fact]
	public void NameAndTextEncoding()
	{
		string encoded = S.EncodeName("a\\b:c_d");
		// Backslash, colon and underscore become "$" plus the two-digit lowercase hex of their
		// code: 5c, 3a, 5f.
		Assert.Equal("a$5cb$3ac$5fd", encoded);
		Assert.Equal("a\\b:c_d", S.DecodeName(encoded));
		// Both CRLF and LF encode to the same marker, which decodes as CRLF.
		Assert.Equal("a$LineBreak$b$LineBreak$c", S.EncodeText("a\r\nb\nc"));
		Assert.Equal("a\r\nb", S.DecodeText("a$LineBreak$b"));
		Assert.Equal("a &lt;b&gt; &amp;", S.TextToXML("a <b> &"));
	}

	[Fact]
	public void IsNumber()
	{
		Assert.True(S.IsNumber("0x1F"));
		Assert.True(S.IsNumber("-1.5e3"));
		Assert.True(S.IsNumber("42"));
		Assert.False(S.IsNumber("abc"));
		// Both branches are anchored: a number inside other text is not a number.
		Assert.False(S.IsNumber("abc 12"));
		Assert.False(S.IsNumber("0x1F zz"));
	}

	// Faults mended

	[Fact]
	public void RemoveLastLineTerminatorOnlyCutsATerminatorAtTheEnd()
	{
		// Text with a terminator only inside comes back unchanged; a final "\n" is removed.
		Assert.Equal("a\r\nb", S.RemoveLastLineTerminator("a\r\nb"));
		Assert.Equal("a\r\nb", S.RemoveLastLineTerminator("a\r\nb\n"));
	}

	[Fact]
	public void LineEndIndexExcludesTheTerminatorInEveryOverload()
	{
		string text = "ab\r\ncd";
		ArrayList terminators = S.GetLineTerminators(text);
		Assert.Equal(1, S.GetLineEndIndex(text, 1));
		Assert.Equal(1, S.GetLineEndIndex(text, 1, LineTerminator.MSDOS));
		Assert.Equal(S.GetLineEndIndex(terminators, text, 1), S.GetLineEndIndex(text, 1));
		Assert.Equal(2, S.GetLineLength(text, 1));
		Assert.Equal("ab", S.GetLineText(text, 1, LineTerminator.MSDOS));
		Assert.Equal(S.GetLineText(terminators, text, 1), S.GetLineText(text, 1));
		Assert.Equal(0, S.GetLineLength("a\n\nb", 2));
	}

	[Fact]
	public void SetTextWithSeveralRangesOnOneLine()
	{
		SourceRange[] newRanges;
		// "ab" and "efgh" on one line are removed; the second range shifts left by the 2 removed
		// characters, from offset 5 to 3, and both new ranges are empty.
		string result = ParserServices.StringService.SetText("abcdefgh\r\nX", new[] { R(1, 1, 1, 3), R(1, 5, 1, 9) }, "", out newRanges);
		Assert.Equal("cd\r\nX", result);
		Assert.Equal(new[] { R(1, 1, 1, 1), R(1, 3, 1, 3) }, newRanges);
	}

	[Fact]
	public void RemoveTextTagsSeeksTheEndTagAfterTheStartTag()
	{
		string value = "]a[b]";
		// The leading "]" precedes any "[" and stays as text; only "[b]" is a tag.
		TagText[] tags = S.RemoveTextTags(ref value, "[", "]");
		Assert.Equal("]ab", value);
		Assert.Single(tags);
		Assert.Equal("b", tags[0].Text);
	}

	[Fact]
	public void EncodeNameEscapesTheCodePrefix()
	{
		// The "$" is itself escaped, so input that already looks like a code decodes back as
		// written.
		Assert.Equal("a$5cb", S.DecodeName(S.EncodeName("a$5cb")));
		Assert.Equal("$24", S.DecodeName(S.EncodeName("$24")));
	}

	[Fact]
	public void TabifyLineKeepsTrailingSpacesShortOfATabStop()
	{
		// "ab" plus two spaces stops at column 4, short of the stop at 8, so the spaces stay; six
		// spaces reach it and become one tab.
		Assert.Equal("ab  ", S.TabifyLine("ab  ", 8));
		Assert.Equal("ab\t", S.TabifyLine("ab      ", 8));
	}

	// Error paths the methods check

	[Fact]
	public void NullArgumentsAreRejectedOrPassedThrough()
	{
		Assert.Throws<ArgumentNullException>(() => S.ConvertToCSV(null));
		Assert.Throws<ArgumentNullException>(() => S.JoinLines((string[])null));
		Assert.Throws<ArgumentNullException>(() => S.GetLineTerminator(null, 0));
		// Empty text gives ArgumentException, and index 1 in "a", past its last character,
		// ArgumentOutOfRangeException.
		Assert.Throws<ArgumentException>(() => S.GetLineTerminator("", 0));
		Assert.Throws<ArgumentOutOfRangeException>(() => S.GetLineTerminator("a", 1));
		Assert.Throws<ArgumentNullException>(() => S.InsideParens(null, ""));
		Assert.Throws<ArgumentNullException>(() => S.FirstChar(null, true));
		// The one-argument FirstChar returns '\0' for null, while passing true makes it throw.
		Assert.Equal('\0', S.FirstChar(null));
		Assert.Equal(string.Empty, S.GetSubstring("abc", 2, 1));
		Assert.Throws<ArgumentOutOfRangeException>(() => S.GetSubstring("abc", 1, 3, true));
		Assert.Null(S.TabifyLine(null, 4));
		Assert.Null(S.UntabifyLine(null, 4));
		Assert.Null(S.ShowWhitespace((string)null, 4));
		Assert.Empty(S.RemoveTextTags(ref Nothing, "[", "]"));
		SourceRange[] newRanges;
		// Null text gives a null result and null new ranges instead of throwing.
		Assert.Null(S.SetText(null, new[] { R(1, 1, 1, 2) }, "x", out newRanges));
		Assert.Null(newRanges);
	}

	static string Nothing;

	[Fact]
	public void TabSizeZeroOrLessLeavesTextAlone()
	{
		// Zero and negative sizes leave text as it is in these calls, except UntabifyLine with 0,
		// which drops the tab; UntabifyLines and TabifyLines with 0 leave both lines unchanged.
		Assert.Equal("    x", S.TabifyLine("    x", 0));
		Assert.Equal("\tx", S.ShowWhitespace("\tx", -1));
		Assert.Equal("\tx", S.UntabifyLine("\tx", -1));
		// Untabify with size 0 deposits no spaces for a tab.
		Assert.Equal("x", S.UntabifyLine("\tx", 0));
		string[] lines = { "\ta", "b" };
		S.UntabifyLines(lines, 0);
		S.TabifyLines(lines, 0);
		Assert.Equal(new[] { "\ta", "b" }, lines);
	}
}
