namespace DevExpress.SolriNex.StructuralParser {
	// Whether a method the project symbol cache declares returns a value.
	public partial class Method {
		MethodTypeEnum _MethodType;

		public MethodTypeEnum MethodType {
			get { return _MethodType; }
			set { _MethodType = value; }
		}
	}
}
