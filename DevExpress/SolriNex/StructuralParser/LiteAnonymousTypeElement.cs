/*
 * Represents an anonymous type as a lightweight type element reported as a class, where every
 * instance gets the same fixed name and uses the base serialization.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAnonymousTypeElement : LiteTypeElement, IAnonymousTypeElement
	{
		public LiteAnonymousTypeElement() : base("<$AnonymousTypeElement$>")
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// The copy starts from the parameterless constructor, so it already has the fixed name
			// before CloneDataFrom copies this element's data according to the options.
			var result = new LiteAnonymousTypeElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}

		public override int ImageIndex
		{
			get { return 5; }
		}
	}
}
