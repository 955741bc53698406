namespace DevExpress.SolriNex.StructuralParser {
	public partial class MethodReferenceExpression : IMethodReferenceExpression {
	}
}
