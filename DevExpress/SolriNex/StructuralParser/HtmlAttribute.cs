namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An attribute of a tag or directive: name="value".
	/// </summary>
	public class HtmlAttribute : LanguageElement {
		string _Value;
		SourceRange _ValueRange;
		LanguageElementCollection _ScriptCode = new LanguageElementCollection();

		public HtmlAttribute(string name, string value, SourceRange valueRange) : base(name) {
			_Value = value;
			_ValueRange = valueRange;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlAttribute; }
		}
		public string Value {
			get { return _Value; }
		}
		public SourceRange ValueRange {
			get { return _ValueRange; }
		}
		/// <summary>
		/// The code of a server-side script value (an inline expression or handler).
		/// </summary>
		public LanguageElementCollection ScriptCode {
			get { return _ScriptCode; }
		}
	}
}
