namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class BaseVariable {
		/// <summary>
		/// Variables of code files are never declared by page tags.
		/// </summary>
		public bool IsAspxTag {
			get { return false; }
		}
		public bool IsRunAtServer {
			get { return false; }
		}
	}
}
