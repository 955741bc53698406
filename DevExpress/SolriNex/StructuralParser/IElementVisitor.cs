/*
 * A visitor whose Visit method receives one element per call.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementVisitor {
		void Visit(IElement element);
	}
}
