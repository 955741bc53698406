/*
 * A statement element that carries one namespace reference.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IUsingDeclarationStatement : IElement {
		INamespaceReference NamespaceReference { get; }
	}
}
