using System;
using System.IO;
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
		Assert.Equal("HtmlTableCell", HtmlControlHelper.GetSimpleTypeName("TH", null));
		Assert.Equal("HtmlGenericControl", HtmlControlHelper.GetSimpleTypeName("span", null));
		Assert.Equal("HtmlInputPassword", HtmlControlHelper.GetSimpleTypeName("input", "Password"));
		Assert.Equal("HtmlInputControl", HtmlControlHelper.GetSimpleTypeName("input", "color"));
		Assert.Equal("", HtmlControlHelper.GetSimpleTypeName("input", null));
		Assert.Equal("", HtmlControlHelper.GetSimpleTypeName(null, "text"));
		Assert.True(HtmlControlHelper.IsInputControl(new HtmlElement("INPUT")));
		Assert.False(HtmlControlHelper.IsInputControl(new HtmlElement("select")));
		Assert.False(HtmlControlHelper.IsInputControl(null));
	}
}
