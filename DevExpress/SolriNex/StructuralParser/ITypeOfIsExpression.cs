/*
 * An expression kind that adds no members to IExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ITypeOfIsExpression : IExpression {

	}
}
