/*
 * An event member that also carries a type reference through IHasType.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IEventElement : IMemberElement, IHasType {

	}
}
