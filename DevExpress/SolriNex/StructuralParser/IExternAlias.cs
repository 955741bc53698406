/*
 * An element kind for an extern alias that adds nothing to IElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IExternAlias : IElement {

	}
}
