namespace DevExpress.SolriNex.StructuralParser {
	public interface INamespaceElement : IElement {
	}
}
