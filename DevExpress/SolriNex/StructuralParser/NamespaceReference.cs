/*
 * A using directive node made from a name alone, so it has no aliased expression and IsAlias is
 * false.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class NamespaceReference : LanguageElement, INamespaceReference {
		public NamespaceReference(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.NamespaceReference; }
		}
	}
}
