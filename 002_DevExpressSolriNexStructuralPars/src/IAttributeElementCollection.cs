namespace DevExpress.SolriNex.StructuralParser {
	public interface IAttributeElementCollection {
		int Count { get; }
	}
}
