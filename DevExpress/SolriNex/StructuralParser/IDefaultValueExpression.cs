/*
 * A default-value expression exposing the type reference it is written for.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IDefaultValueExpression : IExpression {
		ITypeReferenceExpression TypeReference { get; }
	}
}
