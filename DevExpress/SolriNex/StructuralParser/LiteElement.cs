using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.StructuralParser.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A light-weight element of the symbol cache: a name, a parent, children and the places (file,
	/// range, name range) where it is declared. Write puts the element type, the name and the data
	/// (locations, then children) on a stream; Read creates the right kind and reads it back.
	/// </summary>
	[Serializable]
	abstract partial class LiteElement : IElement
	{
		#region Fields
		static readonly Dictionary<Type, LiteElementType> _ElementTypes = new Dictionary<Type, LiteElementType>
		{
			{ typeof(LiteArrayTypeElement), LiteElementType.ArrayTypeElement },
			{ typeof(LiteAnonymousTypeElement), LiteElementType.AnonymousTypeElement },
			{ typeof(LitePropertyElement), LiteElementType.PropertyElement },
			{ typeof(LiteTypeReferenceExpression), LiteElementType.TypeReferenceExpression },
			{ typeof(LiteNamespaceElement), LiteElementType.NamespaceElement },
			{ typeof(LiteClassElement), LiteElementType.ClassElement },
			{ typeof(LiteStructElement), LiteElementType.StructElement },
			{ typeof(LiteMethodElement), LiteElementType.MethodElement },
			{ typeof(LiteFieldElement), LiteElementType.FieldElement },
			{ typeof(LiteParameterElement), LiteElementType.ParameterElement },
			{ typeof(LiteTypeParameterElement), LiteElementType.TypeParameterElement },
			{ typeof(LiteAttributeElement), LiteElementType.AttributeElement }
		};

		string _Name;
		IElement _Parent;
		LiteElementCollection _Nodes;
		SourceFileCollection _Files;
		TextRangeCollection _Ranges;
		TextRangeCollection _NameRanges;
		#endregion

		#region Constructors
		protected LiteElement()
		{
		}

		protected LiteElement(string name)
		{
			_Name = name;
		}
		#endregion

		#region Static Methods
		static LiteElement CreateInstance(LiteElementType elementType)
		{
			switch (elementType)
			{
				case LiteElementType.ArrayTypeElement:
					return new LiteArrayTypeElement();
				case LiteElementType.AnonymousTypeElement:
					return new LiteAnonymousTypeElement();
				case LiteElementType.PropertyElement:
					return new LitePropertyElement();
				case LiteElementType.TypeReferenceExpression:
					return new LiteTypeReferenceExpression();
				case LiteElementType.NamespaceElement:
					return new LiteNamespaceElement();
				case LiteElementType.ClassElement:
					return new LiteClassElement();
				case LiteElementType.StructElement:
					return new LiteStructElement();
				case LiteElementType.MethodElement:
					return new LiteMethodElement();
				case LiteElementType.FieldElement:
					return new LiteFieldElement();
				case LiteElementType.ParameterElement:
					return new LiteParameterElement();
				case LiteElementType.TypeParameterElement:
					return new LiteTypeParameterElement();
				case LiteElementType.AttributeElement:
					return new LiteAttributeElement();
			}
			return null;
		}

		/// <summary>
		/// A zero type byte gives null. Codes below 128 are metadata kinds and are created by
		/// LiteMetaDataElementRegistry; an unknown code gives no instance and the next line throws.
		/// </summary>
		public static LiteElement Read(BinaryReader reader)
		{
			byte elementType = reader.ReadByte();
			if (elementType == 0)
				return null;
			LiteElement result;
			if (elementType < (byte)LiteElementType.ArrayTypeElement)
				result = LiteMetaDataElementRegistry.CreateInstance((LiteMetaDataElementType)elementType);
			else
				result = CreateInstance((LiteElementType)elementType);
			result.Name = ReadElementName(reader);
			result.ReadData(reader);
			return result;
		}

		protected static string ReadElementName(BinaryReader reader)
		{
			return reader.ReadString();
		}

		/// <summary>
		/// Writes an Int32 count and, only when it is nonzero, the collection type byte and each
		/// element; ReadElements reads this layout back.
		/// </summary>
		public static void Write(BinaryWriter writer, LiteElementCollection elements)
		{
			int count = elements == null ? 0 : elements.Count;
			writer.Write(count);
			if (count == 0)
				return;
			writer.Write((byte)LiteCollectionRegistry.GetCollectionType(elements));
			for (int i = 0; i < count; i++)
				elements[i].Write(writer);
		}

		static void WriteRange(BinaryWriter writer, TextRange range)
		{
			writer.Write(range.Start.Line);
			writer.Write(range.Start.Offset);
			writer.Write(range.End.Line);
			writer.Write(range.End.Offset);
		}

		static TextRange ReadRange(BinaryReader reader)
		{
			return new TextRange(new SourceRange(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()));
		}
		#endregion

		#region Methods
		/// <summary>
		/// Looks up the exact runtime type, so a kind that is not listed throws
		/// KeyNotFoundException.
		/// </summary>
		protected virtual void WriteElementType(LiteElement element, BinaryWriter writer)
		{
			writer.Write((byte)_ElementTypes[element.GetType()]);
		}

		public virtual void Write(BinaryWriter writer)
		{
			WriteElementType(this, writer);
			writer.Write(Name == null ? String.Empty : Name);
			WriteData(writer);
		}

		/// <summary>
		/// Locations (file path, or its index in a LiteDataWriter's file table, range, name range)
		/// and then the children; ReadData reads them in the same order.
		/// </summary>
		public virtual void WriteData(BinaryWriter writer)
		{
			int count = _Files == null ? 0 : _Files.Count;
			writer.Write(count);
			LiteDataWriter dataWriter = writer as LiteDataWriter;
			for (int i = 0; i < count; i++)
			{
				if (dataWriter != null)
					dataWriter.WriteFile(_Files[i]);
				else
					writer.Write(_Files[i].Name);
				WriteRange(writer, _Ranges[i]);
				WriteRange(writer, _NameRanges[i]);
			}
			Write(writer, _Nodes);
		}

		public virtual void ReadData(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			LiteDataReader dataReader = reader as LiteDataReader;
			for (int i = 0; i < count; i++)
			{
				SourceFile file = dataReader != null ? dataReader.ReadFile() : new SourceFile(reader.ReadString());
				TextRange range = ReadRange(reader);
				AddLocation(file, range, ReadRange(reader));
			}
			ReadElements<LiteElementCollection>(ref _Nodes, reader);
		}

		/// <summary>
		/// Reads the layout Write(BinaryWriter, LiteElementCollection) gives; with a count of zero
		/// the collection is left as it is.
		/// </summary>
		protected virtual void ReadElements<T>(ref T collection, BinaryReader reader) where T : class
		{
			int count = reader.ReadInt32();
			if (count == 0)
				return;
			CollectionType collectionType = (CollectionType)reader.ReadByte();
			collection = LiteCollectionRegistry.CreateInstance(collectionType) as T;
			for (int i = 0; i < count; i++)
				LiteElementHelper.AddElement(this, (IList)collection, Read(reader));
		}

		public void SetParent(IElement parent)
		{
			_Parent = parent;
		}

		/// <summary>
		/// Makes this element the parent of each element in the collection.
		/// </summary>
		protected void SetParent(LiteElementCollection elements)
		{
			if (elements == null)
				return;
			foreach (LiteElement element in elements)
				element.SetParent(this);
		}

		public virtual void AddChild(LiteElement element)
		{
			LiteElementHelper.AddElement(this, Nodes, element);
		}

		public virtual void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_Nodes, oldElement))
				LiteElementHelper.Replace(_Nodes, oldElement, newElement);
		}

		protected virtual void Accept(IElementVisitor visitor)
		{
			if (_Nodes != null)
				LiteModelUtils.VisitNodeList(_Nodes, visitor);
		}

		protected virtual IEnumerable<IElement> GetAllChildren()
		{
			if (_Nodes != null)
				foreach (IElement node in _Nodes)
					yield return node;
		}

		#region Locations
		public virtual void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			if (_Files == null)
			{
				_Files = new SourceFileCollection();
				_Ranges = new TextRangeCollection();
				_NameRanges = new TextRangeCollection();
			}
			_Files.Add(file);
			_Ranges.Add(range);
			_NameRanges.Add(nameRange);
		}

		/// <summary>
		/// Removes every location in the file.
		/// </summary>
		public virtual void RemoveLocation(SourceFile file)
		{
			if (_Files == null)
				return;
			for (int i = _Files.Count - 1; i >= 0; i--)
				if (_Files[i] == file)
					RemoveLocationAt(i);
		}

		public virtual void RemoveLocationAt(int index)
		{
			_Files.RemoveAt(index);
			_Ranges.RemoveAt(index);
			_NameRanges.RemoveAt(index);
		}
		#endregion

		#region Clone
		public virtual LiteElement Clone()
		{
			return Clone(ElementCloneOptions.Default);
		}

		/// <summary>
		/// A new instance of the same class with this element's data; the parent is not copied.
		/// </summary>
		public virtual LiteElement Clone(ElementCloneOptions options)
		{
			LiteElement result = (LiteElement)Activator.CreateInstance(GetType(), true);
			result.CloneDataFrom(this, options);
			return result;
		}

		/// <summary>
		/// Copies the name and the locations, and deep-clones the children, parented to this
		/// element.
		/// </summary>
		protected virtual void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			Name = source.Name;
			for (int i = 0, count = source._Files == null ? 0 : source._Files.Count; i < count; i++)
				AddLocation((SourceFile)source._Files[i], source._Ranges[i], source._NameRanges[i]);
			if (source._Nodes != null)
			{
				_Nodes = source._Nodes.DeepClone(options);
				SetParent(_Nodes);
			}
		}
		#endregion
		#endregion

		#region Properties
		protected LiteElementCollection Nodes
		{
			get
			{
				if (_Nodes == null)
					_Nodes = new LiteElementCollection();
				return _Nodes;
			}
		}

		public virtual string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		public abstract LanguageElementType ElementType { get; }

		public virtual int ImageIndex
		{
			get { return -1; }
		}

		public IElement Parent
		{
			get { return _Parent; }
		}

		public IElementCollection Children
		{
			get
			{
				if (_Nodes == null)
					return new IElementCollection();
				return _Nodes.ToIElementCollection();
			}
		}

		public virtual IElementCollection CodeChildren
		{
			get { return Children; }
		}

		public virtual bool IsTypeDeclaration
		{
			get { return false; }
		}

		public virtual ISourceFile FirstFile
		{
			get { return _Files == null || _Files.Count == 0 ? null : _Files[0]; }
		}

		public virtual TextRange FirstRange
		{
			get { return _Ranges == null || _Ranges.Count == 0 ? TextRange.Empty : _Ranges[0]; }
		}

		SourceRange IElement.FirstRange
		{
			get { return FirstRange.ToSourceRange(); }
		}

		public virtual TextRange FirstNameRange
		{
			get { return _NameRanges == null || _NameRanges.Count == 0 ? TextRange.Empty : _NameRanges[0]; }
		}

		public virtual ISourceFileCollection Files
		{
			get { return _Files == null ? EmptyLiteElements.EmptyISourceFileCollection : _Files; }
		}

		public virtual ITextRangeCollection Ranges
		{
			get { return _Ranges == null ? EmptyLiteElements.EmptyTextRangeCollection : _Ranges; }
		}

		public virtual ITextRangeCollection NameRanges
		{
			get { return _NameRanges == null ? EmptyLiteElements.EmptyTextRangeCollection : _NameRanges; }
		}
		#endregion
	}
}
