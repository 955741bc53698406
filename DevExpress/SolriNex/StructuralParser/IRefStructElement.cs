/*
 * A struct element kind that adds no members to IStructElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IRefStructElement : IStructElement {

	}
}
