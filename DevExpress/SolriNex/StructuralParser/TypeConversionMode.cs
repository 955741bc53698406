/*
 * The kinds of type conversion the resolver can ask for.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum TypeConversionMode {
		Identity,
		Implicit,
		ImplicitConversion,
		ImplicitOrExplicitConversion,
		ImplicitAndExplicitConversion
	}
}
