/*
 * Checks three helpers: the cache version marker and hashed cache file names, the HTML control
 * class chosen for a tag and input type, and replacing source ranges in a file on disk.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

public class ParserHelpersTests
{
	[Fact]
	public void CacheUtilsWritesAndChecksTheVersionMarker()
	{
		MemoryStream cache = new MemoryStream();
		CacheUtils.WriteCacheVersion(cache);
		cache.Position = 0;
		Assert.True(CacheUtils.CheckVersion(cache));
		// A marker one above the current version fails, and a stream of three bytes, too short to
		// hold the marker, gives false rather than throwing.
		Assert.False(CacheUtils.CheckVersion(new MemoryStream(BitConverter.GetBytes(CacheUtils.INT_CacheVersion + 1))));
		Assert.False(CacheUtils.CheckVersion(new MemoryStream(new byte[3])));
		string hashed = CacheUtils.GetHashedFileName(@"C:\a\b.dll");
		Assert.Matches("^[0-9a-f]{8}$", hashed);
		Assert.Equal(hashed, CacheUtils.GetHashedFileName(@"C:\a\b.dll"));
		Assert.NotEqual(hashed, CacheUtils.GetHashedFileName(@"C:\a\c.dll"));
	}

	[Fact]
	public void HtmlControlHelperNamesTheControlOfATag()
	{
		// Tag and input type match regardless of case; an unknown input type falls back to
		// HtmlInputControl, a missing one to HtmlInputText, and a null tag gives an empty name.
		Assert.Equal("HtmlTableCell", HtmlControlHelper.GetSimpleTypeName("TH", null));
		Assert.Equal("HtmlGenericControl", HtmlControlHelper.GetSimpleTypeName("span", null));
		Assert.Equal("HtmlInputPassword", HtmlControlHelper.GetSimpleTypeName("input", "Password"));
		Assert.Equal("HtmlInputControl", HtmlControlHelper.GetSimpleTypeName("input", "color"));
		Assert.Equal("HtmlInputText", HtmlControlHelper.GetSimpleTypeName("input", null));
		Assert.Equal("", HtmlControlHelper.GetSimpleTypeName(null, "text"));
		Assert.True(HtmlControlHelper.IsInputControl(new HtmlElement("INPUT")));
		Assert.False(HtmlControlHelper.IsInputControl(new HtmlElement("select")));
		Assert.False(HtmlControlHelper.IsInputControl(null));
	}

	[Fact]
	public void ChangeFileHelperReplacesRangesInAFileOnDisk()
	{
		Assert.NotNull(SolriNex.StrUtil);
		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllText(path, "int a;\r\nint bb;\r\n", Encoding.Unicode);
			// The file is UTF-16 with a byte-order mark and read-only, so the change must keep the
			// encoding and clear the flag.
			File.SetAttributes(path, FileAttributes.ReadOnly);
			SourceRange[] newRanges;
			// Columns count from 1: "a" spans 5-6 and becomes 5-10 once "value" replaces it; "bb"
			// spans 5-7 and also ends at 10.
			ChangeFileHelper.ChangeFileOnDisk(path, new[] { new SourceRange(1, 5, 1, 6), new SourceRange(2, 5, 2, 7) }, "value", out newRanges);
			Assert.Equal("int value;\r\nint value;\r\n", File.ReadAllText(path));
			Assert.Equal(new[] { new SourceRange(1, 5, 1, 10), new SourceRange(2, 5, 2, 10) }, newRanges);
			// The file keeps its encoding and is no longer read-only.
			Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { File.ReadAllBytes(path)[0], File.ReadAllBytes(path)[1] });
			Assert.Equal((FileAttributes)0, File.GetAttributes(path) & FileAttributes.ReadOnly);

			// No ranges change nothing; a change that would empty the file is not written.
			ChangeFileHelper.ChangeFile(path, null, "x", out newRanges);
			Assert.Null(newRanges);
			// This range covers all of both lines, so an empty replacement would leave nothing.
			ChangeFileHelper.ChangeFileOnDisk(path, new[] { new SourceRange(1, 1, 3, 1) }, "");
			Assert.Equal("int value;\r\nint value;\r\n", File.ReadAllText(path));

			// A UTF-8 file without a byte-order mark is written back without one.
			File.WriteAllText(path, "int a;", new UTF8Encoding(false));
			ChangeFileHelper.ChangeFileOnDisk(path, new[] { new SourceRange(1, 5, 1, 6) }, "b");
			Assert.Equal(Encoding.ASCII.GetBytes("int b;"), File.ReadAllBytes(path));
		}
		finally
		{
			// The flag is cleared first, since a failed step may leave the file read-only and
			// File.Delete refuses read-only files.
			File.SetAttributes(path, FileAttributes.Normal);
			File.Delete(path);
		}
	}
}
