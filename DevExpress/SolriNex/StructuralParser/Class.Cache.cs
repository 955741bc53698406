namespace DevExpress.SolriNex.StructuralParser {
	// A class the project symbol cache declares for a page or markup file is partial: its code
	// file holds the rest.
	public partial class Class {
		bool _IsPartial;

		public bool IsPartial {
			get { return _IsPartial; }
			set { _IsPartial = value; }
		}
	}
}
