namespace DevExpress.SolriNex.StructuralParser {
	public interface IExpression : IElement {
	}
}
