/*
 * A method element kind that adds no members to IMethodElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodPrototypeElement : IMethodElement {

	}
}
