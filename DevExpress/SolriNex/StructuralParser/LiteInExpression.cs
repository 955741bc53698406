using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite "in" part of a query's from clause.
	/// </summary>
	[Serializable]
	class LiteInExpression : LiteElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InExpression; }
		}
	}
}
