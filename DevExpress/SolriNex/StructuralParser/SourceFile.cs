namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A file of source code; its name is the file's path.
	/// </summary>
	public partial class SourceFile : LanguageElement, ISourceFile {
		public SourceFile(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.SourceFile; }
		}
	}
}
