/*
 * An initializer expression in attribute arguments whose only exposed part is LeftSide.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IAttributeVariableInitializer : IExpression {
		IExpression LeftSide { get; }
	}
}
