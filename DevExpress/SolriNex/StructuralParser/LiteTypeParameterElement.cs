using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite type parameter of a generic type of the project's source.
	/// </summary>
	[Serializable]
	class LiteTypeParameterElement : LiteElement, ITypeParameter
	{
		public LiteTypeParameterElement()
		{
		}

		public LiteTypeParameterElement(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeParameter; }
		}

		public ITypeParameterConstraintCollection Constraints
		{
			get { return new TypeParameterConstraintCollection(); }
		}

		public ITypeReferenceExpression ActivatedType
		{
			get { return GenericElementActivator.GetActivatedType(this); }
		}
	}
}
