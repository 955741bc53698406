namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A page's Register directive (tag prefix, namespace, assembly).
	/// </summary>
	public class RegisterDirective : HtmlElement {
		public RegisterDirective() : base("Register") {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.RegisterDirective; }
		}
	}
}
