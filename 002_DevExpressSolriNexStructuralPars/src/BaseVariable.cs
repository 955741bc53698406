namespace DevExpress.SolriNex.StructuralParser {
	public abstract class BaseVariable : Member, IBaseVariable {
		protected BaseVariable(string type, string name) : base(type, name) {
		}
	}
}
