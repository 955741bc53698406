/*
 * A constant field in the lite cache that keeps the expression of its value. It marks itself const
 * when built and answers false or null for each field trait it does not model.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite constant field with the expression of its value.
	/// </summary>
	[Serializable]
	class LiteConstFieldElement : LiteMemberElement, IFieldElement
	{
		IExpression _Expression;

		public LiteConstFieldElement(string name, IExpression expression)
			: base(name)
		{
			_Expression = expression;
			// The only constructor marks the field const, so callers need not set it.
			IsConst = true;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Const; }
		}
		public IExpression Expression
		{
			get { return _Expression; }
		}
		public bool IsTypeDef
		{
			get { return false; }
		}
		public IElement NodeLink
		{
			get { return null; }
		}
		public bool IsFixedSizeBuffer
		{
			get { return false; }
		}
		public bool IsAspxTag
		{
			get { return false; }
		}
		public bool IsRunAtServer
		{
			get { return false; }
		}
	}
}
