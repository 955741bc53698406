namespace DevExpress.SolriNex.StructuralParser {
	public interface ISourceFileCollection {
		int Count { get; }
		ISourceFile this[int index] { get; }
	}
}
