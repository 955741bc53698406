namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// How an argument is passed: by value, by reference (ref), as output (out), or into a params
	/// array.
	/// </summary>
	public enum ArgumentDirection {
		In,
		Ref,
		Out,
		ParamArray
	}
}
