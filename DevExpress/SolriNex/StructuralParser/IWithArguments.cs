/*
 * An element that carries an argument list under the name Args.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IWithArguments : IElement {
		IExpressionCollection Args { get; }
	}
}
