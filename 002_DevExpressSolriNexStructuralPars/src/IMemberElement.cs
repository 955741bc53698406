namespace DevExpress.SolriNex.StructuralParser {
	public interface IMemberElement : IElement {
		MemberVisibility Visibility { get; }
	}
}
