/*
 * A property is a member whose get and set accessors and index parameters are its child nodes.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class Property : Member, IPropertyElement {
		public Property(string type, string name) : base(type, name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Property; }
		}
	}
}
