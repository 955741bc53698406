/*
 * A class declaration kind that adds no members to ITypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IClassElement : ITypeElement {

	}
}
