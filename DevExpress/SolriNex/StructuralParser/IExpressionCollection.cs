/*
 * An enumerable list of expressions that can be read by index and has a Count.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IExpressionCollection : System.Collections.IEnumerable {
		int Count { get; }
		IExpression this[int index] { get; }
	}
}
