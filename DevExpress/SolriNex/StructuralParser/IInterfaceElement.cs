/*
 * An interface declaration kind that adds no members to ITypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IInterfaceElement : ITypeElement {

	}
}
