/*
 * An expression that exposes a ParentWith element in addition to IExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberAccessExpression : IExpression {
		IElement ParentWith { get; }
	}
}
