/*
 * An element that names another element as its ResolvePoint.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IHasResolvePoint : IElement {
		IElement ResolvePoint { get; }
	}
}
