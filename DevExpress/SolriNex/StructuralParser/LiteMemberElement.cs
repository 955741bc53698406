/*
 * Adds a member visibility to the lite element and keeps it through cloning and the binary form.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite member of a type, with its visibility.
	/// </summary>
	[Serializable]
	abstract partial class LiteMemberElement : LiteElement, IMemberElement
	{
		MemberVisibility _Visibility;

		protected LiteMemberElement()
		{
		}

		protected LiteMemberElement(string name)
			: base(name)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMemberElement member = source as LiteMemberElement;
			// A source of another kind leaves the visibility at its default.
			if (member != null)
				_Visibility = member._Visibility;
		}

		public override void WriteData(BinaryWriter writer)
		{
			// The visibility is written as an Int32 after all of the base data (locations, then
			// children), so ReadData must read it back at exactly this point.
			base.WriteData(writer);
			writer.Write((Int32)_Visibility);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Visibility = (MemberVisibility)reader.ReadInt32();
		}

		public MemberVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}
	}
}
