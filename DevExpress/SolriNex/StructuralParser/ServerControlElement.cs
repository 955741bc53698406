namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A server control tag of a page: its name is the control's, the tag name as written.
	/// </summary>
	public class ServerControlElement : HtmlElement {
		string _TagName;
		SourceRange _TagNameRange;

		public ServerControlElement(string name, string tagName, SourceRange tagNameRange) : base(name) {
			_TagName = tagName;
			_TagNameRange = tagNameRange;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ServerControlElement; }
		}
		public string TagName {
			get { return _TagName; }
		}
		public SourceRange TagNameRange {
			get { return _TagNameRange; }
		}
	}
}
