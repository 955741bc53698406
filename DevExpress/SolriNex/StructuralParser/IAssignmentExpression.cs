/*
 * An assignment expression of which only the left side is exposed.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAssignmentExpression : IExpression {
		IExpression LeftSide { get; }
	}
}
