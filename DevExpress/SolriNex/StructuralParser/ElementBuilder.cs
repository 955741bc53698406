namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Builds elements for the active language; the language service hands out the one in use.
	/// </summary>
	public class ElementBuilder {
	}
}
