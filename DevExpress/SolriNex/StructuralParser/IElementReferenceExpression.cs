/*
 * A reference expression that also reports whether it is generic.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IElementReferenceExpression : IReferenceExpression {
		bool IsGeneric { get; }
	}
}
