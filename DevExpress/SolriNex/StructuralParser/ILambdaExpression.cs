/*
 * A lambda is an anonymous method expression and adds no members.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILambdaExpression : IAnonymousMethodExpression {

	}
}
