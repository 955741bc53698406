namespace DevExpress.SolriNex.StructuralParser {
	// A type as the resolver reads it: its base types (references standing under the type), its
	// members and type parameters (nodes).
	public abstract partial class TypeDeclaration : ITypeElement {
		TypeReferenceExpression _PrimaryAncestor;
		ITypeReferenceExpressionCollectionImpl _SecondaryAncestors = new ITypeReferenceExpressionCollectionImpl();

		/// <summary>
		/// A base class or interface named after the colon; C# lists them all as secondary
		/// ancestors.
		/// </summary>
		public void AddSecondaryAncestor(TypeReferenceExpression ancestor) {
			_SecondaryAncestors.Add(ancestor);
			ancestor.SetParent(this);
		}
		/// <summary>
		/// The base class of a language that names it apart from the interfaces.
		/// </summary>
		public void SetPrimaryAncestor(TypeReferenceExpression ancestor) {
			_PrimaryAncestor = ancestor;
			if (ancestor != null)
				ancestor.SetParent(this);
		}
		public ITypeReferenceExpression PrimaryAncestor {
			get { return _PrimaryAncestor; }
		}
		public ITypeReferenceExpressionCollection SecondaryAncestors {
			get { return _SecondaryAncestors; }
		}
		public IMemberElementCollection Members {
			get { return TypeElementHelper.GetMembers(this); }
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
		public bool IsTypeParameter {
			get { return false; }
		}
		public IElement FindMember(string name, IElementFilter filter, bool searchInAncestors) {
			return TypeElementHelper.FindMember(this, name, filter, searchInAncestors);
		}
		public bool DescendsFrom(ITypeElement type) {
			return TypeElementHelper.DescendsFrom(this, type);
		}
		public bool Is(string fullTypeName) {
			return TypeElementHelper.Is(this, fullTypeName);
		}
	}
}
