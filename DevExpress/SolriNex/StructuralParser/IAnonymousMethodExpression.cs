/*
 * An expression that also carries parameters through IWithParameters and adds no members.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAnonymousMethodExpression : IExpression, IWithParameters {

	}
}
