/*
 * A type-parameter constraint kind with no members beyond ITypeParameterConstraint.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IClassTypeParameterConstraint : ITypeParameterConstraint {

	}
}
