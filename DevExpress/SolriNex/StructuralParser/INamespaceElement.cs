/*
 * A namespace element that exposes the type elements it holds.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface INamespaceElement : IElement {
		ITypeElementCollection Types { get; }
	}
}
