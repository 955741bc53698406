using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite class; the resolver makes one to stand for a type parameter constrained to a class.
	/// </summary>
	[Serializable]
	class LiteClassElement : LiteTypeElement, IClassElement
	{
		public LiteClassElement()
		{
		}
		public LiteClassElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
	}
}
