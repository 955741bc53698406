/*
 * Each test builds a fresh temp folder with a one-project solution and sets it as the shared
 * manager's parent solution; Dispose clears the manager's references, detaches the solution and
 * deletes the folder, so nothing a test registers or caches reaches the next one. The references
 * under test are the parser's own assembly and this test assembly, whose nested Sample<T> has
 * known members and signatures. Further tests cover where cache files go, saving a model, the XML
 * cache table's round trip and change checks, broken tables, rebuilds and non-assembly files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.DXCore.IO;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

// A solution's assembly references (AssemblyReferenceManager, read through the metadata reader)
// and their cache table. The manager is one per process, so these run in the resolver's collection.
[Collection("ParserServices")]
public class AssemblyReferenceTests : IDisposable
{
	/// <summary>
	/// Each member covers one signature form: a nested type, a two-dimensional array, a generic
	/// instance with an array argument, a long constant, an indexer (read back as "Item"), ref, out
	/// and params parameters, and an internal method that must not be read.
	/// </summary>
	public class Sample<T>
	{
		public class Inner { }
		protected int[,] Grid;
		public Dictionary<string, int[]> Map;
		public const long Max = 5;
		public string this[int index] { get { return null; } }
		public static bool TryTake(ref T item, out string text, params object[] rest) { text = null; return false; }
		internal void Hidden() { }
	}

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own uniquely named folder.
	/// </summary>
	readonly string _Folder = Path.Combine(Path.GetTempPath(), "asm-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// One process-wide instance; whatever a test sets on it has to be undone in Dispose.
	/// </summary>
	readonly AssemblyReferenceManager _Manager = AssemblyReferenceManager.Instance;
	readonly SolutionElement _Solution;
	readonly ProjectElement _Project = new ProjectElement("Shapes", "Shapes.csproj");
	static readonly string ParserDll = typeof(AssemblyReferenceManager).Assembly.Location;
	static readonly string TestsDll = typeof(AssemblyReferenceTests).Assembly.Location;

	public AssemblyReferenceTests()
	{
		Directory.CreateDirectory(_Folder);
		_Solution = new SolutionElement("Shapes", Path.Combine(_Folder, "Shapes.sln"));
		_Solution.AddProject(_Project);
		_Manager.SetParentSolution(_Solution);
	}

	public void Dispose()
	{
		// References are cleared and the solution detached before the folder with its cache files
		// is deleted.
		_Manager.Clear();
		_Manager.SetParentSolution(null);
		Directory.Delete(_Folder, true);
	}

	static string Copy(string path, string folder)
	{
		string copy = Path.Combine(folder, Path.GetFileName(path));
		// Overwrites, so a file already at the destination does not stop the copy.
		File.Copy(path, copy, true);
		return copy;
	}

	[Fact]
	public void AddsASolutionsReferencesAndFindsTheirTypesByFullName()
	{
		// One reference made from a file path, the next from an assembly name, which the manager
		// has to resolve to its file.
		AssemblyReference parser = _Manager.AddAssemblyReference(_Project, new AssemblyReference(ParserDll));
		AssemblyReference tests = _Manager.AddAssemblyReference(_Project, new AssemblyReference(System.Reflection.AssemblyName.GetAssemblyName(TestsDll)));
		// The same file again, also as a file URI, gives the registered reference.
		Assert.Same(parser, _Manager.AddAssemblyReference(_Project, new AssemblyReference(ParserDll)));
		Assert.Same(parser, _Manager.GetAssemblyReference(new Uri(ParserDll).AbsoluteUri));
		Assert.Same(_Solution, parser.Parent);
		// Compared after sorting by name, as the manager's order is not under test.
		Assert.Equal(new[] { parser, tests }.OrderBy(r => r.Name), _Manager.Assemblies.ToArray().OrderBy(r => r.Name));

		ITypeElement table = _Manager.FindElementByFullName(ParserDll, "DevExpress.SolriNex.StructuralParser.AssemblyCacheTable", true) as ITypeElement;
		Assert.NotNull(table);
		Assert.Equal("AssemblyCacheTable", table.Name);
		Assert.Same(parser.AssemblyModel, table.AssemblyModel);
		Assert.Contains(table.Children.GetEnumerable(), member => member.Name == "UpdateReference");
		// The last argument asks for case-sensitive matching: the lowercased name is found only
		// when it is false.
		Assert.Null(_Manager.FindElementByFullName(ParserDll, "DevExpress.SolriNex.StructuralParser.assemblycachetable", true));
		Assert.NotNull(_Manager.FindElementByFullName(ParserDll, "DevExpress.SolriNex.StructuralParser.assemblycachetable", false));
		// A dotted prefix of a type name resolves to a namespace element.
		Assert.IsAssignableFrom<INamespaceElement>(_Manager.FindElementByFullName(ParserDll, "DevExpress.SolriNex", true));
		// By full name the reference reaches its file through the code base; nested types by "Outer.Inner".
		Assert.True(tests.HasFullName);
		Assert.Equal(tests.LocalPath, _Manager.GetAssemblyPath(tests));
		Assert.True(File.Exists(tests.LocalPath));
		// A generic type is named with its arity suffix, here `1.
		Assert.NotNull(tests.FindElementByFullName("AssemblyReferenceTests.Sample`1.Inner", true, true));
	}

	static string TypeOf(IElement member)
	{
		// Throws InvalidCastException for a member without a declared type; serves fields,
		// constants, methods and parameters alike.
		return ((LiteMetaDataTypedMemberElement)member).MemberType.Name;
	}

	[Fact]
	public void ReadsTheMembersOutsideCodeCanReachWithTheirSignatures()
	{
		IElement sample = _Manager.FindElementByFullName(TestsDll, "AssemblyReferenceTests.Sample`1", true);
		Dictionary<string, IElement> members = sample.Children.GetEnumerable().ToDictionary(m => m.Name);

		// Hidden is internal, so outside code cannot reach it and it is not read; the protected
		// Grid is.
		Assert.False(members.ContainsKey("Hidden"));
		LiteMetaDataArrayTypeReferenceExpression grid = (LiteMetaDataArrayTypeReferenceExpression)((LiteMetaDataTypedMemberElement)members["Grid"]).MemberType;
		Assert.Equal(2, grid.Rank);
		// The constant keeps its declared type, long.
		Assert.Equal("System.Int64", TypeOf(members["Max"]));
		Assert.IsAssignableFrom<IPropertyElement>(members["Item"]);
		IMethodElement tryTake = (IMethodElement)members["TryTake"];
		Assert.True(tryTake.IsStatic);
		Assert.Equal("System.Boolean", TypeOf(tryTake));
		IParameterElement[] parameters = Enumerable.Range(0, tryTake.Parameters.Count).Select(i => tryTake.Parameters[i]).ToArray();
		Assert.Equal(new[] { "item", "text", "rest" }, parameters.Select(p => p.Name));
		Assert.Equal(new[] { ArgumentDirection.Ref, ArgumentDirection.Out, ArgumentDirection.ParamArray }, parameters.Select(p => p.Direction).ToArray());
		// A parameter typed by the class's type parameter is named "T", not resolved further.
		Assert.Equal(new[] { "T", "System.String" }, parameters.Take(2).Select(p => TypeOf(p)));
		// The params parameter is an array whose element type is object.
		Assert.Equal("System.Object", ((LiteMetaDataArrayTypeReferenceExpression)((LiteMetaDataTypedMemberElement)parameters[2]).MemberType).BaseType.Name);
		// The constructor is listed under the type's metadata name.
		Assert.True(((IMethodElement)members["Sample`1"]).IsConstructor);
	}

	[Fact]
	public void AGenericInstanceInASignatureKeepsItsTypeArguments()
	{
		IElement sample = _Manager.FindElementByFullName(TestsDll, "AssemblyReferenceTests.Sample`1", true);
		ITypeReferenceExpression map = ((LiteMetaDataTypedMemberElement)sample.Children.GetEnumerable().Single(m => m.Name == "Map")).Type;
		Assert.Equal("System.Collections.Generic.Dictionary`2", map.Name);
		Assert.Equal(2, map.TypeArguments.Count);
		Assert.Equal("System.String", map.TypeArguments[0].Name);
		Assert.True(map.TypeArguments[1].IsArrayType);
		Assert.Equal("System.Int32", map.TypeArguments[1].GetElementType().Name);
	}

	[Fact]
	public void CachePathsFollowWhereTheAssemblyLives()
	{
		string core = _Manager.GetCoreAssemblyPath();
		// The core library counts as a system assembly, this test assembly does not.
		Assert.True(AssemblyReferenceInfo.IsSystemAssembly(core));
		Assert.False(AssemblyReferenceInfo.IsSystemAssembly(TestsDll));
		// A system assembly's cache lives under the user path even with no solution.
		Assert.StartsWith(DevExpress.SolriNex.VSCore.DXCorePaths.GetInstance().UserPath, _Manager.GetAssemblyCachePath(null, core));
		// Any other assembly's cache goes under the solution's folder in .cache/AssemblyCache,
		// named by a hash of its path; with no solution it has none.
		Assert.Equal(Path.Combine(_Folder, ".cache", "AssemblyCache", CacheUtils.GetHashedFileName(TestsDll)), _Manager.GetAssemblyCachePath(_Solution, TestsDll));
		Assert.Null(_Manager.GetAssemblyCachePath(null, TestsDll));
	}

	[Fact]
	public void SavesAnAssemblysModelToItsCacheFile()
	{
		AssemblyReference tests = _Manager.AddAssemblyReference(_Project, new AssemblyReference(TestsDll));
		// SaveAssembly writes to the cache path plus ".cache"; the file must start with a valid
		// cache version and hold more than a trivial model.
		_Manager.SaveAssembly(_Solution, tests);
		string cacheFile = _Manager.GetAssemblyCachePath(_Solution, TestsDll) + ".cache";
		using (FileStream stream = new FileStream(cacheFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			Assert.True(CacheUtils.CheckVersion(stream));
			Assert.True(stream.Length > 1000);
		}
	}

	[Fact]
	public void TheCacheTableIsWrittenReadBackAndSeesAChangedFile()
	{
		// Works on a copy so the file can be changed without touching the built assembly.
		string assembly = Copy(TestsDll, _Folder);
		string tablePath = Path.Combine(_Folder, "AssemblyCache.xml");
		AssemblyCacheTable table = new AssemblyCacheTable();
		// A file the table has never recorded counts as changed.
		Assert.True(table.AssemblyChanged(assembly));
		table.UpdateReference(assembly);
		table.Save(tablePath);

		AssemblyCacheTable loaded = new AssemblyCacheTable();
		loaded.Load(tablePath);
		Assert.True(loaded.CacheVersionIsValid());
		// The GUID recorded for the file survives saving and loading.
		Assert.Equal(table.GetAssemblyReferenceInfo(assembly).Guid, loaded.GetAssemblyReferenceInfo(assembly).Guid);
		Assert.False(loaded.AssemblyChanged(assembly));

		// An appended byte changes the file, and the loaded table sees it.
		File.AppendAllText(assembly, " ");
		Assert.True(loaded.AssemblyChanged(assembly));
		File.SetLastWriteTime(assembly, File.GetLastWriteTime(assembly).AddMinutes(1));
		table.UpdateReference(assembly);
		Assert.False(table.AssemblyChanged(assembly));
		// After the update the record matches again; moving only the write time on, with the size
		// unchanged, is enough to count as a change.
		File.SetLastWriteTime(assembly, File.GetLastWriteTime(assembly).AddMinutes(1));
		Assert.True(table.AssemblyChanged(assembly));
	}

	[Fact]
	public void ABrokenTableIsRefused()
	{
		string tablePath = Path.Combine(_Folder, "AssemblyCache.xml");
		AssemblyCacheTable table = new AssemblyCacheTable();
		// A missing table file gives InvalidOperationException, not an empty table.
		Assert.Throws<InvalidOperationException>(() => table.Load(tablePath));

		string reference = "<Reference Path=\"a.dll\" GUID=\"g\" LastWriteTime=\"" + DateTime.Now + "\" LastFileSize=\"1\" />";
		// The same path twice in one table gives ArgumentException.
		File.WriteAllText(tablePath, "<Root><VersionInfo Version=\"" + CacheUtils.INT_CacheVersion + "\" /><References>" + reference + reference + "</References></Root>");
		Assert.Throws<ArgumentException>(() => table.Load(tablePath));

		// A table with version 1 is refused and none of its references are kept.
		File.WriteAllText(tablePath, "<Root><VersionInfo Version=\"1\" /><References>" + reference + "</References></Root>");
		Assert.Throws<InvalidOperationException>(() => table.Load(tablePath));
		Assert.False(table.Contains("a.dll"));

		// Cut-off XML surfaces as XmlException.
		File.WriteAllText(tablePath, "<Root><VersionInfo");
		Assert.Throws<System.Xml.XmlException>(() => table.Load(tablePath));
	}

	[Fact]
	public void ARebuildReadsAChangedFileAgain()
	{
		string path = Copy(ParserDll, _Folder);
		// Looking a path up registers a reference for it if there is none.
		AssemblyReference reference = _Manager.GetAssemblyReference(path);
		Assert.NotNull(_Manager.FindElementByFullName(path, "DevExpress.SolriNex.StructuralParser.AssemblyCacheTable", true));
		// The file is replaced and its write time pushed a minute on so it reads as changed; until
		// Rebuild the old model is still served.
		File.Copy(TestsDll, path, true);
		File.SetLastWriteTime(path, DateTime.Now.AddMinutes(1));
		Assert.Null(_Manager.FindElementByFullName(path, "AssemblyReferenceTests", true));

		// Rebuild keeps the same reference object but reads the changed file again.
		_Manager.Rebuild();
		Assert.Same(reference, _Manager.GetAssemblyReference(path));
		Assert.NotNull(_Manager.FindElementByFullName(path, "AssemblyReferenceTests", true));
		Assert.Null(_Manager.FindElementByFullName(path, "DevExpress.SolriNex.StructuralParser.AssemblyCacheTable", true));
	}

	[Fact]
	public void AFileThatIsNotAnAssemblyIsRefused()
	{
		string text = Path.Combine(_Folder, "notes.dll");
		// A text file with a .dll name fails as soon as a lookup has to read it.
		File.WriteAllText(text, new string('x', 512));
		Assert.Throws<ArgumentException>(() => _Manager.FindElementByFullName(text, "System.Object", true));
	}
}
