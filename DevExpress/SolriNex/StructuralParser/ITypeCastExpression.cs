/*
 * A cast expression that names the type it casts to through TypeReference.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeCastExpression : IExpression {
		ITypeReferenceExpression TypeReference { get; }
	}
}
