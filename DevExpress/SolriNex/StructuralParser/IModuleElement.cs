/*
 * A type element kind that adds nothing to ITypeElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IModuleElement : ITypeElement {

	}
}
