/*
 * Models a method parameter as a variable with Param visibility; its direction and optional flag
 * are set by the caller after construction.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class Parameter : BaseVariable, IParameterElement {
		ArgumentDirection _Direction;
		bool _IsOptional;

		public Parameter(string type, string name) : base(type, name) {
			Visibility = MemberVisibility.Param;
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.Parameter; }
		}

		public ArgumentDirection Direction {
			get { return _Direction; }
			set { _Direction = value; }
		}

		public bool IsOptional {
			get { return _IsOptional; }
			set { _IsOptional = value; }
		}

		/// <summary>
		/// Derived from Direction alone, so setting Direction to ParamArray is what marks a params
		/// parameter.
		/// </summary>
		public bool IsParamArray {
			get { return _Direction == ArgumentDirection.ParamArray; }
		}
	}
}
