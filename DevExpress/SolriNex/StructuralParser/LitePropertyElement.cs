/*
 * A property in the lite tree that owns one type reference. The constructor, cloning and reading
 * each make the property that reference's parent, so the reference resolves in the property's
 * scope. The reference is written after the member data, and on reading it is kept only when Read
 * returns a LiteTypeReferenceExpression.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite property with the reference to its type.
	/// </summary>
	[Serializable]
	partial class LitePropertyElement : LiteMemberElement, IPropertyElement
	{
		LiteTypeReferenceExpression _MemberType;

		public LitePropertyElement()
		{
		}

		public LitePropertyElement(string name, LiteTypeReferenceExpression memberType)
			: base(name)
		{
			_MemberType = memberType;
			if (memberType != null)
				memberType.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LitePropertyElement property = source as LitePropertyElement;
			// If the source is another element type, or has no type reference, this copy keeps
			// whatever reference it already had.
			if (property == null || property._MemberType == null)
				return;
			// The reference is taken through Clone with the same options and then parented to this
			// property, not to the source.
			_MemberType = (LiteTypeReferenceExpression)property._MemberType.Clone(options);
			_MemberType.SetParent(this);
		}

		/// <summary>
		/// The type reference follows the member data; a missing one is a single zero byte.
		/// </summary>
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
			// Any result that is not a LiteTypeReferenceExpression, including null, leaves the
			// property with no type reference.
			_MemberType = Read(reader) as LiteTypeReferenceExpression;
			if (_MemberType != null)
				_MemberType.SetParent(this);
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Property; }
		}

		public LiteTypeReferenceExpression MemberType
		{
			get { return _MemberType; }
		}
	}
}
