namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes the members of a type: its methods, properties, fields and nested types.
	/// </summary>
	public class MemberFilter : ElementFilterBase {
		public override bool Apply(IElement element) {
			return IsMember(element);
		}

		public static bool IsMember(IElement element) {
			return element is IMemberElement && element.Parent != null && element.Parent.IsTypeDeclaration;
		}
	}
}
