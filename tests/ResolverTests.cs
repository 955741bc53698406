using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using Xunit;

/// <summary>
/// The caller's C#-like language service: case-sensitive, C# keywords for the built-in types.
/// </summary>
class CSharpLanguageService : ILanguageService
{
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
		return typeName != null && s_BuiltIn.TryGetValue(typeName, out result) ? result : typeName;
	}
	public bool IsBuiltInType(string typeName) { return typeName != null && s_BuiltIn.ContainsKey(typeName); }
	public bool IsClassInstanceKeyword(string languageID, string name) { return name == "this"; }
	public bool IsBaseInstanceKeyword(string languageID, string name) { return name == "base"; }
	public bool IsQualifiedName(string name, string languageID) { return name != null && name.IndexOf('.') >= 0; }
	public bool IsTrailingIdentifierChar(char symbol) { return char.IsLetterOrDigit(symbol) || symbol == '_'; }
	public PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right) { return PrimitiveTypeUtils.PromoteTypes(left, right); }
	public bool IsBasicEventExpression(IExpression expression) { return false; }
	public string GetBasicEventName(IExpression expression) { return null; }
	public ElementBuilder GetActiveElementBuilder() { return new ElementBuilder(); }
	public bool SupportsRootMembers() { return false; }
	public bool SupportsImplicitPointers() { return true; }
	public bool SupportsParenslessCalls() { return false; }
	public bool SupportsPartialClasses() { return true; }
	public bool SupportsPrototypesAndImplementations() { return false; }
	public bool SupportsNestedNamespaceSearch() { return true; }
	public bool CheckBaseMemberVirtualModifier() { return false; }
}
