using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite struct; the resolver makes one to stand for a type parameter constrained to a struct.
	/// </summary>
	[Serializable]
	class LiteStructElement : LiteTypeElement, IStructElement
	{
		public LiteStructElement()
		{
		}
		public LiteStructElement(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Struct; }
		}
	}
}
