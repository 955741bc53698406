namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A reference to a variable, field, property or type by name.
	/// </summary>
	public partial class ElementReferenceExpression : ReferenceExpression {
		public ElementReferenceExpression(string name) : this(null, name) {
		}

		public ElementReferenceExpression(Expression source, string name) : base(source, name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.ElementReferenceExpression; }
		}
	}
}
