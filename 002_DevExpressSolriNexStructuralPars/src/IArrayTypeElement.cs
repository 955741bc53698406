namespace DevExpress.SolriNex.StructuralParser {
	public interface IArrayTypeElement : ITypeElement {
		ITypeElement BaseType { get; }
		int Rank { get; }
	}
}
