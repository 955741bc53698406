namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A template declaration (C++): its first node is the templated type or member.
	/// </summary>
	public class TemplateModifier : LanguageElement {
		public TemplateModifier() : base("template") {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.TemplateModifier; }
		}
	}
}
