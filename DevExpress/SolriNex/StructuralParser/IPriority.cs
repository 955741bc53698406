namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// How much a cached type is in use; a release criteria weighs it.
	/// </summary>
	public interface IPriority {
	}
}
