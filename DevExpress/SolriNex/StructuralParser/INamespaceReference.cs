namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A namespace named by a using (Imports) directive.
	/// </summary>
	public interface INamespaceReference : IElement {
		/// <summary>
		/// True for an alias directive ("using L = System.Collections;"): NameExpression is the
		/// alias and Expression what it stands for.
		/// </summary>
		bool IsAlias { get; }
		IExpression NameExpression { get; }
		IExpression Expression { get; }
	}
}
