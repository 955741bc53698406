namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A field, or a local variable (Visibility Local).
	/// </summary>
	public partial class Variable : BaseVariable {
		public Variable(string type, string name) : base(type, name) {
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Variable; }
		}
	}
}
