namespace DevExpress.SolriNex.StructuralParser {
	public enum AttributeSyffixAppendOptions {
		DoNotAppend,
		AppendIfAbsent,
		Always
	}
}
