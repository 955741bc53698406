namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes members of the given visibility.
	/// </summary>
	public class MemberVisibilityFilter : ElementFilterBase {
		System.Collections.Generic.List<MemberVisibility> _Visibilities = new System.Collections.Generic.List<MemberVisibility>();

		public MemberVisibilityFilter(MemberVisibility visibility) {
			_Visibilities.Add(visibility);
		}

		/// <summary>
		/// Passes members of any of the given visibilities.
		/// </summary>
		public MemberVisibilityFilter(System.Collections.Generic.List<MemberVisibility> visibilities) {
			_Visibilities.AddRange(visibilities);
		}

		public override bool Apply(IElement element) {
			IMemberElement member = element as IMemberElement;
			return member != null && _Visibilities.Contains(member.Visibility);
		}
	}
}
