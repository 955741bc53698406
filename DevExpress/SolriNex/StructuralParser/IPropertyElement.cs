namespace DevExpress.SolriNex.StructuralParser {
	public interface IPropertyElement : IMemberElement {
		ITypeReferenceExpression Type { get; }
		/// <summary>
		/// True for a property with parameters (an indexer, or a Basic parameterized property).
		/// </summary>
		bool IsIndexed { get; }
		IMethodElement GetMethod { get; }
		IMethodElement SetMethod { get; }
	}
}
