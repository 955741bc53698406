/*
 * Defines the serializable kinds of metadata type reference. Simple and qualified references add
 * no data of their own. A generic reference owns a list of type-argument references, and an array
 * reference owns one element-type reference plus a rank. Each kind that has its own data overrides
 * clone, write and read and calls the base first, so the base data always comes first in the
 * stream and reading follows the same order as writing. Owned child references get this element as
 * their parent after construction, clone or read.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	#region LiteMetaDataTypeReferenceExpression
	/// <summary>
	/// A reference to a type of a compiled assembly; the name is the type's name as the metadata
	/// gives it.
	/// </summary>
	[Serializable]
	abstract partial class LiteMetaDataTypeReferenceExpression : LiteMetaDataExpression, ITypeReferenceExpression
	{
		/// <summary>
		/// A null resolver yields null instead of a call on null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeReferenceExpression; }
		}
	}
	#endregion

	#region LiteMetaDataSimpleTypeReferenceExpression
	[Serializable]
	class LiteMetaDataSimpleTypeReferenceExpression : LiteMetaDataTypeReferenceExpression
	{
	}
	#endregion

	#region LiteMetaDataQualifiedTypeReferenceExpression
	/// <summary>
	/// A type named with its namespace or outer type; the name holds the whole dotted name.
	/// </summary>
	[Serializable]
	class LiteMetaDataQualifiedTypeReferenceExpression : LiteMetaDataTypeReferenceExpression
	{
	}
	#endregion

	#region LiteMetaDataGenericTypeReferenceExpression
	[Serializable]
	abstract class LiteMetaDataGenericTypeReferenceExpression : LiteMetaDataTypeReferenceExpression
	{
		/// <summary>
		/// This stays null until AddTypeArgument creates it; the TypeArguments getter turns the
		/// null case into an empty collection.
		/// </summary>
		LiteElementCollection _TypeArguments;

		public void AddTypeArgument(LiteMetaDataTypeReferenceExpression typeArgument)
		{
			if (_TypeArguments == null)
				_TypeArguments = new LiteElementCollection();
			LiteElementHelper.AddElement(this, _TypeArguments, typeArgument);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataGenericTypeReferenceExpression generic = source as LiteMetaDataGenericTypeReferenceExpression;
			if (generic == null || generic._TypeArguments == null)
				return;
			// The arguments are deep-cloned, so the source and the copy do not share one
			// collection. A source without arguments leaves this one unchanged.
			_TypeArguments = generic._TypeArguments.DeepClone(options);
			SetParent(_TypeArguments);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The arguments are written after the base data, and ReadData reads them in that same
			// order.
			Write(writer, _TypeArguments);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteElementCollection>(ref _TypeArguments, reader);
		}

		public IElementCollection TypeArguments
		{
			// A reference with no added arguments returns a new empty collection, so callers never
			// get null.
			get { return _TypeArguments == null ? new IElementCollection() : _TypeArguments.ToIElementCollection(); }
		}
	}
	#endregion

	#region LiteMetaDataSimpleGenericTypeReferenceExpression
	[Serializable]
	class LiteMetaDataSimpleGenericTypeReferenceExpression : LiteMetaDataGenericTypeReferenceExpression
	{
	}
	#endregion

	#region LiteMetaDataQualifiedGenericTypeReferenceExpression
	[Serializable]
	class LiteMetaDataQualifiedGenericTypeReferenceExpression : LiteMetaDataGenericTypeReferenceExpression
	{
	}
	#endregion

	#region LiteMetaDataArrayTypeReferenceExpression
	/// <summary>
	/// An array of the element type in BaseType with Rank dimensions.
	/// </summary>
	[Serializable]
	class LiteMetaDataArrayTypeReferenceExpression : LiteMetaDataTypeReferenceExpression
	{
		LiteMetaDataTypeReferenceExpression _BaseType;
		int _Rank;

		public LiteMetaDataArrayTypeReferenceExpression()
		{
		}

		public LiteMetaDataArrayTypeReferenceExpression(LiteMetaDataTypeReferenceExpression baseType, int rank)
		{
			_BaseType = baseType;
			_Rank = rank;
			// A null base type is kept as null and no parent is set.
			if (baseType != null)
				baseType.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataArrayTypeReferenceExpression array = source as LiteMetaDataArrayTypeReferenceExpression;
			if (array == null)
				return;
			// The rank is copied even when the source has no base type. In that case the early
			// return skips only the clone.
			_Rank = array._Rank;
			if (array._BaseType == null)
				return;
			_BaseType = (LiteMetaDataTypeReferenceExpression)array._BaseType.Clone(options);
			_BaseType.SetParent(this);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// The rank is written before the base type, for example 2 for a two-dimensional array.
			// ReadData reads the Int32 first and then the element, so the two orders must stay the
			// same.
			writer.Write(_Rank);
			Write(writer, _BaseType);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Rank = reader.ReadInt32();
			// If the element read back is not a type reference, `as` makes it null and no parent
			// is set.
			_BaseType = Read(reader) as LiteMetaDataTypeReferenceExpression;
			if (_BaseType != null)
				_BaseType.SetParent(this);
		}

		public LiteMetaDataTypeReferenceExpression BaseType
		{
			get { return _BaseType; }
		}

		public int Rank
		{
			get { return _Rank; }
		}
	}
	#endregion
}
