/*
 * Defines the metadata members that carry a type. The base class owns one type reference and
 * assigns it only through SetMemberType, which construction by clone and by read both use, so the
 * parent link is always set. The subclasses fix the element kind: variable, const, enum value,
 * event, property or parameter. Parameters also keep a direction, which is cloned and serialized
 * after the base data. An optional parameter differs from a plain one only in IsOptional.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	#region LiteMetaDataTypedMemberElement
	/// <summary>
	/// A member with a type: a field's or property's type, a method's return type, a parameter's
	/// type. A missing type is written as a single zero byte.
	/// </summary>
	[Serializable]
	abstract partial class LiteMetaDataTypedMemberElement : LiteMetaDataMemberElement
	{
		LiteMetaDataTypeReferenceExpression _MemberType;

		/// <summary>
		/// Every assignment goes through here so that the type's parent is this member. Passing
		/// null clears the type.
		/// </summary>
		public void SetMemberType(LiteMetaDataTypeReferenceExpression memberType)
		{
			_MemberType = memberType;
			if (memberType != null)
				memberType.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataTypedMemberElement member = source as LiteMetaDataTypedMemberElement;
			// When the source has no type, the current type is left as it is.
			if (member != null && member._MemberType != null)
				SetMemberType((LiteMetaDataTypeReferenceExpression)member._MemberType.Clone(options));
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The type is written after the base member data, and ReadData reads it in that same
			// order.
			Write(writer, _MemberType);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// A read element that is not a type reference becomes null through `as`, and
			// SetMemberType(null) then clears the type.
			SetMemberType(Read(reader) as LiteMetaDataTypeReferenceExpression);
		}

		public LiteMetaDataTypeReferenceExpression MemberType
		{
			get { return _MemberType; }
		}
	}
	#endregion

	#region LiteMetaDataFieldElement
	[Serializable]
	class LiteMetaDataFieldElement : LiteMetaDataTypedMemberElement, IBaseVariable
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Variable; }
		}
	}
	#endregion

	#region LiteMetaDataFieldConstElement
	[Serializable]
	class LiteMetaDataFieldConstElement : LiteMetaDataFieldElement, IFieldElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Const; }
		}

		public override bool IsConst
		{
			get { return true; }
			// The setter discards its value, so IsConst stays true.
			set { }
		}

		public bool IsTypeDef
		{
			get { return false; }
		}

		public IElement NodeLink
		{
			get { return null; }
		}

		public bool IsFixedSizeBuffer
		{
			get { return false; }
		}
	}
	#endregion

	#region LiteMetaDataEnumElement
	/// <summary>
	/// A value of an enumeration.
	/// </summary>
	[Serializable]
	class LiteMetaDataEnumElement : LiteMetaDataFieldElement, IEnumElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EnumElement; }
		}
	}
	#endregion

	#region LiteMetaDataEventElement
	[Serializable]
	class LiteMetaDataEventElement : LiteMetaDataTypedMemberElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Event; }
		}
	}
	#endregion

	#region LiteMetaDataPropertyElement
	[Serializable]
	class LiteMetaDataPropertyElement : LiteMetaDataTypedMemberElement, IPropertyElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Property; }
		}
	}
	#endregion

	#region LiteMetaDataParameterElement
	[Serializable]
	class LiteMetaDataParameterElement : LiteMetaDataTypedMemberElement, IParameterElement
	{
		ArgumentDirection _Direction;

		public LiteMetaDataParameterElement()
		{
			// Parameters get the Param visibility instead of a member visibility.
			Visibility = MemberVisibility.Param;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataParameterElement parameter = source as LiteMetaDataParameterElement;
			if (parameter != null)
				_Direction = parameter._Direction;
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The enum is stored as an Int32 after the base data, and ReadData casts it back in
			// that same position.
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
			set { _Direction = value; }
		}

		public virtual bool IsOptional
		{
			get { return false; }
		}

		public bool IsParamArray
		{
			// A params array is recorded as one direction value, so IsParamArray follows from
			// Direction alone.
			get { return _Direction == ArgumentDirection.ParamArray; }
		}
	}
	#endregion

	#region LiteMetaDataOptionalParameterElement
	[Serializable]
	class LiteMetaDataOptionalParameterElement : LiteMetaDataParameterElement
	{
		/// <summary>
		/// Optionality comes from the class chosen, not from stored data, so nothing extra is
		/// cloned or serialized.
		/// </summary>
		public override bool IsOptional
		{
			get { return true; }
		}
	}
	#endregion
}
