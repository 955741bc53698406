/*
 * A variable kind with typedef, const and fixed-size-buffer flags and a NodeLink element.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IFieldElement : IBaseVariable {
		bool IsTypeDef { get; }
		bool IsConst { get; }
		IElement NodeLink { get; }
		bool IsFixedSizeBuffer { get; }
	}
}
