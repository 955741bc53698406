namespace DevExpress.SolriNex.StructuralParser
{
	// The ITypeElement members the resolver reads; the ancestors are set by whoever builds the type.
	abstract partial class LiteTypeElement
	{
		LiteTypeReferenceExpression _PrimaryAncestor;
		ITypeReferenceExpressionCollectionImpl _SecondaryAncestors = new ITypeReferenceExpressionCollectionImpl();

		public void SetPrimaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_PrimaryAncestor = ancestor;
			if (ancestor != null)
				ancestor.SetParent(this);
		}
		public void AddSecondaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_SecondaryAncestors.Add(ancestor);
			if (ancestor != null)
				ancestor.SetParent(this);
		}
		public ITypeReferenceExpression PrimaryAncestor
		{
			get { return _PrimaryAncestor; }
		}
		public ITypeReferenceExpressionCollection SecondaryAncestors
		{
			get { return _SecondaryAncestors; }
		}
		public IMemberElementCollection Members
		{
			get { return TypeElementHelper.GetMembers(this); }
		}
		public ITypeParameterCollection TypeParameters
		{
			get { return TypeElementHelper.GetTypeParameters(this); }
		}
		public bool IsGeneric
		{
			get { return TypeParameters.Count > 0; }
		}
		public bool IsActivatedGeneric
		{
			get { return GenericTemplate != null; }
		}
		/// <summary>
		/// The declaration an activated generic was made from; null for the declaration.
		/// </summary>
		public IGenericElement GenericTemplate
		{
			get { return GenericElementActivator.GetGenericTemplate(this); }
		}
		bool _IsTypeParameter;

		/// <summary>
		/// True for a type made to stand for a type parameter (through its constraints).
		/// </summary>
		public bool IsTypeParameter
		{
			get { return _IsTypeParameter; }
			set { _IsTypeParameter = value; }
		}
		public IElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return TypeElementHelper.FindMember(this, name, filter, searchInAncestors);
		}
		public bool DescendsFrom(ITypeElement type)
		{
			return TypeElementHelper.DescendsFrom(this, type);
		}
		public bool Is(string fullTypeName)
		{
			return TypeElementHelper.Is(this, fullTypeName);
		}
	}
}
