namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A declaration with a visibility: a type, a method, a property or a variable.
	/// </summary>
	public abstract partial class Member : LanguageElement, IMemberElement {
		string _MemberType;
		MemberVisibility _Visibility;

		protected Member(string memberType, string name) : base(name) {
			_MemberType = memberType;
		}

		public MemberVisibility Visibility {
			get { return _Visibility; }
			set { _Visibility = value; }
		}
	}
}
