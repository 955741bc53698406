/*
 * A statement element that holds one Expression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IWithStatement : IElement {
		IExpression Expression { get; }
	}
}
