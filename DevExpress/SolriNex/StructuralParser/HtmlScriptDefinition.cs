namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A server-side script block of a page; its nodes are the code it declares.
	/// </summary>
	public class HtmlScriptDefinition : LanguageElement {
		public HtmlScriptDefinition() : base("script") {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlScriptDefinition; }
		}
	}
}
