namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberElement : IElement {
		MemberVisibility Visibility { get; }
		/// <summary>
		/// The qualifier of an explicitly qualified member name ("Outer" in "void Outer.M()"), or null.
		/// </summary>
		IExpression NameQualifier { get; }
		bool IsStatic { get; }
		bool IsAbstract { get; }
		bool IsVirtual { get; }
		bool IsNew { get; }
	}
}
