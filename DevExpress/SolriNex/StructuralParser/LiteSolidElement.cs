using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite member declared in one place only (method, field, parameter), with the type it
	/// gives or returns; unlike a namespace or a partial type it is never merged across files.
	/// </summary>
	[Serializable]
	abstract class LiteSolidElement : LiteMemberElement
	{
		LiteTypeReferenceExpression _MemberType;

		protected LiteSolidElement()
		{
		}

		protected LiteSolidElement(string name, LiteTypeReferenceExpression memberType)
			: base(name)
		{
			SetMemberType(memberType);
		}

		void SetMemberType(LiteTypeReferenceExpression memberType)
		{
			_MemberType = memberType;
			if (memberType != null)
				memberType.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteSolidElement solid = source as LiteSolidElement;
			if (solid != null && solid._MemberType != null)
				SetMemberType((LiteTypeReferenceExpression)solid._MemberType.Clone(options));
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			if (_MemberType == null)
				writer.Write((byte)0);
			else
				_MemberType.Write(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetMemberType(Read(reader) as LiteTypeReferenceExpression);
		}

		public ITypeReferenceExpression Type
		{
			get { return _MemberType; }
		}
	}
}
