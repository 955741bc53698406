namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A namespace named by a using (Imports) directive.
	/// </summary>
	public interface INamespaceReference : IElement {
	}
}
