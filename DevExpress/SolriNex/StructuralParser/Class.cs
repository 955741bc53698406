/*
 * A class declaration element, which reports LanguageElementType.Class as its element type.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class Class : TypeDeclaration {
		public Class(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Class; }
		}
	}
}
