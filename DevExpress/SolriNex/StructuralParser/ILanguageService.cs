namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What the parser needs to know about the language of the code being parsed. The host that
	/// runs the parser implements it for its language and hands it to the resolver.
	/// </summary>
	public interface ILanguageService {
		bool IsBasic { get; }
		bool IsCPlusPlus { get; }
		bool IsCaseSensitive { get; }
		/// <summary>
		/// The language of the code an element comes from ("CSharp", "Basic", ...).
		/// </summary>
		string GetLanguageID(IElement element);
		bool IsLanguageCaseSensitive(IElement element);
		/// <summary>
		/// The full name of a built-in type keyword of the language ("int" gives "System.Int32");
		/// other names are returned as they are.
		/// </summary>
		string GetFullTypeName(string typeName, string languageID);
		string GetFullTypeName(string typeName);
		bool IsBuiltInType(string typeName);
		/// <summary>
		/// The keyword for the current instance ("this", "Me").
		/// </summary>
		bool IsClassInstanceKeyword(string languageID, string name);
		/// <summary>
		/// The keyword for the base class part of the current instance ("base", "MyBase").
		/// </summary>
		bool IsBaseInstanceKeyword(string languageID, string name);
		/// <summary>
		/// True when the member name holds a qualifier ("IFoo.Bar" in an explicit implementation).
		/// </summary>
		bool IsQualifiedName(string name, string languageID);
		bool IsTrailingIdentifierChar(char symbol);
		/// <summary>
		/// The type of a binary operation on two primitive operands.
		/// </summary>
		PrimitiveType GetBinaryOperatorType(PrimitiveType left, PrimitiveType right);
		bool IsBasicEventExpression(IExpression expression);
		string GetBasicEventName(IExpression expression);
		ElementBuilder GetActiveElementBuilder();
		/// <summary>
		/// True when members and using directives may stand at file level, outside any type.
		/// </summary>
		bool SupportsRootMembers();
		bool SupportsImplicitPointers();
		bool SupportsParenslessCalls();
		bool SupportsPartialClasses();
		bool SupportsPrototypesAndImplementations();
		bool SupportsNestedNamespaceSearch();
		/// <summary>
		/// True when an override must still say how the base member was declared (virtual).
		/// </summary>
		bool CheckBaseMemberVirtualModifier();
		/// <summary>
		/// The language of a page's Language attribute ("C#", "VB", ...).
		/// </summary>
		string GetLanguageID(string language);
		/// <summary>
		/// The file extensions of the language, separated by ';' (".cs").
		/// </summary>
		string SupportedFileExtensions { get; }
		/// <summary>
		/// Whether the project system gives the file's build action, so that only compiled files
		/// count.
		/// </summary>
		bool SupportsFileBuildAction(SourceFile file);
		/// <summary>
		/// Parses code of the language into a file; the expression form places it at a line and
		/// offset of its document.
		/// </summary>
		SourceFile ParseFile(string code, string languageID);
		Expression ParseExpression(string code, int line, int offset, string languageID);
	}
}
