/*
 * A type declaration with one primary ancestor and a list of secondary ancestors, plus its members
 * and attributes. FindMember looks a name up through a filter, optionally in ancestors as well,
 * and DescendsFrom and Is test ancestry by element or by full name.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeElement : IMemberElement, IGenericElement {
		ITypeReferenceExpression PrimaryAncestor { get; }
		ITypeReferenceExpressionCollection SecondaryAncestors { get; }
		IMemberElementCollection Members { get; }
		IAttributeElementCollection Attributes { get; }
		bool IsTypeParameter { get; }
		IElement FindMember(string name, IElementFilter filter, bool searchInAncestors);
		bool DescendsFrom(ITypeElement type);
		bool Is(string fullTypeName);
	}
}
