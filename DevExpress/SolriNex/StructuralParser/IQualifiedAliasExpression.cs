/*
 * An expression whose only member of its own is the IsGlobal flag.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IQualifiedAliasExpression : IExpression {
		bool IsGlobal { get; }
	}
}
