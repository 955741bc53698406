namespace DevExpress.SolriNex.StructuralParser {
	public class Class : TypeDeclaration {
		public Class(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Class; }
		}
	}
}
