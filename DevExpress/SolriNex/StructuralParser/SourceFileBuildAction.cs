namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What the build does with a project file.
	/// </summary>
	public enum SourceFileBuildAction {
		None,
		Compile,
		Content,
		EmbeddedResource,
		Shadow
	}
}
