/*
 * An element with a Source expression; reference expressions implement this.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IWithSource : IElement {
		IExpression Source { get; }
	}
}
