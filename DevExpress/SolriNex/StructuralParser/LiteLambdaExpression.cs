using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite lambda expression.
	/// </summary>
	[Serializable]
	class LiteLambdaExpression : LiteElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.LambdaExpression; }
		}
	}
}
