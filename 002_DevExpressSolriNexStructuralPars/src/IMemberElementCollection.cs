namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberElementCollection : System.Collections.ICollection {
		IMemberElement this[int index] { get; }
	}
}
