namespace DevExpress.SolriNex.StructuralParser {
	public interface IReferenceExpression : IExpression, IWithSource {
		/// <summary>
		/// The qualifier before the name ("a" in "a.x"); null for a plain name.
		/// </summary>
		IExpression Source { get; }
		IExpression NameQualifier { get; }
		bool IsMulOperator { get; }
		/// <summary>
		/// The whole dotted name, source included ("a.b.c").
		/// </summary>
		string FullSignature { get; }
	}
}
