namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The &lt;%@ Page %&gt; directive of a page; its settings are its attributes.
	/// </summary>
	public class PageDirective : LanguageElement {
		public PageDirective() : base("Page") {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AspxPageDirective; }
		}
		public HtmlAttributeCollection Attributes {
			get { return new HtmlAttributeCollection(this); }
		}
	}
}
