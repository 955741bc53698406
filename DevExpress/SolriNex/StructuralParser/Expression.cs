/*
 * Abstract base of all expressions, built as a named LanguageElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class Expression : LanguageElement, IExpression {
		protected Expression(string name) : base(name) {
		}
	}
}
