namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The "in" part of a query's from clause.
	/// </summary>
	public class InExpression : Expression {
		public InExpression() : base(string.Empty) {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.InExpression; }
		}
	}
}
