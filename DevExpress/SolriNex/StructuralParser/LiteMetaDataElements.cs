/*
 * Reads and writes lightweight meta-data elements in a binary stream and gives them a source-tree
 * element surface with no source locations. Read takes a one-byte element type, with zero standing
 * for null, asks the registry for a new instance, then fills in its name and data. Write emits
 * that same zero byte for a null element, so the two must stay paired. ReadElements rebuilds child
 * collections by reading each child through Read. The primitive expression subclass keeps its text
 * in the name field and reports itself as a string literal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	using DevExpress.SolriNex.StructuralParser.MetaData;

	#region LiteMetaDataElement
	/// <summary>
	/// Base of meta-data elements: each concrete type maps to a type byte through
	/// LiteMetaDataElementRegistry, and location queries and changes have no effect.
	/// </summary>
	[Serializable]
	abstract class LiteMetaDataElement : LiteElement
	{
		#region Constructors
		public LiteMetaDataElement()
			: base()
		{
		}
		#endregion

		#region Static Methods

		#region CreateInstance
		static LiteMetaDataElement CreateInstance(LiteMetaDataElementType elementType)
		{
			return LiteMetaDataElementRegistry.CreateInstance(elementType);
		}
		#endregion

		#region ReadElementType
		static LiteMetaDataElementType ReadElementType(BinaryReader reader)
		{
			return (LiteMetaDataElementType)reader.ReadByte();
		}
		#endregion

		#endregion

		#region Methods
		/// <summary>
		/// Writes the registry's type code as a single byte, so codes must fit in 0 to 255 and must
		/// not be zero, because Read takes zero as null.
		/// </summary>
		protected override void WriteElementType(LiteElement element, BinaryWriter writer)
		{
			writer.Write((byte)LiteMetaDataElementRegistry.GetMetaDataElementType(element));
		}

		/// <summary>
		/// The layout is an Int32 count, then, only when the count is non-zero, a collection type
		/// byte followed by that many child elements. With a count of 0 nothing more is read and
		/// the collection argument keeps its prior value, so callers must handle a null collection.
		/// Example: a count of 2 reads the type byte, builds the collection, then reads two
		/// children.
		/// </summary>
		protected override void ReadElements<T>(ref T collection, BinaryReader reader)
		{
			int count = reader.ReadInt32();
			if (count == 0)
				return; // don't allocate collections (lazy instantiate)

			CollectionType collectionType = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(collectionType) as T;
			for (int i = 0; i < count; i++)
			{
				LiteMetaDataElement childElement = LiteMetaDataElement.Read(reader);
				LiteElementHelper.AddElement(this, (IList)collection, childElement);
			}
		}

		#region AddLocation
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			// don't store any meta-data locations
		}
		#endregion

		#region RemoveLocation
		public override void RemoveLocation(SourceFile file)
		{
			// don't store any meta-data locations
		}
		#endregion

		#region RemoveLocationAt
		public override void RemoveLocationAt(int index)
		{
			// don't store any meta-data locations
		}
		#endregion

		#region IO

		#region Write
		public static void Write(BinaryWriter writer, LiteMetaDataElement element)
		{
			if (element == null)
			{
				writer.Write((byte)0);
				return;
			}
			element.Write(writer);
		}
		#endregion

		#region Read
		public static LiteMetaDataElement Read(BinaryReader reader)
		{
			LiteMetaDataElementType elementType = ReadElementType(reader);
			if ((byte)elementType == 0)
				return null;
			LiteMetaDataElement result = CreateInstance(elementType);
			// The name is read before ReadData, so each subclass's own data layout starts after
			// the name.
			result.Name = ReadElementName(reader);
			result.ReadData(reader);
			return result;
		}
		#endregion

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Meta-data elements keep no locations, so the file query gives null and range queries
		/// give shared empty values.
		/// </summary>
		public override ISourceFile FirstFile
		{
			get { return null; }
		}

		public override TextRange FirstRange
		{
			get { return (TextRange)SourceRange.Empty; }
		}

		public override ISourceFileCollection Files
		{
			get { return EmptyLiteElements.EmptyISourceFileCollection; }
		}

		public override TextRange FirstNameRange
		{
			get { return (TextRange)SourceRange.Empty; }
		}

		public override ITextRangeCollection NameRanges
		{
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}

		public override ITextRangeCollection Ranges
		{
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		#endregion
	}
	#endregion

	#region LiteMetaDataExpression
	[Serializable]
	abstract class LiteMetaDataExpression : LiteMetaDataElement, IExpression
	{
		#region Constructors

		public LiteMetaDataExpression()
			: base()
		{
		}
		#endregion

		#region Methods
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataExpression))
				return;
		}

		public abstract IElement Resolve(ISourceTreeResolver resolver);
		#endregion

		#region Properties
		public bool IsStatement
		{
			get { return false; }
		}
		#endregion
	}
	#endregion

	#region LiteMetaDataPrimitiveExpression
	/// <summary>
	/// A string-literal expression whose text lives in _Name and which has no children.
	/// </summary>
	[Serializable]
	class LiteMetaDataPrimitiveExpression : LiteMetaDataExpression, IPrimitiveExpression
	{
		string _Name;

		#region Constructors

		public LiteMetaDataPrimitiveExpression()
			: base()
		{
		}

		public LiteMetaDataPrimitiveExpression(string value)
		{
			_Name = value;
		}

		#endregion

		#region Methods
		protected override void Accept(IElementVisitor visitor)
		{
		}

		/// <summary>
		/// Copies the text only when the source is also a primitive expression; other sources
		/// contribute just the base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataPrimitiveExpression dotNetPrimitiveExpression = source as LiteMetaDataPrimitiveExpression;
			if (dotNetPrimitiveExpression == null)
				return;
			_Name = dotNetPrimitiveExpression._Name;
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}

		/// <summary>
		/// A null resolver yields null instead of throwing; otherwise the resolver decides the
		/// target.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		#region Clone
		/// <summary>
		/// Clones by starting from a blank instance and copying through CloneDataFrom with default
		/// options.
		/// </summary>
		public override LiteElement Clone()
		{
			LiteMetaDataPrimitiveExpression element = new LiteMetaDataPrimitiveExpression();
			element.CloneDataFrom(this, ElementCloneOptions.Default);
			return element;
		}

		#endregion

		#region ReadData
		/// <summary>
		/// Consumes the string that Write appends after the base data, so the reader stays aligned
		/// for whatever follows; the value read is not stored here.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			reader.ReadString();
		}
		#endregion

		#region Write
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			writer.Write(_Name);
		}
		#endregion
		#endregion

		#region Properties

		#region ImageIndex
		public override int ImageIndex
		{
			get { return 62; }
		}
		#endregion

		#region ElementType
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PrimitiveExpression; }
		}
		#endregion

		#region IsBooleanLiteral
		/// <summary>
		/// The literal flags are fixed: always a string literal, never boolean, char or null,
		/// whatever text is stored.
		/// </summary>
		public bool IsBooleanLiteral
		{
			get { return false; }
		}
		#endregion

		#region IsStringLiteral
		public bool IsStringLiteral
		{
			get { return true; }
		}
		#endregion

		#region IsCharLiteral
		public bool IsCharLiteral
		{
			get { return false; }
		}
		#endregion

		#region IsNullLiteral
		public bool IsNullLiteral
		{
			get { return false; }
		}
		#endregion

		#region Value
		public object Value
		{
			get { return null; }
		}
		#endregion

		#region PrimitiveType
		public PrimitiveType PrimitiveType
		{
			get { return PrimitiveType.String; }
		}
		#endregion

		#region Name
		public override string Name
		{
			get { return _Name; }
			set
			{
				_Name = value;
			}
		}
		#endregion
		#endregion
	}
	#endregion
}
