/*
 * A type parameter with its constraints and the type it is activated with.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeParameter : IElement {
		ITypeParameterConstraintCollection Constraints { get; }
		ITypeReferenceExpression ActivatedType { get; }
	}
}
