namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The method named by a call ("M" in "M()" or "a.M()").
	/// </summary>
	public partial class MethodReferenceExpression : ReferenceExpression {
		public MethodReferenceExpression(Expression source, string name) : base(source, name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.MethodReferenceExpression; }
		}
	}
}
