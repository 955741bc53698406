/*
 * A non-generic collection of type parameters with typed index access.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeParameterCollection : System.Collections.ICollection {
		ITypeParameter this[int index] { get; }
	}
}
