namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes members of the given visibility.
	/// </summary>
	public class MemberVisibilityFilter : ElementFilterBase {
		MemberVisibility _Visibility;

		public MemberVisibilityFilter(MemberVisibility visibility) {
			_Visibility = visibility;
		}

		public override bool Apply(IElement element) {
			IMemberElement member = element as IMemberElement;
			return member != null && member.Visibility == _Visibility;
		}
	}
}
