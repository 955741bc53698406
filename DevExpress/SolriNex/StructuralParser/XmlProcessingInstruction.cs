namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An XML processing instruction (&lt;?xml ... ?&gt;) at the start of an XML literal.
	/// </summary>
	public class XmlProcessingInstruction : LanguageElement {
		public XmlProcessingInstruction(string name) : base(name) {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.XmlProcessingInstruction; }
		}
	}
}
