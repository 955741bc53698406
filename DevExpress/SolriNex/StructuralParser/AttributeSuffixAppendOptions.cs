/*
 * Whether an attribute name gets its suffix: never, when missing, or always.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public enum AttributeSuffixAppendOptions {
		DoNotAppend,
		AppendIfAbsent,
		Always
	}
}
