using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	// The ancestors in the binary form, and the members manager the project symbol cache
	// registers a lite type with.
	abstract partial class LiteTypeElement
	{
		TypeMembersManager _MembersManager;

		public void RegisterManager(TypeMembersManager manager)
		{
			_MembersManager = manager;
		}

		/// <summary>
		/// After the member's data: the primary ancestor (a zero byte when none), then the count of
		/// secondary ancestors and each of them.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			if (_PrimaryAncestor == null)
				writer.Write((byte)0);
			else
				_PrimaryAncestor.Write(writer);
			writer.Write(_SecondaryAncestors.Count);
			foreach (LiteTypeReferenceExpression ancestor in _SecondaryAncestors)
				ancestor.Write(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetPrimaryAncestor(Read(reader) as LiteTypeReferenceExpression);
			for (int i = 0, count = reader.ReadInt32(); i < count; i++)
				AddSecondaryAncestor(Read(reader) as LiteTypeReferenceExpression);
		}
	}
}
