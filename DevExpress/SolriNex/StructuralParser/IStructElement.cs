/*
 * A type element kind that adds no members to ITypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IStructElement : ITypeElement {

	}
}
