/*
 * A local variable with flags for implicit declaration and for a returned value.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface ILocalDeclaration : IBaseVariable {
		bool IsImplicit { get; }
		bool IsReturnedValue { get; }
	}
}
