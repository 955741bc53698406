namespace DevExpress.SolriNex.StructuralParser {
	public interface IConstructorInitializerElement : IElement {
		IExpression Target { get; }
		IExpressionCollection Arguments { get; }
	}
}
