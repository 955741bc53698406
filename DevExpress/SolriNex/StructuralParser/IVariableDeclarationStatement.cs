/*
 * A variable declaration with its initial Expression, const, implicit, fixed-buffer and
 * returned-value flags, and an IterationExpression paired with HasIterationExpression.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IVariableDeclarationStatement : IBaseVariable {
		bool IsImplicit { get; }
		bool IsConst { get; }
		IExpression Expression { get; }
		bool HasIterationExpression { get; }
		IExpression IterationExpression { get; }
		bool IsFixedSizeBuffer { get; }
		bool IsReturnedValue { get; }
	}
}
