namespace DevExpress.SolriNex.StructuralParser {
	public interface IExpressionCollection {
		int Count { get; }
		IExpression this[int index] { get; }
	}
}
