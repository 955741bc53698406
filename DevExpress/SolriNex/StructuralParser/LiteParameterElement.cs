/*
 * A method parameter in the lite tree: a solid element whose type reference is kept by the base
 * class, plus an argument direction. The direction is copied when the element is cloned and stored
 * in the binary form after the base data.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite parameter of a method of the project's source.
	/// </summary>
	[Serializable]
	class LiteParameterElement : LiteSolidElement, IParameterElement
	{
		ArgumentDirection _Direction;

		public LiteParameterElement()
		{
		}

		public LiteParameterElement(string name, LiteTypeReferenceExpression type, ArgumentDirection direction)
			: base(name, type)
		{
			_Direction = direction;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			// The cast requires the source to be a LiteParameterElement; a source of any other
			// type throws here after the base data has already been copied.
			_Direction = ((LiteParameterElement)source)._Direction;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The enum is stored as its Int32 value at this exact position, so ReadData must read
			// it back at the same point, right after the base data.
			writer.Write((Int32)_Direction);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Direction = (ArgumentDirection)reader.ReadInt32();
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Parameter; }
		}

		public ArgumentDirection Direction
		{
			get { return _Direction; }
		}

		/// <summary>
		/// A lite parameter keeps no optional, params-array or markup flags, so these four
		/// properties always report false.
		/// </summary>
		public bool IsOptional
		{
			get { return false; }
		}

		public bool IsParamArray
		{
			get { return false; }
		}

		public bool IsAspxTag
		{
			get { return false; }
		}

		public bool IsRunAtServer
		{
			get { return false; }
		}
	}
}
