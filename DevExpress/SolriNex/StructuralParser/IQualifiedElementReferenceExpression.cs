/*
 * An element reference expression kind that adds no members.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IQualifiedElementReferenceExpression : IElementReferenceExpression {

	}
}
