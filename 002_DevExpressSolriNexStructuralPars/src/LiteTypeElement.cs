using System;
using System.IO;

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

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}

		public override bool IsTypeDeclaration
		{
			get { return true; }
		}
	}
}
