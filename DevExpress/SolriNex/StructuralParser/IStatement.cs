/*
 * A statement element kind with no members beyond IElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IStatement : IElement {

	}
}
