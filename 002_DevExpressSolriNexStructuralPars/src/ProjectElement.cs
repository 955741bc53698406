namespace DevExpress.SolriNex.StructuralParser {
	public class ProjectElement {

	}
}
