namespace DevExpress.SolriNex.StructuralParser {
	public abstract class Expression : LanguageElement, IExpression {
		protected Expression(string name) : base(name) {
		}
	}
}
