namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An attribute of a tag or directive: name="value".
	/// </summary>
	public class HtmlAttribute : LanguageElement {
		string _Value;

		public HtmlAttribute(string name, string value) : base(name) {
			_Value = value;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlAttribute; }
		}
		public string Value {
			get { return _Value; }
		}
	}
}
