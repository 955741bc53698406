/*
 * A count and index access over parameters; unlike the sibling collections it does not extend
 * ICollection.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IParameterElementCollection {
		int Count { get; }
		IParameterElement this[int index] { get; }
	}
}
