using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite type; its members are its children.
	/// </summary>
	[Serializable]
	abstract partial class LiteTypeElement : LiteMemberElement, ITypeElement
	{
		protected LiteTypeElement()
		{
		}

		protected LiteTypeElement(string name)
			: base(name)
		{
		}

		public void AddMember(LiteMemberElement member)
		{
			AddChild(member);
		}

		public override bool IsTypeDeclaration
		{
			get { return true; }
		}
	}
}
