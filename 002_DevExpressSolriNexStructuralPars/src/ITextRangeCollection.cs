namespace DevExpress.SolriNex.StructuralParser {
	public interface ITextRangeCollection {
		int Count { get; }
		TextRange this[int index] { get; }
	}
}
