/*
 * The tree from the opening comment is built in the constructor; Add places each node on one line
 * with a five-column range, so range-based filters have positions to compare. Names joins the
 * names of a filter's result in order, so each assert checks both which elements pass and the tree
 * order they are found in. Filters that resolve names run inside WithCallerServices, which sets
 * the process-wide language and source model services and restores them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

// Filters applied to a tree built from the model's own element classes, as a language parser builds it:
// namespace N { using System; public class C { int _f; public int P; public void Run() {} void Helper() {}
//   public int Add(int a, ref int b) { int x; x; a.Length; Run(); } class Nested {} } }
[Collection("ParserServices")]
public class ElementFilterTests
{
	readonly Namespace _N = new Namespace("N");
	readonly Class _C = new Class("C") { Visibility = MemberVisibility.Public };
	readonly Method _Add = new Method("int", "Add") { Visibility = MemberVisibility.Public };
	readonly IElementCollection _Roots = new IElementCollection();

	public ElementFilterTests()
	{
		_N.SetRange(new SourceRange(1, 1, 20, 2));
		_N.AddNode(new NamespaceReference("System"));
		_N.AddNode(_C);
		_C.AddNode(new Variable("int", "_f"));
		_C.AddNode(new Property("int", "P") { Visibility = MemberVisibility.Public });
		_C.AddNode(new Method("void", "Run") { Visibility = MemberVisibility.Public });
		_C.AddNode(new Method("void", "Helper"));
		_C.AddNode(_Add);
		_C.AddNode(new Class("Nested"));
		_Add.SetRange(new SourceRange(6, 3, 12, 4));
		Add(_Add, new Parameter("int", "a"), 6, 15);
		Add(_Add, new Parameter("int", "b") { Direction = ArgumentDirection.Ref }, 6, 26);
		Add(_Add, new Variable("int", "x") { Visibility = MemberVisibility.Local }, 7, 9);
		Add(_Add, new ElementReferenceExpression("x"), 8, 5);
		// "a" gets its own range so it can be found as the qualifier of "a.Length"; both start at
		// 9:5.
		ElementReferenceExpression a = new ElementReferenceExpression("a");
		a.SetRange(new SourceRange(9, 5, 9, 6));
		Add(_Add, new ElementReferenceExpression(a, "Length"), 9, 5);
		// A null qualifier makes this an unqualified call to Run.
		Add(_Add, new MethodReferenceExpression(null, "Run"), 10, 5);
		_Roots.Add(_N);
	}

	static void Add(LanguageElement parent, LanguageElement node, int line, int offset)
	{
		node.SetRange(new SourceRange(line, offset, line, offset + 5));
		parent.AddNode(node);
	}

	static string Names(IElementCollection elements)
	{
		return string.Join(",", elements.Cast<LanguageElement>().Select(e => e.Name));
	}

	[Fact]
	public void KindFiltersPickTheirKindAcrossTheTree()
	{
		Assert.Equal("Run,Helper,Add", Names(new MethodFilter().Apply(_Roots)));
		// The parameters and the local x count as variables alongside the field _f.
		Assert.Equal("_f,a,b,x", Names(new VariableFilter().Apply(_Roots)));
		Assert.Equal("N", Names(new NamespaceFilter().Apply(_Roots)));
		Assert.Equal("C,Nested", Names(ElementCollector.CollectElements(_Roots, new TypeDeclarationFilter())));
		Assert.Equal("N,C,Nested", Names(ElementCollector.CollectElements(_Roots, new TypeOrNamespaceFilter())));
		// Filters that keep the base's SkipChildren look at the given elements only.
		Assert.Equal("", Names(new PropertyFilter().Apply(_Roots)));
		// Given C's children directly, the property is found.
		Assert.Equal("P", Names(new PropertyFilter().Apply(_C.Children)));
		Assert.Equal("System", Names(new UsingDeclarationFilter().Apply(_N.Children)));
		// A null element does not pass.
		Assert.False(new MethodFilter().Apply((IElement)null));
		Assert.False(TypeDeclarationFilter.IsTypeDeclaration(null));
	}

	[Fact]
	public void VisibilityFiltersPickByVisibilityAndParameters()
	{
		// Private members are left out and nothing below a member is searched.
		Assert.Equal("N,System,C,P,Run,Add", Names(ElementCollector.CollectElements(_Roots, new NonPrivateMemberFilter())));
		// Helper is private yet passes the parameterless filter; only the public variant drops it.
		Assert.Equal("Run,Helper", Names(new ParameterLessMethodFilter().Apply(_Roots)));
		Assert.Equal("Run", Names(new PublicParameterLessMethodFilter().Apply(_Roots)));
	}

	[Fact]
	public void TypeElementsFilterPicksWhatTheScopeDeclares()
	{
		// Only what C itself declares passes, not C nor anything inside its members; with no scope
		// nothing passes.
		Assert.Equal("_f,P,Run,Helper,Add,Nested", Names(new TypeElementsFilter(_C).Apply(_Roots)));
		Assert.Equal("", Names(new TypeElementsFilter(null).Apply(_Roots)));
	}

	[Fact]
	public void LocalNameFilterPicksLocalsAndUnqualifiedNamesInRange()
	{
		IElementCollection body = new IElementCollection();
		body.Add(_Add);
		// "Length" in "a.Length" is qualified; "a" is a local name.
		Assert.Equal("a,b,x,x,a,Run", Names(ElementCollector.CollectElements(body, new LocalNameFilter(new SourceRange(6, 1, 12, 4)))));
		// Elements whose first range starts outside are left out.
		Assert.Equal("x,a,Run", Names(ElementCollector.CollectElements(body, new LocalNameFilter(new SourceRange(8, 1, 12, 4)))));
		Assert.False(new LocalNameFilter(new SourceRange(1, 1, 99, 1)).Apply(null));
	}

	static ExpressionCollection Args(params Expression[] args)
	{
		ExpressionCollection result = new ExpressionCollection();
		foreach (Expression arg in args)
			result.Add(arg);
		return result;
	}

	static Method MethodWith(params Parameter[] parameters)
	{
		Method method = new Method("void", "M");
		foreach (Parameter parameter in parameters)
			method.AddNode(parameter);
		return method;
	}

	[Fact]
	public void ParameterFiltersMatchArgumentCountAndDirection()
	{
		ElementReferenceExpression x = new ElementReferenceExpression("x");
		// The second argument is passed by ref through an ArgumentDirectionExpression; byValue has
		// the same count without it.
		ExpressionCollection byRef = Args(x, new ArgumentDirectionExpression(ArgumentDirection.Ref, new ElementReferenceExpression("y")));
		ExpressionCollection byValue = Args(x, new ElementReferenceExpression("y"));
		Method none = MethodWith();
		Method paramArray = MethodWith(new Parameter("int", "first"), new Parameter("int[]", "rest") { Direction = ArgumentDirection.ParamArray });
		Method optional = MethodWith(new Parameter("int", "a"), new Parameter("int", "b") { IsOptional = true });

		// Add takes two parameters, so two arguments pass and one fails.
		Assert.True(new ParamsCountFilter(byRef).Apply(_Add));
		Assert.False(new ParamsCountFilter(Args(x)).Apply(_Add));
		Assert.True(new ParamsCountFilter(Args()).Apply(none));
		// A null argument list counts as none.
		Assert.True(new ParamsCountFilter(null).Apply(none));
		Assert.False(new ParamsCountFilter(Args(x)).Apply(none));
		// A params array takes one argument for the fixed parameter and any number after it: one
		// and three pass, zero fails.
		Assert.True(new ParamsCountFilter(Args(x)).Apply(paramArray));
		Assert.True(new ParamsCountFilter(Args(x, x, x)).Apply(paramArray));
		Assert.False(new ParamsCountFilter(Args()).Apply(paramArray));
		// With b optional, one argument fits but three do not.
		Assert.True(new ParamsCountFilter(Args(x)).Apply(optional));
		Assert.False(new ParamsCountFilter(Args(x, x, x)).Apply(optional));
		// A class is not a method with parameters, so it fails.
		Assert.False(new ParamsCountFilter(byRef).Apply(_C));

		// b is ref, so only the list whose second argument is ref matches.
		Assert.True(new ParamsDirectionFilter(byRef).Apply(_Add));
		Assert.False(new ParamsDirectionFilter(byValue).Apply(_Add));

		// M<T, U>(Pair<T, T> p) takes fewer distinct type parameters than M<T, U>(Pair<T, U> p), so it is kept.
		Method specific = MethodWith(new Parameter("Pair<T, T>", "p")), general = MethodWith(new Parameter("Pair<T, U>", "p"));
		IElementCollection overloads = new IElementCollection();
		foreach (Method generic in new[] { general, specific })
		{
			generic.AddNode(new TypeParameter("T"));
			generic.AddNode(new TypeParameter("U"));
			overloads.Add(generic);
		}
		// Given both overloads, only the specific one is kept.
		WithCallerServices(resolver => Assert.Same(specific, new MemberWithParametersFilter(resolver, Args(x)).Apply(overloads).Cast<IElement>().Single()));

		// The combined filter reads the global language service, so it is swapped for C# here and
		// put back in finally.
		ILanguageService old = ParserServices.LanguageService;
		try
		{
			CSharpLanguageService language = new CSharpLanguageService();
			ParserServices.LanguageService = language;
			Assert.Equal("Add", Names(new ParamsCountAndDirectionFilter(byRef).Apply(_C.Children)));
			Assert.Equal("", Names(new ParamsCountAndDirectionFilter(byValue).Apply(_C.Children)));
			// Basic passes on count alone.
			language.IsBasic = true;
			Assert.Equal("Add", Names(new ParamsCountAndDirectionFilter(byValue).Apply(_C.Children)));
		}
		finally
		{
			ParserServices.LanguageService = old;
		}
	}

	/// <summary>
	/// Runs the test with the caller's language and source model services registered, as the
	/// resolver needs them.
	/// </summary>
	static void WithCallerServices(Action<SourceTreeResolver> test)
	{
		ILanguageService oldLanguage = ParserServices.LanguageService;
		ISourceModelService oldModel = ParserServices.SourceModelService;
		try
		{
			CSharpLanguageService language = new CSharpLanguageService();
			TreeSourceModelService model = new TreeSourceModelService();
			ParserServices.LanguageService = language;
			ParserServices.SourceModelService = model;
			test(new SourceTreeResolver(SourceTreeResolverOptions.Default, model, language));
		}
		finally
		{
			ParserServices.LanguageService = oldLanguage;
			ParserServices.SourceModelService = oldModel;
		}
	}

	[Fact]
	public void ConstStaticFilterPassesTheCoreLibrarysConstantsAndEnumMembers()
	{
		// The core library is referenced and the file holds the namespace, so the resolver can
		// reach System.Int32 and System.DayOfWeek from inside Add.
		ProjectElement project = new ProjectElement("N", "N.csproj");
		AssemblyReferenceManager references = AssemblyReferenceManager.Instance;
		project.AddReference(references.GetAssemblyReference(references.GetCoreAssemblyPath()), null);
		SourceFile file = new SourceFile("N.cs");
		project.AddFile(file);
		file.AddNode(_N);
		// A qualified name is nested reference expressions, with "System" innermost.
		ElementReferenceExpression maxValue = new ElementReferenceExpression(new ElementReferenceExpression(new ElementReferenceExpression("System"), "Int32"), "MaxValue");
		ElementReferenceExpression monday = new ElementReferenceExpression(new ElementReferenceExpression(new ElementReferenceExpression("System"), "DayOfWeek"), "Monday");
		_Add.AddNode(maxValue);
		_Add.AddNode(monday);
		WithCallerServices(resolver =>
		{
			// A constant and an enum member as the resolver finds them in mscorlib; the enum member's type is its enum.
			ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
			Assert.True(filter.Apply(resolver.FindFirstDeclaration(maxValue)));
			Assert.True(filter.Apply(resolver.FindFirstDeclaration(monday)));
			Assert.Equal("System.DayOfWeek", resolver.ResolveExpression(monday).FullName);
		});
	}

	[Fact]
	public void TypeElementsFilterWithBaseClassesPassesTheBaseClassMembers()
	{
		// class D : C { void Own() {} } beside C.
		Class d = new Class("D");
		// D takes C as its base through a secondary ancestor.
		d.AddSecondaryAncestor(new TypeReferenceExpression("C"));
		d.AddNode(new Method("void", "Own"));
		_N.AddNode(d);
		WithCallerServices(_ =>
		{
			// With base classes included, C's members come before D's own.
			Assert.Equal("_f,P,Run,Helper,Add,Nested,Own", Names(new TypeElementsFilter(d, true).Apply(_Roots)));
			Assert.Equal("Own", Names(new TypeElementsFilter(d, false).Apply(_Roots)));
		});
	}
}
