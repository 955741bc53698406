/*
 * Attributes builds a new view over this tag's attribute children on each read.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class HtmlElement {
		public HtmlAttributeCollection Attributes {
			get { return new HtmlAttributeCollection(this); }
		}
	}
}
