/*
 * Answers the resolver's questions about a lite type reference with fixed values for every
 * structural part, so the name is the only part that varies. Resolving hands the reference to the
 * resolver, and the type-parameter checks go to ArgumentsHelper.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	// A lite type reference is a plain (possibly dotted) type name: no qualifier expression, no
	// type arguments, no array or pointer parts.
	partial class LiteTypeReferenceExpression
	{
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			// The cast selects the resolver's ITypeReferenceExpression overload, and a null
			// resolver gives null. LiteTypeReferenceExpressionWrapper overrides this method to
			// return its stored type first.
			return resolver == null ? null : resolver.Resolve((ITypeReferenceExpression)this);
		}
		public IExpression Source
		{
			get { return null; }
		}
		public IExpression NameQualifier
		{
			get { return null; }
		}
		public bool IsMulOperator
		{
			get { return false; }
		}
		public ITypeReferenceExpression BaseType
		{
			get { return null; }
		}
		public bool HasElementType
		{
			get { return false; }
		}
		public bool IsNullable
		{
			get { return false; }
		}
		public ITypeReferenceExpressionCollection TypeArguments
		{
			// A new empty collection is created on each call, so adding to it does not change the
			// reference.
			get { return new ITypeReferenceExpressionCollectionImpl(); }
		}
		public bool IsArrayType
		{
			get { return false; }
		}
		public TypeReferenceType TypeReferenceType
		{
			get { return TypeReferenceType.Simple; }
		}
		public bool IsGeneric
		{
			get { return false; }
		}
		public ITypeReferenceExpression GetElementType()
		{
			return null;
		}
		public string FullSignature
		{
			// The signature is just the name, because there are no type arguments or array parts
			// to append.
			get { return Name; }
		}
		public int Rank
		{
			get { return 0; }
		}
		public bool IsPointerType
		{
			get { return false; }
		}
		/// <summary>
		/// Both type-parameter checks pass this reference and the generic element to
		/// ArgumentsHelper.
		/// </summary>
		public bool IsTypeParameter(IGenericElement generic)
		{
			return ArgumentsHelper.IsTypeParameter(this, generic);
		}
		public bool UsesTypeParameters(IGenericElement generic)
		{
			return ArgumentsHelper.UsesTypeParameters(this, generic);
		}
	}
}
