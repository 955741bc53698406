namespace DevExpress.SolriNex.StructuralParser {
	public class LiteMemberElement {

	}
}
