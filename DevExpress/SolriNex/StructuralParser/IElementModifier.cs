/*
 * Changes the tree around an element: sets its parent or replaces one child with another.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementModifier {
		void SetParent(IElement parent);
		void ReplaceChild(IElement oldChild, IElement newChild);
	}
}
