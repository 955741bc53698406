/*
 * A parameter seen as a variable, with its type, direction, optional flag and param-array flag.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IParameterElement : IBaseVariable {
		ITypeReferenceExpression Type { get; }
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
		bool IsParamArray { get; }
	}
}
