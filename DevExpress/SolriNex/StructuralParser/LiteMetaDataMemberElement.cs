/*
 * Holds the shared state of meta-data member elements: name, visibility, a bit set of access
 * specifiers and an optional attribute list, which is also the only child collection. Each Is…
 * property reads or changes one specifier bit through SpecifierIsSet and SetSpecifierValue. The
 * attribute list is created on first write through AttributeList, while the public Attributes
 * getter hands out a shared empty collection instead of allocating. WriteData and ReadData store
 * the fields in the same fixed order, so a change to one must be mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	#region LiteMetaDataMemberElement
	[Serializable]
	abstract class LiteMetaDataMemberElement : LiteMetaDataElement, IMemberElement
	{
		#region Fields
		string _Name;
		MemberVisibility _Visibility;
		AccessSpecifiersFlags _Specifiers;
		/// <summary>
		/// Stays null until an attribute is added or read from a stream; every reader must check
		/// for null or go through a property that handles it.
		/// </summary>
		LiteAttributeElementCollection _AttributeList;
		#endregion

		#region Constructors
		/// <summary>
		/// These defaults apply before any name is set: private visibility and no specifiers.
		/// </summary>
		public LiteMetaDataMemberElement()
		{
			_Visibility = MemberVisibility.Private;
			_Specifiers = AccessSpecifiersFlags.None;
		}

		public LiteMetaDataMemberElement(string name)
			: this()
		{
			_Name = name;
		}
		#endregion

		#region Methods
		/// <summary>
		/// True only when every bit of flag is present; for a single-bit flag that is just that
		/// bit.
		/// </summary>
		protected bool SpecifierIsSet(AccessSpecifiersFlags flag)
		{
			return ((_Specifiers & flag) == flag);
		}

		/// <summary>
		/// Sets with OR or clears with AND NOT, leaving all other bits untouched; for example,
		/// clearing Static from Static|Sealed leaves Sealed.
		/// </summary>
		protected void SetSpecifierValue(AccessSpecifiersFlags flag, bool value)
		{
			_Specifiers = value ? (_Specifiers | flag) : (_Specifiers & ~flag);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataMemberElement))
				return;
			LiteMetaDataMemberElement liteMetaDataMemberElement = (LiteMetaDataMemberElement)source;
			_Name = liteMetaDataMemberElement._Name;
			_Visibility = liteMetaDataMemberElement.Visibility;
			_Specifiers = liteMetaDataMemberElement._Specifiers;
			// Attributes are deep-cloned and re-parented to this element; when the source has
			// none, any list this element already holds is kept.
			if (liteMetaDataMemberElement._AttributeList != null)
			{
				_AttributeList = liteMetaDataMemberElement._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_AttributeList != null)
				LiteModelUtils.VisitNodeList(_AttributeList, visitor);
		}

		/// <summary>
		/// Attributes are the only children exposed to enumeration and visiting.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_AttributeList != null)
				foreach (IElement item in _AttributeList)
					yield return item;
		}

		#region AddChild
		public override void AddChild(LiteElement element)
		{
			// no native code children
		}
		#endregion

		#region AddAttribute
		/// <summary>
		/// Goes through AttributeList, so the first attribute allocates the list; a null argument
		/// is ignored.
		/// </summary>
		public void AddAttribute(LiteMetaDataAttributeElement attr)
		{
			if (attr == null) return;
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}
		#endregion

		#region AddAttributes
		public void AddAttributes(LiteAttributeElementCollection attributes)
		{
			if (attributes == null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}
		#endregion

		#region SetAttributes
		/// <summary>
		/// Clears first, allocating an empty list if needed, so passing null leaves an empty but
		/// allocated list.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes)
		{
			AttributeList.Clear();
			AddAttributes(attributes);
		}
		#endregion

		#region ReplaceChild
		/// <summary>
		/// Only attributes can be replaced; an element not in the list is left alone.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_AttributeList, oldElement))
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
		}
		#endregion

		#region GetOverrideCode
		/// <summary>
		/// Each overload forwards to SourceModelUtils.GetOverrideCode, defaulting callBase to false
		/// and the surrounding code to empty strings.
		/// </summary>
		public string GetOverrideCode()
		{
			return SourceModelUtils.GetOverrideCode(this, false, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase)
		{
			return SourceModelUtils.GetOverrideCode(this, callBase, string.Empty, string.Empty);
		}

		public string GetOverrideCode(bool callBase, string codeBefore, string codeAfter)
		{
			return SourceModelUtils.GetOverrideCode(this, callBase, codeBefore, codeAfter);
		}
		#endregion

		#region WriteData
		/// <summary>
		/// The order is base data, Int32 visibility, UInt32 specifiers, then the attribute list;
		/// ReadData reads the same sequence, so the widths must match.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			
			// write visibility (must be 32 bits)
			writer.Write((Int32)_Visibility);

			// write specifiers (must be 32 bits)
			writer.Write((UInt32)_Specifiers);

			// concrete elements
			LiteElement.Write(writer, _AttributeList);
		}
		#endregion

		#region ReadData
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_Visibility = (MemberVisibility)reader.ReadInt32();
			_Specifiers = (AccessSpecifiersFlags)reader.ReadUInt32();
			// When the stored count is zero the field is left as it was, keeping the lazy null.
			ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader);
		}
		#endregion

		#endregion

		#region Properties
		/// <summary>
		/// Private accessor that creates the list on demand for callers that add to it.
		/// </summary>
		LiteAttributeElementCollection AttributeList
		{
			get
			{
				if (_AttributeList == null)
					_AttributeList = new LiteAttributeElementCollection();
				return _AttributeList;
			}
		}

		#region Name
		public override string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
		#endregion

		#region NameQualifier
		public IExpression NameQualifier
		{
			get { return null; }
		}
		#endregion

		#region Attributes
		public IAttributeElementCollection Attributes
		{
			get
			{
				if (_AttributeList == null)
					return EmptyLiteElements.EmptyIAttributeElementCollection;
				return _AttributeList;
			}
			// A collection that is not a LiteAttributeElementCollection becomes null here, so the
			// list is just cleared.
			set
			{
				SetAttributes(value as LiteAttributeElementCollection);
			}
		}
		#endregion

		#region Signature
		public string Signature
		{
			get { return SignatureBuilder.GetSignature(this); }
		}
		#endregion

		#region Visibility
		public MemberVisibility Visibility
		{
			get { return _Visibility; }
			set { _Visibility = value; }
		}
		#endregion

		#region IsDefaultVisibility
		public bool IsDefaultVisibility
		{
			get { return false; }
		}
		#endregion

		#region IsAbstract
		public bool IsAbstract
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Abstract); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Abstract, value); }
		}
		#endregion

		#region IsVirtual
		public bool IsVirtual
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Virtual); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Virtual, value); }
		}
		#endregion

		#region IsOverride
		public bool IsOverride
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Override); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Override, value); }
		}
		#endregion

		#region IsNew
		public bool IsNew
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.New); }
			set { SetSpecifierValue(AccessSpecifiersFlags.New, value); }
		}
		#endregion

		#region IsVolatile
		public virtual bool IsVolatile
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Volatile); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Volatile, value); }
		}
		#endregion

		#region IsConst
		public virtual bool IsConst
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Const); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Const, value); }
		}
		#endregion

		#region IsConstVolatile
		public bool IsConstVolatile
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.ConstVolatile); }
			set { SetSpecifierValue(AccessSpecifiersFlags.ConstVolatile, value); }
		}
		#endregion

		#region IsPartial
		public bool IsPartial
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Partial); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Partial, value); }
		}
		#endregion

		#region IsReadOnly
		public bool IsReadOnly
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.ReadOnly); }
			set { SetSpecifierValue(AccessSpecifiersFlags.ReadOnly, value); }
		}
		#endregion

		#region IsStatic
		public bool IsStatic
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Static); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Static, value); }
		}
		#endregion

		#region IsSealed
		public bool IsSealed
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Sealed); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Sealed, value); }
		}
		#endregion

		#region IsExtern
		public bool IsExtern
		{
			get { return SpecifierIsSet(AccessSpecifiersFlags.Extern); }
			set { SetSpecifierValue(AccessSpecifiersFlags.Extern, value); }
		}
		#endregion

		#region IsExplicitInterfaceMember
		/// <summary>
		/// The setter ignores its value; subclasses may override both accessors.
		/// </summary>
		public virtual bool IsExplicitInterfaceMember
		{
			get { return false; }
			set { }
		}
		#endregion

		#region Implements
		/// <summary>
		/// Meta-data members list no implemented members and no code children, and return shared
		/// empty collections.
		/// </summary>
		public IExpressionCollection Implements
		{
			get { return EmptyLiteElements.EmptyIExpressionCollection; }
		}
		#endregion

		#region CodeChildren
		public override IElementCollection CodeChildren
		{
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		#endregion

		#region HasDelimitedBlock
		public bool HasDelimitedBlock
		{
			get { return false; }
		}
		#endregion

		#endregion
	}
	#endregion
}
