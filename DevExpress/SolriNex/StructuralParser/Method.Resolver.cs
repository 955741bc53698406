namespace DevExpress.SolriNex.StructuralParser {
	// A method as the resolver reads it: constructor or not, its type parameters (TypeParameter
	// nodes) and whether it extends another type.
	public partial class Method : IGenericElement {
		bool _IsConstructor;
		bool _IsExtension;

		public bool IsConstructor {
			get { return _IsConstructor; }
			set { _IsConstructor = value; }
		}
		public bool IsDestructor {
			get { return Name != null && Name.StartsWith("~"); }
		}
		/// <summary>
		/// C# methods have no implicit result variable.
		/// </summary>
		public bool HasImplicitVariable {
			get { return false; }
		}
		public IBaseVariable ImplicitVariable {
			get { return null; }
		}
		/// <summary>
		/// Set for a static method whose first parameter is marked "this".
		/// </summary>
		public bool IsExtension {
			get { return _IsExtension; }
			set { _IsExtension = value; }
		}
		public bool IsExtensionMethod() {
			return _IsExtension && IsStatic;
		}
		public ITypeParameterCollection TypeParameters {
			get { return TypeElementHelper.GetTypeParameters(this); }
		}
		public bool IsGeneric {
			get { return TypeParameters.Count > 0; }
		}
		public bool IsActivatedGeneric {
			get { return GenericTemplate != null; }
		}
		/// <summary>
		/// The declaration an activated generic was made from; null for the declaration.
		/// </summary>
		public IGenericElement GenericTemplate {
			get { return GenericElementActivator.GetGenericTemplate(this); }
		}
	}
}
