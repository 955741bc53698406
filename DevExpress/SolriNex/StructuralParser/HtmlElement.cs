namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A tag of an HTML or ASP.NET page; Name is the tag name.
	/// </summary>
	public partial class HtmlElement : LanguageElement {
		public HtmlElement(string name) : base(name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlElement; }
		}
	}
}
