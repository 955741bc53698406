/*
 * A source file element with its assembly list, page base type name and a conversion to
 * LanguageElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceFile : IElement {
		System.Collections.SortedList AssemblyList { get; }
		string AspPageBaseType { get; }
		LanguageElement ToLanguageElement();
	}
}
