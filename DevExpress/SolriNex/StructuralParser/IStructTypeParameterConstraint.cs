/*
 * A constraint kind that adds no members to ITypeParameterConstraint.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IStructTypeParameterConstraint : ITypeParameterConstraint {

	}
}
