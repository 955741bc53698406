namespace DevExpress.SolriNex.StructuralParser {
	public interface IMethodElement : IMemberElement, IWithParameters {
	}
}
