namespace DevExpress.SolriNex.StructuralParser {
	public interface IPropertyElement : IMemberElement {
	}
}
