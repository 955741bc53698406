/*
 * A lite field that reports itself as a Variable element. Its name and type go to
 * LiteSolidElement, and IsAspxTag and IsRunAtServer always return false.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite field of the project's source.
	/// </summary>
	[Serializable]
	class LiteFieldElement : LiteSolidElement, IBaseVariable
	{
		public LiteFieldElement()
		{
		}

		public LiteFieldElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Variable; }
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
