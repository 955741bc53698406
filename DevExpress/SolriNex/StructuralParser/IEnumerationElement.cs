/*
 * A type element kind with no members beyond ITypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IEnumerationElement : ITypeElement {

	}
}
