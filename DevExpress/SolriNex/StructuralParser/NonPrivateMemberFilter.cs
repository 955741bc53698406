/*
 * Accepts any non-null element that a private-visibility MemberVisibilityFilter rejects, and keeps
 * the collector out of members' children.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class NonPrivateMemberFilter: ElementFilterBase {
		MemberVisibilityFilter _PrivateMemberFilter;

		public NonPrivateMemberFilter() {
			_PrivateMemberFilter = new MemberVisibilityFilter(MemberVisibility.Private);
		}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			return !_PrivateMemberFilter.Apply(element);
		}

		public override bool SkipChildren(IElement element) {
			return MemberFilter.IsMember(element);
		}
	}

}
