namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A file of source code, named by its path.
	/// </summary>
	public interface ISourceFile : IElement {
		string Name { get; }
	}
}
