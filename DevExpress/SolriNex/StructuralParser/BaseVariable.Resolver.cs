namespace DevExpress.SolriNex.StructuralParser {
	public abstract partial class BaseVariable {
		bool _IsAspxTag;
		bool _IsRunAtServer;

		/// <summary>
		/// Set on the field the project symbol cache declares for a tag of a page or markup file.
		/// </summary>
		public bool IsAspxTag {
			get { return _IsAspxTag; }
			set { _IsAspxTag = value; }
		}
		public bool IsRunAtServer {
			get { return _IsRunAtServer; }
			set { _IsRunAtServer = value; }
		}
	}
}
