namespace DevExpress.SolriNex.StructuralParser {
	public interface IExpression : IElement {
		/// <summary>
		/// The declaration or type the expression stands for, found through the resolver.
		/// </summary>
		IElement Resolve(ISourceTreeResolver resolver);
	}
}
