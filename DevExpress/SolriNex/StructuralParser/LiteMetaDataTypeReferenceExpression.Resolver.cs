/*
 * Reference kinds are told apart by testing which subclass this instance is. Values that cannot
 * change are returned as constants: no source, qualifier, nullable or pointer form.
 * HasElementType, TypeReferenceType and GetElementType are all derived from IsArrayType or
 * BaseType, so they agree for every instance. Type-parameter questions are passed to
 * ArgumentsHelper.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	// The ITypeReferenceExpression members, read from the metadata reference kinds: arrays give
	// a base type and rank, generic ones their type arguments.
	abstract partial class LiteMetaDataTypeReferenceExpression
	{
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
		/// <summary>
		/// Explicit interface member; it returns null for every reference except an array, so
		/// GetElementType also gives null for non-arrays.
		/// </summary>
		ITypeReferenceExpression ITypeReferenceExpression.BaseType
		{
			get
			{
				LiteMetaDataArrayTypeReferenceExpression array = this as LiteMetaDataArrayTypeReferenceExpression;
				return array == null ? null : array.BaseType;
			}
		}
		public bool HasElementType
		{
			get { return IsArrayType; }
		}
		public bool IsNullable
		{
			get { return false; }
		}
		ITypeReferenceExpressionCollection ITypeReferenceExpression.TypeArguments
		{
			get
			{
				// A new collection is built on each call, and a non-generic reference gets an
				// empty collection rather than null. The cast holds because AddTypeArgument only
				// accepts LiteMetaDataTypeReferenceExpression.
				ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
				LiteMetaDataGenericTypeReferenceExpression generic = this as LiteMetaDataGenericTypeReferenceExpression;
				if (generic != null)
					foreach (IElement argument in generic.TypeArguments)
						result.Add((ITypeReferenceExpression)argument);
				return result;
			}
		}
		public bool IsArrayType
		{
			get { return this is LiteMetaDataArrayTypeReferenceExpression; }
		}
		public TypeReferenceType TypeReferenceType
		{
			// Generic references also report Simple here; only the array subclass reports Array.
			get { return IsArrayType ? TypeReferenceType.Array : TypeReferenceType.Simple; }
		}
		public bool IsGeneric
		{
			get { return this is LiteMetaDataGenericTypeReferenceExpression; }
		}
		public ITypeReferenceExpression GetElementType()
		{
			return ((ITypeReferenceExpression)this).BaseType;
		}
		public string FullSignature
		{
			// Nothing is added to Name, so whatever Name holds is the whole signature.
			get { return Name; }
		}
		int ITypeReferenceExpression.Rank
		{
			get
			{
				LiteMetaDataArrayTypeReferenceExpression array = this as LiteMetaDataArrayTypeReferenceExpression;
				// A non-array reference reports rank 0.
				return array == null ? 0 : array.Rank;
			}
		}
		public bool IsPointerType
		{
			get { return false; }
		}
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
