using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite reference to a type by its name.
	/// </summary>
	[Serializable]
	partial class LiteTypeReferenceExpression : LiteElement, ITypeReferenceExpression
	{
		public LiteTypeReferenceExpression()
		{
		}

		public LiteTypeReferenceExpression(string name)
			: base(name)
		{
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeReferenceExpression; }
		}
	}
}
