namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes what can be reached through a type name: static members, constants, enum members
	/// and nested types; with NonPrivate set, private ones are left out.
	/// </summary>
	public class ConstStaticMembersOrTypesFilter : ElementFilterBase {
		bool _NonPrivate;

		public override bool Apply(IElement element) {
			if (element == null)
				return false;
			if (_NonPrivate) {
				IMemberElement member = element as IMemberElement;
				if (member != null && member.Visibility == MemberVisibility.Private)
					return false;
			}
			if (LiteModelUtils.IsTypeDeclaration(element) || LiteModelUtils.IsEnumElement(element) || LiteModelUtils.IsStaticMember(element))
				return true;
			IFieldElement field = element as IFieldElement;
			return field != null && field.IsConst;
		}
		public bool NonPrivate {
			get { return _NonPrivate; }
			set { _NonPrivate = value; }
		}
	}
}
