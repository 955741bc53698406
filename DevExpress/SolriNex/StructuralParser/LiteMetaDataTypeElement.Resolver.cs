/*
 * Implements the ITypeElement members that the resolver reads by handing them to TypeElementHelper
 * and GenericElementActivator. IsGeneric and IsActivatedGeneric are derived from those answers.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	// The ITypeElement members the resolver reads.
	abstract partial class LiteMetaDataTypeElement
	{
		/// <summary>
		/// The explicit implementation keeps only the ancestors that are type references and drops
		/// anything else in the list. It returns a new collection each time.
		/// </summary>
		ITypeReferenceExpressionCollection ITypeElement.SecondaryAncestors
		{
			get
			{
				ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
				foreach (IElement ancestor in SecondaryAncestors)
					if (ancestor is ITypeReferenceExpression)
						result.Add((ITypeReferenceExpression)ancestor);
				return result;
			}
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
			// True when TypeElementHelper finds at least one type parameter; a type with none
			// counts as not generic.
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
		public bool IsTypeParameter
		{
			get { return false; }
		}
		public IElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			// The search itself, with its filter and its walk into ancestors, is left to
			// TypeElementHelper.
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
