/*
 * A class element kind that adds no members to IClassElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IRefClassElement : IClassElement {

	}
}
