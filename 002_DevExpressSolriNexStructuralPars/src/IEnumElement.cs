namespace DevExpress.SolriNex.StructuralParser {
	public interface IEnumElement : IEnumerationElement {

	}
}
