/*
 * Builds a small C#-like source tree in memory, with a namespace Shapes, classes Base and Derived
 * and a method Run, and checks what a SourceTreeResolver answers for names, calls, member
 * accesses, type references and expressions placed in it. The constructor swaps the static
 * ParserServices language and source-model services for the two classes below and builds the
 * resolver over the same objects. Dispose restores the earlier services, and the shared xUnit
 * collection keeps tests that touch those statics from running in parallel. Each test attaches its
 * own nodes to Run or to the file before asking, so where a node sits decides what it can see.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

/// <summary>
/// The caller's C#-like language service: case-sensitive, C# keywords for the built-in types.
/// </summary>
class CSharpLanguageService : ILanguageService
{
	/// <summary>
	/// Maps each C# keyword for a built-in type to its full CLR name. GetFullTypeName and
	/// IsBuiltInType both read it, so a keyword left out here, such as "float", passes through
	/// unchanged and is not treated as built-in.
	/// </summary>
	static readonly Dictionary<string, string> s_BuiltIn = new Dictionary<string, string> {
		{ "int", "System.Int32" }, { "long", "System.Int64" }, { "string", "System.String" }, { "bool", "System.Boolean" },
		{ "double", "System.Double" }, { "object", "System.Object" }, { "char", "System.Char" }, { "void", "System.Void" }
	};
	public bool IsBasic { get; set; }
	public bool IsCPlusPlus { get; set; }
	public bool IsCaseSensitive { get { return true; } }
	public string GetLanguageID(IElement element) { return "CSharp"; }
	public bool IsLanguageCaseSensitive(IElement element) { return true; }
	public string GetFullTypeName(string typeName, string languageID) { return GetFullTypeName(typeName); }
	public string GetFullTypeName(string typeName)
	{
		string result;
		// "int" becomes "System.Int32", while "Derived" or "T" come back as given; the null test
		// comes first because Dictionary.TryGetValue throws ArgumentNullException on a null key.
		return typeName != null && s_BuiltIn.TryGetValue(typeName, out result) ? result : typeName;
	}
	public bool IsBuiltInType(string typeName) { return typeName != null && s_BuiltIn.ContainsKey(typeName); }
	public bool IsClassInstanceKeyword(string languageID, string name) { return name == "this"; }
	public bool IsBaseInstanceKeyword(string languageID, string name) { return name == "base"; }
	/// <summary>
	/// Any dot marks a name as qualified, so "System.EventHandler" and "System.Func&lt;int&gt;" are
	/// qualified and "Base" is not.
	/// </summary>
	public bool IsQualifiedName(string name, string languageID) { return name != null && name.IndexOf('.') >= 0; }
	public bool IsTrailingIdentifierChar(char symbol) { return char.IsLetterOrDigit(symbol) || symbol == '_'; }
	/// <summary>
	/// Binary operator typing goes to PrimitiveTypeUtils.PromoteTypes; the product test expects int
	/// times double to come out as double.
	/// </summary>
	public PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right) { return PrimitiveTypeUtils.PromoteTypes(left, right); }
	public bool IsBasicEventExpression(IExpression expression) { return false; }
	public string GetBasicEventName(IExpression expression) { return null; }
	public ElementBuilder GetActiveElementBuilder() { return new ElementBuilder(); }
	/// <summary>
	/// These flags answer the resolver's questions about language features: no members outside
	/// types, partial classes and nested namespace search on, prototypes and parenthesis-free calls
	/// off.
	/// </summary>
	public bool SupportsRootMembers() { return false; }
	public bool SupportsImplicitPointers() { return true; }
	public bool SupportsParenslessCalls() { return false; }
	public bool SupportsPartialClasses() { return true; }
	public bool SupportsPrototypesAndImplementations() { return false; }
	public bool SupportsNestedNamespaceSearch() { return true; }
	public bool CheckBaseMemberVirtualModifier() { return true; }
	public string GetLanguageID(string language) { return "CSharp"; }
	public string SupportedFileExtensions { get { return ".cs"; } }
	public bool SupportsFileBuildAction(SourceFile file) { return true; }
	/// <summary>
	/// Both parsing entry points throw NotSupportedException, so every tree the tests use is
	/// assembled from node objects in code.
	/// </summary>
	public SourceFile ParseFile(string code, string languageID) { throw new NotSupportedException("the caller's trees are built, not parsed"); }
	public Expression ParseExpression(string code, int line, int offset, string languageID) { throw new NotSupportedException("the caller's trees are built, not parsed"); }
}

/// <summary>
/// The caller's source model service: no project is active, so the resolver works on the tree it
/// is given.
/// </summary>
class TreeSourceModelService : ISourceModelService
{
	public IProjectElement ActiveProject { get { return null; } }
	/// <summary>
	/// The cache and project-item notifications are accepted and ignored, and
	/// GetAspImportedNamespaces offers no namespaces.
	/// </summary>
	public void OnFarCacheInSync() { }
	public void OnBeforeCacheElementUpdate(string fileName) { }
	public void OnAfterCacheElementUpdate(string fileName) { }
	public void OnProjectItemParsed(string fileName) { }
	public void OnProjectItemLoaded(string fileName) { }
	public System.Collections.Specialized.StringCollection GetAspImportedNamespaces(ProjectElement project) { return null; }
}

/// <summary>
/// The caller's parser element for a Basic module, whose members are seen without qualification.
/// </summary>
class BasicModule : Class, IModuleElement
{
	/// <summary>
	/// Adds only the IModuleElement marker to Class; the last test places one in another namespace
	/// to see where its members are visible.
	/// </summary>
	public BasicModule(string name) : base(name) { }
}

// namespace Shapes {
//   class Base { protected int count; public void M(int value) {} public void M(string text) {} public virtual string Describe() {} }
//   class Derived : Base { string name; public Derived(int start) {} public T Echo<T>(T value) {} public override string Describe() {}
//     void Run() { int local = 5; Derived other; M(local); M("text"); Echo(5); other.count; new Derived(1); 5; local * 1.5; Base; missing; } } }
[Collection("ParserServices")]
public class ResolverTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so these capture the services in place
	/// before the constructor replaces them; Dispose writes them back.
	/// </summary>
	readonly ILanguageService _OldLanguage = ParserServices.LanguageService;
	readonly ISourceModelService _OldModel = ParserServices.SourceModelService;
	readonly SourceTreeResolver _Resolver;
	/// <summary>
	/// The declarations are kept in fields so tests can check with Assert.Same that the resolver
	/// returns these very objects, not look-alikes.
	/// </summary>
	readonly Class _Base = new Class("Base");
	readonly Class _Derived = new Class("Derived");
	/// <summary>
	/// Declared on Base and protected; the member-access test reaches it from Derived's Run through
	/// a local of type Derived.
	/// </summary>
	readonly Variable _Count = new Variable("int", "count") { Visibility = MemberVisibility.Protected };
	/// <summary>
	/// _MInt and _MString share the name M and differ only by their parameter type, which the
	/// overload test uses to tell them apart.
	/// </summary>
	readonly Method _MInt = new Method("void", "M") { Visibility = MemberVisibility.Public };
	readonly Method _MString = new Method("void", "M") { Visibility = MemberVisibility.Public };
	readonly Method _BaseDescribe = new Method("string", "Describe") { Visibility = MemberVisibility.Public, IsVirtual = true };
	/// <summary>
	/// A constructor has no return type, so null is passed, and IsConstructor marks it.
	/// </summary>
	readonly Method _Constructor = new Method(null, "Derived") { Visibility = MemberVisibility.Public, IsConstructor = true };
	/// <summary>
	/// The return type "T" names the method's own type parameter, which the constructor adds to
	/// Echo before the parameter typed T.
	/// </summary>
	readonly Method _Echo = new Method("T", "Echo") { Visibility = MemberVisibility.Public };
	/// <summary>
	/// Not marked virtual or override; GetBaseMember is still expected to pair it with
	/// _BaseDescribe in Base.
	/// </summary>
	readonly Method _Describe = new Method("string", "Describe") { Visibility = MemberVisibility.Public };
	readonly Method _Run = new Method("void", "Run");
	/// <summary>
	/// Local visibility makes these the method's locals rather than fields; both are added to Run
	/// before any test expression.
	/// </summary>
	readonly Variable _Local = new Variable("int", "local") { Visibility = MemberVisibility.Local };
	readonly Variable _Other = new Variable("Derived", "other") { Visibility = MemberVisibility.Local };

	public ResolverTests()
	{
		ILanguageService language = new CSharpLanguageService();
		ISourceModelService model = new TreeSourceModelService();
		ParserServices.LanguageService = language;
		ParserServices.SourceModelService = model;
		_Resolver = new SourceTreeResolver(SourceTreeResolverOptions.Default, model, language);

		// The caller's project: one file, and the core library among its references.
		ProjectElement project = new ProjectElement("Shapes", "Shapes.csproj");
		AssemblyReferenceManager references = AssemblyReferenceManager.Instance;
		// Gives the project the core library, from which the tests' System.Int32, System.Array,
		// Nullable, List, IEnumerable, EventHandler and Func types are resolved.
		project.AddReference(references.GetAssemblyReference(references.GetCoreAssemblyPath()), null);
		// Tests later read this project and file back through _Run.Project and _Run.Files[0].
		SourceFile file = new SourceFile("Shapes.cs");
		project.AddFile(file);
		Namespace shapes = new Namespace("Shapes");
		file.AddNode(shapes);
		shapes.AddNode(_Base);
		_Base.AddNode(_Count);
		_MInt.AddNode(new Parameter("int", "value"));
		_Base.AddNode(_MInt);
		_MString.AddNode(new Parameter("string", "text"));
		_Base.AddNode(_MString);
		_Base.AddNode(_BaseDescribe);
		shapes.AddNode(_Derived);
		// Derived's base is given only by the name "Base" in a type reference, not by holding the
		// class object.
		_Derived.AddSecondaryAncestor(new TypeReferenceExpression("Base"));
		_Derived.AddNode(new Variable("string", "name"));
		_Constructor.AddNode(new Parameter("int", "start"));
		_Derived.AddNode(_Constructor);
		_Echo.AddNode(new TypeParameter("T"));
		_Echo.AddNode(new Parameter("T", "value"));
		_Derived.AddNode(_Echo);
		_Derived.AddNode(_Describe);
		_Derived.AddNode(_Run);
		_Run.AddNode(_Local);
		_Run.AddNode(_Other);
	}

	public void Dispose()
	{
		ParserServices.LanguageService = _OldLanguage;
		ParserServices.SourceModelService = _OldModel;
	}

	/// <summary>
	/// Appends the expression as the last child of Run and hands it back with its own type, so a
	/// test can attach and keep it in one step; each call adds a node, and earlier ones stay in the
	/// tree for the rest of that test.
	/// </summary>
	T InRun<T>(T expression) where T : Expression
	{
		_Run.AddNode(expression);
		return expression;
	}

	[Fact]
	public void ResolvesALocalReferenceToItsDeclaration()
	{
		ElementReferenceExpression reference = InRun(new ElementReferenceExpression("local"));
		Assert.Same(_Local, _Resolver.FindFirstDeclaration(reference));
	}

	[Fact]
	public void ALocalHidesAFieldAndStaysInItsMethod()
	{
		// A private field also named local in Base; from Run the local still wins, while Other,
		// which has no local, must resolve local to something other than _Local.
		_Base.AddNode(new Variable("int", "local") { Visibility = MemberVisibility.Private });
		Method other = new Method("void", "Other");
		_Derived.AddNode(other);
		ElementReferenceExpression inOther = new ElementReferenceExpression("local");
		other.AddNode(inOther);
		Assert.Same(_Local, _Resolver.FindFirstDeclaration(InRun(new ElementReferenceExpression("local"))));
		Assert.NotSame(_Local, _Resolver.FindFirstDeclaration(inOther));
	}

	[Fact]
	public void ResolvesACallToTheOverloadItsArgumentsPick()
	{
		// M(local) passes an int through the local's declared type, and M("text") a string
		// literal, so each call matches one overload.
		MethodCallExpression withInt = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "M")));
		withInt.AddArgument(new ElementReferenceExpression("local"));
		MethodCallExpression withString = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "M")));
		withString.AddArgument(new PrimitiveExpression("text"));
		Assert.Same(_MInt, _Resolver.FindFirstDeclaration(withInt));
		Assert.Same(_MString, _Resolver.FindFirstDeclaration(withString));
		// A parameter typed by the method's type parameter takes the argument; the method comes
		// back activated by it.
		MethodCallExpression generic = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "Echo")));
		generic.AddArgument(new PrimitiveExpression(5));
		// The result is not _Echo but an instance of it with T bound to int; its GenericTemplate
		// leads back to _Echo.
		Assert.Same(_Echo, ((IGenericElement)_Resolver.FindFirstDeclaration(generic)).GenericTemplate);
	}

	[Fact]
	public void ResolvesAMemberAccessThroughTheBaseClass()
	{
		// other is declared Derived, which has no count; the access finds Base.count through
		// Derived's ancestor.
		ElementReferenceExpression access = InRun(new ElementReferenceExpression(new ElementReferenceExpression("other"), "count"));
		Assert.Same(_Count, _Resolver.FindFirstDeclaration(access));
	}

	[Fact]
	public void ResolvesAConstructorCall()
	{
		ObjectCreationExpression creation = InRun(new ObjectCreationExpression(new TypeReferenceExpression("Derived")));
		creation.AddArgument(new PrimitiveExpression(1));
		// With one int argument the only candidate is the constructor taking int start; resolving
		// the creation itself yields the class Derived.
		IElementCollection constructors = _Resolver.FindConstructors(creation, creation.Arguments);
		Assert.Same(_Constructor, Assert.Single(constructors.GetEnumerable()));
		Assert.Same(_Derived, _Resolver.ResolveExpression(creation));
	}

	[Fact]
	public void ResolvesATypeReference()
	{
		TypeReferenceExpression reference = InRun(new TypeReferenceExpression("Base"));
		Assert.Same(_Base, _Resolver.ResolveType(reference));
		// Outside any namespace, a name is looked up in the root namespace Shapes.Core before the
		// unrelated top-level Core: namespace Core { class Circle } namespace Shapes.Core { class Circle } Circle
		((ProjectElement)_Run.Project).RootNamespace = "Shapes.Core";
		SourceFile file = (SourceFile)_Run.Files[0];
		Namespace core = new Namespace("Core"), shapesCore = new Namespace("Shapes.Core");
		Class circle = new Class("Circle");
		file.AddNode(core);
		core.AddNode(new Class("Circle"));
		file.AddNode(shapesCore);
		shapesCore.AddNode(circle);
		TypeReferenceExpression outside = new TypeReferenceExpression("Circle");
		// Attached to the file itself, outside both namespaces.
		file.AddNode(outside);
		Assert.Same(circle, _Resolver.ResolveType(outside));
	}

	[Fact]
	public void FindsTheBaseMember()
	{
		// Describe in Derived is matched to the virtual Describe of Base, reached through the
		// ancestor.
		Assert.Same(_BaseDescribe, _Resolver.GetBaseMember(_Describe));
	}

	[Fact]
	public void ResolvesTheTypesOfALiteralAndOfABinaryExpression()
	{
		PrimitiveExpression literal = InRun(new PrimitiveExpression(5));
		// The literal 5 resolves to a type whose FullName is System.Int32, the same name the
		// language service maps "int" to.
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(literal).FullName);
		// int * double promotes to double.
		BinaryOperatorExpression product = InRun(new BinaryOperatorExpression(new ElementReferenceExpression("local"), BinaryOperatorType.Multiply, new PrimitiveExpression(1.5)));
		Assert.Equal("System.Double", _Resolver.ResolveExpression(product).FullName);
	}

	[Fact]
	public void MemberSignatureFilterMatchesMethodsBySignatureAndOtherMembersByName()
	{
		MemberSignatureFilter bySignature = new MemberSignatureFilter(_Resolver, _MInt);
		// A filter built from a method matches by signature: _MString has the same name but a
		// string parameter, and _Count is not a method, so both fail.
		Assert.True(bySignature.Apply(_MInt));
		Assert.False(bySignature.Apply(_MString));
		Assert.False(bySignature.Apply(_Count));
		MemberSignatureFilter byName = new MemberSignatureFilter(_Resolver, _Count);
		// Built from a field, it matches by name only: a string field named count passes, while
		// the local named local does not.
		Assert.True(byName.Apply(new Variable("string", "count")));
		Assert.False(byName.Apply(_Local));
	}

	[Fact]
	public void ArrayAndNullableLocalsHaveTheMembersOfSystemArrayAndOfTheActivatedSystemNullable()
	{
		_Run.AddNode(new Variable("int[]", "a") { Visibility = MemberVisibility.Local });
		_Run.AddNode(new Variable("int?", "n") { Visibility = MemberVisibility.Local });
		// "int[]" resolves to an array type of rank 1 with element type System.Int32, and Length
		// is found on System.Array; "int?" gives n.Value the type System.Int32 through
		// System.Nullable activated with int.
		ITypeReferenceExpression type = Assert.IsAssignableFrom<ITypeReferenceExpression>(_Resolver.ResolveExpression(InRun(new ElementReferenceExpression("a"))));
		Assert.True(type.IsArrayType);
		Assert.Equal(1, type.Rank);
		Assert.Equal("System.Int32", _Resolver.ResolveType(type.GetElementType()).FullName);
		IElement length = _Resolver.FindFirstDeclaration(InRun(new ElementReferenceExpression(new ElementReferenceExpression("a"), "Length")));
		Assert.Equal("System.Array", length.Parent.FullName);
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(InRun(new ElementReferenceExpression(new ElementReferenceExpression("n"), "Value"))).FullName);
	}

	[Fact]
	public void MembersOfAGenericTypeReachedThroughAnInstanceHaveItsTypeArgument()
	{
		// class Box<T> { T Value; T Get(); } and a local Box<int> b: b.Get() and b.Value are int.
		Class box = new Class("Box");
		box.AddNode(new TypeParameter("T"));
		box.AddNode(new Variable("T", "Value") { Visibility = MemberVisibility.Public });
		box.AddNode(new Method("T", "Get") { Visibility = MemberVisibility.Public });
		// _Base.Parent is the Shapes namespace, so Box sits beside Base and Derived.
		_Base.Parent.AddNode(box);
		_Run.AddNode(new Variable("Box<int>", "b") { Visibility = MemberVisibility.Local });
		MethodCallExpression get = InRun(new MethodCallExpression(new MethodReferenceExpression(new ElementReferenceExpression("b"), "Get")));
		ElementReferenceExpression value = InRun(new ElementReferenceExpression(new ElementReferenceExpression("b"), "Value"));
		// Both members are declared with T; reached through b, declared Box<int>, T is replaced by
		// int.
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(get).FullName);
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(value).FullName);
	}

	[Fact]
	public void AGenericMethodCallHasTheTypeItsArgumentBinds()
	{
		MethodCallExpression echo = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "Echo")));
		echo.AddArgument(new PrimitiveExpression(5));
		// Echo(5) binds T to int from the literal, so the call's type is the bound return type,
		// System.Int32.
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(echo).FullName);
	}

	[Fact]
	public void AMethodOfAGenericCoreTypeReturnsAnArrayOfItsTypeArgument()
	{
		// As a user writes it: the short name, with the namespace among the file's imports.
		((SourceFile)_Run.Files[0]).UsingList.Add("System.Collections.Generic", "System.Collections.Generic");
		_Run.AddNode(new Variable("List<string>", "names") { Visibility = MemberVisibility.Local });
		MethodCallExpression toArray = InRun(new MethodCallExpression(new MethodReferenceExpression(new ElementReferenceExpression("names"), "ToArray")));
		// List<string>.ToArray returns T[], so the call resolves to an array type whose element
		// type is System.String.
		ITypeReferenceExpression type = Assert.IsAssignableFrom<ITypeReferenceExpression>(_Resolver.ResolveExpression(toArray));
		Assert.True(type.IsArrayType);
		Assert.Equal("System.String", _Resolver.ResolveType(type.GetElementType()).FullName);
	}

	[Fact]
	public void ACallOfADelegateFromAnAssemblyHasTheReturnTypeOfItsInvoke()
	{
		// System.EventHandler h; object a; System.EventArgs b; System.Func<int> f; h(a, b); f();
		_Run.AddNode(new Variable("System.EventHandler", "h") { Visibility = MemberVisibility.Local });
		_Run.AddNode(new Variable("object", "a") { Visibility = MemberVisibility.Local });
		_Run.AddNode(new Variable("System.EventArgs", "b") { Visibility = MemberVisibility.Local });
		_Run.AddNode(new Variable("System.Func<int>", "f") { Visibility = MemberVisibility.Local });
		// h and f are called by name like methods; their types are delegates from the core
		// library, so each call has its Invoke's return type: void for EventHandler, int for
		// Func<int>.
		MethodCallExpression handler = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "h")));
		handler.AddArgument(new ElementReferenceExpression("a"));
		handler.AddArgument(new ElementReferenceExpression("b"));
		MethodCallExpression function = InRun(new MethodCallExpression(new MethodReferenceExpression(null, "f")));
		Assert.Equal("System.Void", _Resolver.ResolveExpression(handler).FullName);
		Assert.Equal("System.Int32", _Resolver.ResolveExpression(function).FullName);
	}

	[Fact]
	public void AGenericNameFindsTheGenericTypeBesideItsNonGenericTwin()
	{
		SourceFile file = (SourceFile)_Run.Files[0];
		file.UsingList.Add("System.Collections", "System.Collections");
		file.UsingList.Add("System.Collections.Generic", "System.Collections.Generic");
		_Run.AddNode(new Variable("IEnumerable<int>", "en") { Visibility = MemberVisibility.Local });
		// Both IEnumerable and IEnumerable<T> are reachable by the short name; the type argument
		// selects the generic one, whose CLR name carries the arity suffix `1.
		Assert.Equal("System.Collections.Generic.IEnumerable`1", _Resolver.ResolveExpression(InRun(new ElementReferenceExpression("en"))).FullName);
	}

	[Fact]
	public void AnUnknownNameResolvesToNothing()
	{
		ElementReferenceExpression reference = InRun(new ElementReferenceExpression("missing"));
		// An unknown name gives null from both methods rather than an exception.
		Assert.Null(_Resolver.FindFirstDeclaration(reference));
		Assert.Null(_Resolver.ResolveExpression(reference));
		// A module's member is seen unqualified only within the module's namespace:
		// namespace ShapesTools { module Helpers { void Log() } } leaves Log unknown in Shapes and outside any namespace.
		SourceFile file = (SourceFile)_Run.Files[0];
		Namespace tools = new Namespace("ShapesTools");
		BasicModule helpers = new BasicModule("Helpers");
		file.AddNode(tools);
		tools.AddNode(helpers);
		helpers.AddNode(new Method("void", "Log"));
		// Run sits in Shapes, not ShapesTools, so Log stays unknown there.
		Assert.Null(_Resolver.FindFirstDeclaration(InRun(new ElementReferenceExpression("Log"))));
		ElementReferenceExpression outside = new ElementReferenceExpression("Log");
		file.AddNode(outside);
		Assert.Null(_Resolver.FindFirstDeclaration(outside));
	}
}
