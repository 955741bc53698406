namespace DevExpress.SolriNex.StructuralParser {
	public interface IReferenceExpression : IExpression {
		/// <summary>
		/// The qualifier before the name ("a" in "a.x"); null for a plain name.
		/// </summary>
		IExpression Source { get; }
	}
}
