namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A type parameter of a generic type or method ("T").
	/// </summary>
	public class TypeParameter : LanguageElement, ITypeParameter {
		TypeParameterConstraintCollection _Constraints = new TypeParameterConstraintCollection();

		public TypeParameter(string name) : base(name) {
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.TypeParameter; }
		}
		public ITypeParameterConstraintCollection Constraints {
			get { return _Constraints; }
		}
		/// <summary>
		/// The type argument bound to the parameter of an activated generic; a declaration's own
		/// parameter has none.
		/// </summary>
		public ITypeReferenceExpression ActivatedType {
			get { return GenericElementActivator.GetActivatedType(this); }
		}
	}
}
