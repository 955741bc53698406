/*
 * A type parameter constraint that names its type through TypeReference.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface INamedTypeParameterConstraint : ITypeParameterConstraint {
		ITypeReferenceExpression TypeReference { get; }
	}
}
