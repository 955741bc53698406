namespace DevExpress.SolriNex.StructuralParser {
	// The project symbol cache gives the fields it declares for page and markup tags a type
	// reference that points at the tag.
	public abstract partial class Member {
		public TypeReferenceExpression MemberTypeReference {
			get { return _Type; }
			set { _Type = value; }
		}
	}
}
