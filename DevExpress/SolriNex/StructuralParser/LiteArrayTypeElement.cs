/*
 * Describes an array type as a lightweight type element that holds an element type and a rank and
 * is reported as a type declaration; serialization adds the rank after the base element's data.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayTypeElement : LiteTypeElement, IArrayTypeElement
	{
		ITypeElement _BaseType;
		int _Rank;

		public LiteArrayTypeElement()
		{
		}

		public LiteArrayTypeElement(ITypeElement baseType, int rank)
		{
			_BaseType = baseType;
			_Rank = rank;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The rank follows the base data here, so ReadData must call the base first to read it
			// back at the same position.
			writer.Write(_Rank);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Rank = reader.ReadInt32();
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeDeclaration; }
		}

		public override int ImageIndex
		{
			get { return 5; }
		}

		public ITypeElement BaseType
		{
			get { return _BaseType; }
		}

		public int Rank
		{
			get { return _Rank; }
		}
	}
}
