namespace DevExpress.SolriNex.StructuralParser {
	public interface IParameterElement : IBaseVariable {
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
		bool IsParamArray { get; }
	}
}
