namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Whether a method returns a value.
	/// </summary>
	public enum MethodTypeEnum {
		Void,
		Function
	}
}
