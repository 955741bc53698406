/*
 * An element that exposes its parameter list; method elements implement this.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IWithParameters : IElement {
		IParameterElementCollection Parameters { get; }
	}
}
