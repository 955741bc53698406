/*
 * Abstract base of variables, built as a Member from a type and a name.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class BaseVariable : Member, IBaseVariable {
		protected BaseVariable(string type, string name) : base(type, name) {
		}
	}
}
