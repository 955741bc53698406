namespace DevExpress.SolriNex.StructuralParser {
	public partial class Class : IClassElement {
	}
}
