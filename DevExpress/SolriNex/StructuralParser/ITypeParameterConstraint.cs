/*
 * The base of the constraint kinds, such as the named, new and struct forms; it adds nothing to
 * IElement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeParameterConstraint : IElement {

	}
}
