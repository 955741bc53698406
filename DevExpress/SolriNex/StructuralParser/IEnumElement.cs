/*
 * A member element kind with no members beyond IMemberElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IEnumElement : IMemberElement {

	}
}
