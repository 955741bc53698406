namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class BaseVariable {
		/// <summary>
		/// A variable the language declares by itself (as Basic a function's result); a parsed
		/// declaration is never one.
		/// </summary>
		public bool IsImplicit {
			get { return false; }
		}
	}
}
