/*
 * A tree node for a lambda, built without a name and reporting the LambdaExpression element type.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A lambda expression.
	/// </summary>
	public class LambdaExpression : Expression {
		public LambdaExpression() : base(string.Empty) {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.LambdaExpression; }
		}
	}
}
