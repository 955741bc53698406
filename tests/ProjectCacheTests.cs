/*
 * Builds project symbols for a two-file C# project, either from parse trees built here by hand or,
 * when the files carry no trees, from the cache files an earlier build wrote under SourceCache.
 * Tests compare a full text description of every symbol between a built and a loaded cache. Others
 * check that a cache file with another version marker is refused and rewritten from a parse, and
 * that InternalsVisibleTo attributes reach FriendAssemblyNames and survive the cache. Each test
 * installs the C# language service and Dispose restores the previous one; the named collection
 * keeps these tests from running in parallel with other tests in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

/// <summary>
/// The caller's parser element for an assembly-level attribute: [assembly: Name(arguments)].
/// </summary>
class AssemblyAttribute : LanguageElement, IAttributeElement
{
	/// <summary>
	/// Arguments are copied into this collection once, at construction.
	/// </summary>
	readonly ExpressionCollection _Arguments = new ExpressionCollection();
	public AssemblyAttribute(string name, params Expression[] arguments) : base(name)
	{
		foreach (Expression argument in arguments)
			_Arguments.Add(argument);
	}
	public override LanguageElementType ElementType { get { return LanguageElementType.Attribute; } }
	public IExpressionCollection Arguments { get { return _Arguments; } }
	public IExpression Qualifier { get { return null; } }
}

// The caller's project Shop.csproj, two files parsed by the caller:
//   Customer.cs: namespace Shop.Models { public class Customer { string name; public void Save(int times) {} } }
//   Order.cs:    namespace Shop.Models { public class Order : Customer { public int Count { get; } } }
[Collection("ParserServices")]
public class ProjectCacheTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so this captures the service in use
	/// before it is replaced, for Dispose to put back.
	/// </summary>
	readonly ILanguageService _OldLanguage = ParserServices.LanguageService;
	/// <summary>
	/// CachePath expects the cache under this folder, beside Shop.csproj, so deleting it in Dispose
	/// also removes the cache.
	/// </summary>
	readonly string _Folder = Path.Combine(Path.GetTempPath(), "ProjectCacheTests." + Guid.NewGuid().ToString("N"));
	readonly string _ProjectPath;
	readonly string _CustomerPath;
	readonly string _OrderPath;

	public ProjectCacheTests()
	{
		ParserServices.LanguageService = new CSharpLanguageService();
		Directory.CreateDirectory(_Folder);
		_ProjectPath = Path.Combine(_Folder, "Shop.csproj");
		_CustomerPath = Path.Combine(_Folder, "Customer.cs");
		_OrderPath = Path.Combine(_Folder, "Order.cs");
		File.WriteAllText(_CustomerPath, "namespace Shop.Models { public class Customer { string name; public void Save(int times) {} } }");
		File.WriteAllText(_OrderPath, "namespace Shop.Models { public class Order : Customer { public int Count { get; } } }");
	}

	public void Dispose()
	{
		ParserServices.LanguageService = _OldLanguage;
		Directory.Delete(_Folder, true);
	}

	static T At<T>(T element, int line, int start, int end) where T : LanguageElement
	{
		// The element range runs from the given column to the start of the next line; the name
		// range is the name's columns on the given line.
		element.SetRange(new SourceRange(line, start, line + 1, 1));
		element.NameRange = new SourceRange(line, start, line, end);
		return element;
	}

	/// <summary>
	/// The project with its two files; without trees the files are as a project lists them before
	/// they are parsed. An extra class goes into Order.cs.
	/// </summary>
	ProjectElement CreateProject(bool parsed, string extraClass)
	{
		ProjectElement project = new ProjectElement("Shop", _ProjectPath);
		SourceFile customerFile = new SourceFile(_CustomerPath);
		SourceFile orderFile = new SourceFile(_OrderPath);
		project.AddFile(customerFile);
		project.AddFile(orderFile);
		if (!parsed)
			return project;
		// "namespace " takes ten columns, so "Shop.Models" spans 11-22; likewise Customer spans
		// 38-46 after "namespace Shop.Models { public class ".
		Namespace models = At(new Namespace("Shop.Models"), 1, 11, 22);
		customerFile.AddNode(models);
		Class customer = At(new Class("Customer") { Visibility = MemberVisibility.Public }, 1, 38, 46);
		models.AddNode(customer);
		customer.AddNode(At(new Variable("string", "name") { Visibility = MemberVisibility.Private }, 1, 56, 60));
		Method save = At(new Method("void", "Save") { Visibility = MemberVisibility.Public }, 1, 74, 78);
		save.AddNode(At(new Parameter("int", "times"), 1, 83, 88));
		customer.AddNode(save);

		// Order.cs gets its own namespace node with the same name; the cache merges both into one
		// Shop.Models symbol listing both files.
		Namespace orderModels = At(new Namespace("Shop.Models"), 1, 11, 22);
		orderFile.AddNode(orderModels);
		Class order = At(new Class("Order") { Visibility = MemberVisibility.Public }, 1, 38, 43);
		order.AddSecondaryAncestor(new TypeReferenceExpression("Customer"));
		order.AddNode(At(new Property("int", "Count") { Visibility = MemberVisibility.Public }, 1, 67, 72));
		orderModels.AddNode(order);
		if (extraClass != null)
			orderModels.AddNode(At(new Class(extraClass), 2, 1, 1 + extraClass.Length));
		return project;
	}

	string CachePath(string fileName)
	{
		// Cache files sit in SourceCache, in a folder named by the hashed project path, each named
		// by its hashed source path.
		return Path.Combine(_Folder, "SourceCache", CacheUtils.GetHashedFileName(_ProjectPath), CacheUtils.GetHashedFileName(fileName));
	}

	static string Describe(IElement element)
	{
		// Each location reads as file name, line, and the name's start and end offsets, joined by
		// semicolons.
		string locations = string.Join(";", Enumerable.Range(0, element.Files.Count).Select(i =>
			Path.GetFileName(element.Files[i].Name) + element.Ranges[i].Start.Line + ":" + element.NameRanges[i].Start.Offset + "-" + element.NameRanges[i].End.Offset));
		string visibility = element is IMemberElement ? ((IMemberElement)element).Visibility.ToString() : "";
		string ancestors = element is ITypeElement ? string.Join(",", ((ITypeElement)element).SecondaryAncestors.Cast<IElement>().Select(a => a.Name)) : "";
		return element.ElementType + " " + element.FullName + " " + visibility + " [" + locations + "] : " + ancestors +
			" {" + string.Join(" ", element.Children.Cast<IElement>().Select(Describe)) + "}";
	}

	static List<string> DescribeSymbols(ProjectSourceModelCache cache)
	{
		// Keys are sorted so two caches compare regardless of table order.
		return cache.ProjectSymbols.Keys.Cast<string>().OrderBy(key => key).Select(key => key + " = " + Describe((IElement)cache.ProjectSymbols[key])).ToList();
	}

	[Fact]
	public void ProjectSymbolsOfTwoFilesAreFoundByFullName()
	{
		ProjectElement project = CreateProject(true, null);
		ProjectSourceModelCache cache = project.SourceModel;
		cache.BuildProjectSymbols();

		// The outer segment Shop gets its own symbol besides Shop.Models.
		Assert.Equal(new[] { "Shop", "Shop.Models", "Shop.Models.Customer", "Shop.Models.Order" }, cache.ProjectSymbols.Keys.Cast<string>().OrderBy(key => key));
		INamespaceElement models = (INamespaceElement)cache.ProjectSymbols["Shop.Models"];
		Assert.Equal(new[] { _CustomerPath, _OrderPath }, models.Files.Cast<ISourceFile>().Select(file => file.Name));
		// The namespace's name range covers only its last segment: "Shop." is five columns, so
		// Models starts at 11 + 5 = 16 and ends at 22.
		Assert.Equal(new SourceRange(1, 16, 1, 22), models.FirstNameRange.ToSourceRange());
		Assert.Equal(new[] { "Customer", "Order" }, models.Types.Cast<ITypeElement>().Select(type => type.Name));
		ITypeElement customer = (ITypeElement)cache.ProjectSymbols["Shop.Models.Customer"];
		Assert.Same(project.FindDiskFile(_CustomerPath), customer.FirstFile);
		Assert.Equal(new SourceRange(1, 38, 1, 46), customer.FirstNameRange.ToSourceRange());
		IMethodElement save = (IMethodElement)customer.Members.Cast<IElement>().Single(member => member.Name == "Save");
		Assert.Equal("times", save.Parameters[0].Name);
		ITypeElement order = (ITypeElement)cache.ProjectSymbols["Shop.Models.Order"];
		Assert.Equal("Customer", order.SecondaryAncestors[0].Name);
		Assert.Single(cache.RootProjectSymbols);
		Assert.NotNull(cache.FileTables[project.FindDiskFile(_OrderPath)]);
	}

	[Fact]
	public void SymbolsAreSavedToTheirCacheFilesAndLoadedBackEqual()
	{
		ProjectSourceModelCache built = CreateProject(true, null).SourceModel;
		built.BuildProjectSymbols();
		// Building writes one cache file per source file, each starting with the current version
		// marker.
		foreach (string path in new[] { _CustomerPath, _OrderPath })
			using (FileStream stream = File.OpenRead(CachePath(path)))
				Assert.True(CacheUtils.CheckVersion(stream));

		// The files of the second project are not parsed: every symbol comes from the cache files.
		ProjectElement project = CreateProject(false, null);
		ProjectSourceModelCache loaded = project.SourceModel;
		loaded.BuildProjectSymbols();

		Assert.Equal(DescribeSymbols(built), DescribeSymbols(loaded));
		// A loaded symbol points at the SourceFile of the project that loaded it, not of the one
		// that wrote the cache.
		Assert.Same(project.FindDiskFile(_OrderPath), ((IElement)loaded.ProjectSymbols["Shop.Models.Order"]).FirstFile);
	}

	[Fact]
	public void ACacheFileOfAnotherVersionIsRefusedAndRebuilt()
	{
		CreateProject(true, null).SourceModel.BuildProjectSymbols();
		// OpenWrite does not truncate: only the leading marker is replaced, with one above the
		// current version, and the rest of the file stays.
		using (FileStream stream = File.OpenWrite(CachePath(_OrderPath)))
			stream.Write(BitConverter.GetBytes(CacheUtils.INT_CacheVersion + 1), 0, CacheUtils.INT_CacheVersionSize);

		// Order.cs now also declares Invoice: it is found only if the file is parsed, not loaded.
		ProjectSourceModelCache cache = CreateProject(true, "Invoice").SourceModel;
		cache.BuildProjectSymbols();

		// Invoice exists only in the hand-built tree, so finding it proves Order.cs was parsed
		// instead of loaded.
		Assert.NotNull(cache.ProjectSymbols["Shop.Models.Invoice"]);
		Assert.NotNull(cache.ProjectSymbols["Shop.Models.Customer"]);
		// The rebuild wrote the file again with the current marker, and an unparsed project now
		// loads Invoice from it.
		using (FileStream stream = File.OpenRead(CachePath(_OrderPath)))
			Assert.True(CacheUtils.CheckVersion(stream));
		ProjectSourceModelCache reloaded = CreateProject(false, null).SourceModel;
		reloaded.BuildProjectSymbols();
		Assert.NotNull(reloaded.ProjectSymbols["Shop.Models.Invoice"]);
	}

	[Fact]
	public void AnInternalsVisibleToAttributeShowsTheInternalsToTheFriendProjectOnly()
	{
		// Customer.cs also holds [assembly: InternalsVisibleTo("Friend")] and internal class Secret.
		ProjectElement shop = CreateProject(true, null);
		SourceFile customerFile = shop.FindDiskFile(_CustomerPath);
		customerFile.AddNode(new AssemblyAttribute("InternalsVisibleTo", new PrimitiveExpression("Friend")));
		// The friend name is the part before the comma, so this attribute adds Signed.
		customerFile.AddNode(new AssemblyAttribute("InternalsVisibleTo", new PrimitiveExpression("Signed, PublicKey=0024000004800000")));
		// Secret sits directly in the file, outside any namespace.
		Class secret = new Class("Secret") { Visibility = MemberVisibility.Internal };
		customerFile.AddNode(secret);
		shop.SourceModel.BuildProjectSymbols();

		Assert.True(SourceTreeResolver.IsVisibleFromImports(new ProjectElement("Friend", "Friend.csproj"), secret));
		Assert.True(SourceTreeResolver.IsVisibleFromImports(new ProjectElement("Signed", "Signed.csproj"), secret));
		// A project named in neither attribute cannot see the internal class.
		Assert.False(SourceTreeResolver.IsVisibleFromImports(new ProjectElement("Stranger", "Stranger.csproj"), secret));
		// The friend is kept in the file's cache: the project loaded from it still has it.
		ProjectElement loaded = CreateProject(false, null);
		loaded.SourceModel.BuildProjectSymbols();
		// Friend names come out in attribute order, without the key part.
		Assert.Equal(new[] { "Friend", "Signed" }, loaded.FriendAssemblyNames);
	}
}
