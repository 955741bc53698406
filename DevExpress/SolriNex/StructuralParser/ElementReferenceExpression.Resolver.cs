/*
 * Completes IElementReferenceExpression for this class; such references never report being
 * generic.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class ElementReferenceExpression : IElementReferenceExpression {
		public bool IsGeneric {
			get { return false; }
		}
	}
}
