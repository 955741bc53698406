/*
 * A non-generic collection of constraints with typed index access.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeParameterConstraintCollection : System.Collections.ICollection {
		ITypeParameterConstraint this[int index] { get; }
	}
}
