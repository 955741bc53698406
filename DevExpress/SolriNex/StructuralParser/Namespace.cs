/*
 * A namespace node of the parse tree, named when it is made and reporting Namespace as its element
 * type.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class Namespace : LanguageElement, INamespaceElement {
		public Namespace(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Namespace; }
		}
	}
}
