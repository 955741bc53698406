/*
 * Defines the lite elements of compiled namespaces and types. LiteMetaDataTypeElement adds a
 * base-type reference and a list of interface references to the base data. It parents each
 * reference to the type, deep-clones them and writes them after the base data. The concrete type
 * classes differ in the ElementType they report, and the delegate reads its signature from its
 * Invoke member.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	#region LiteMetaDataNamespaceElement
	/// <summary>
	/// A namespace of a compiled assembly; its types and nested namespaces are its children.
	/// </summary>
	[Serializable]
	partial class LiteMetaDataNamespaceElement : LiteMetaDataElement, INamespaceElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Namespace; }
		}
	}
	#endregion

	#region LiteMetaDataTypeElement
	/// <summary>
	/// A type of a compiled assembly: its members and nested types are its children, its base
	/// type is PrimaryAncestor and its interfaces are SecondaryAncestors.
	/// </summary>
	[Serializable]
	abstract partial class LiteMetaDataTypeElement : LiteMetaDataMemberElement, ITypeElement
	{
		/// <summary>
		/// Not one of the children; set through SetPrimaryAncestor so that its parent link is kept.
		/// </summary>
		LiteMetaDataTypeReferenceExpression _PrimaryAncestor;
		/// <summary>
		/// Null until the first interface is added or read; until then SecondaryAncestors returns
		/// an empty collection.
		/// </summary>
		LiteElementCollection _SecondaryAncestors;

		/// <summary>
		/// Adds the element to Nodes with this type as its parent; a null element is skipped.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			LiteElementHelper.AddElement(this, Nodes, element);
		}

		public void SetPrimaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
		{
			// A null ancestor clears the base type and parents nothing.
			_PrimaryAncestor = ancestor;
			if (ancestor != null)
				ancestor.SetParent(this);
		}

		public void AddSecondaryAncestor(LiteMetaDataTypeReferenceExpression ancestor)
		{
			if (_SecondaryAncestors == null)
				_SecondaryAncestors = new LiteElementCollection();
			LiteElementHelper.AddElement(this, _SecondaryAncestors, ancestor);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			LiteMetaDataTypeElement type = source as LiteMetaDataTypeElement;
			if (type == null)
				return;
			// The base type is cloned and then parented here through SetPrimaryAncestor; the
			// interfaces are deep-cloned and parented together.
			if (type._PrimaryAncestor != null)
				SetPrimaryAncestor((LiteMetaDataTypeReferenceExpression)type._PrimaryAncestor.Clone(options));
			if (type._SecondaryAncestors != null)
			{
				_SecondaryAncestors = type._SecondaryAncestors.DeepClone(options);
				SetParent(_SecondaryAncestors);
			}
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// ReadData reads the base type as one element through Read, where a zero type byte
			// gives null, and then the interface list with its count. These two writes must keep
			// that order.
			Write(writer, _PrimaryAncestor);
			Write(writer, _SecondaryAncestors);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Read gives null for a zero type byte, and the cast gives null for any other element
			// kind, so either case leaves no base type.
			SetPrimaryAncestor(Read(reader) as LiteMetaDataTypeReferenceExpression);
			// A zero count leaves _SecondaryAncestors null.
			ReadElements<LiteElementCollection>(ref _SecondaryAncestors, reader);
		}

		public override IElementCollection CodeChildren
		{
			// Same as Children: every member and nested type counts as a code child.
			get { return Children; }
		}

		/// <summary>
		/// Marks compiled types as type declarations, which the base LiteElement reports as false.
		/// </summary>
		public override bool IsTypeDeclaration
		{
			get { return true; }
		}

		public ITypeReferenceExpression PrimaryAncestor
		{
			get { return _PrimaryAncestor; }
		}

		public IElementCollection SecondaryAncestors
		{
			// A new collection is built on each call.
			get { return _SecondaryAncestors == null ? new IElementCollection() : _SecondaryAncestors.ToIElementCollection(); }
		}
	}
	#endregion

	#region LiteMetaDataClassElement
	/// <summary>
	/// The concrete type kinds below differ only in the ElementType they report.
	/// </summary>
	[Serializable]
	class LiteMetaDataClassElement : LiteMetaDataTypeElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
	}
	#endregion

	#region LiteMetaDataStructElement
	[Serializable]
	class LiteMetaDataStructElement : LiteMetaDataTypeElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Struct; }
		}
	}
	#endregion

	#region LiteMetaDataInterfaceElement
	[Serializable]
	class LiteMetaDataInterfaceElement : LiteMetaDataTypeElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Interface; }
		}
	}
	#endregion

	#region LiteMetaDataModuleElement
	[Serializable]
	class LiteMetaDataModuleElement : LiteMetaDataTypeElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Module; }
		}
	}
	#endregion

	#region LiteMetaDataEnumerationElement
	/// <summary>
	/// An enumeration type; its values are LiteMetaDataEnumElement children.
	/// </summary>
	[Serializable]
	class LiteMetaDataEnumerationElement : LiteMetaDataTypeElement, IEnumerationElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Enum; }
		}
	}
	#endregion

	#region LiteMetaDataDelegateElement
	/// <summary>
	/// A delegate type; its return type and parameters are those of its Invoke method.
	/// </summary>
	[Serializable]
	class LiteMetaDataDelegateElement : LiteMetaDataTypeElement, IDelegateElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Delegate; }
		}

		LiteMetaDataWithParametersElement Invoke
		{
			// Looked up by name among the type's own members, without searching ancestors. A
			// delegate with no Invoke member, or with an Invoke that is not a member with
			// parameters, gives null.
			get { return FindMember("Invoke", null, false) as LiteMetaDataWithParametersElement; }
		}

		/// <summary>
		/// When no Invoke is found, Type is null and Parameters is an empty collection.
		/// </summary>
		public ITypeReferenceExpression Type
		{
			get { return Invoke == null ? null : Invoke.Type; }
		}

		public IParameterElementCollection Parameters
		{
			get { return Invoke == null ? new ParameterElementCollection() : Invoke.Parameters; }
		}

		public IElementCollection DelegateMethods
		{
			get
			{
				// Filled from Members on each call, keeping only the members that are methods.
				IElementCollection methods = new IElementCollection();
				foreach (IMemberElement member in Members)
					if (member is IMethodElement)
						methods.Add(member);
				return methods;
			}
		}
	}
	#endregion

	#region LiteMetaDataTypeParameterElement
	[Serializable]
	class LiteMetaDataTypeParameterElement : LiteMetaDataElement, ITypeParameter
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeParameter; }
		}

		public ITypeParameterConstraintCollection Constraints
		{
			// A new, empty collection on each call, since this element stores no constraints.
			get { return new TypeParameterConstraintCollection(); }
		}

		public ITypeReferenceExpression ActivatedType
		{
			// Worked out by GenericElementActivator on each read; nothing is stored here.
			get { return GenericElementActivator.GetActivatedType(this); }
		}
	}
	#endregion

	#region LiteMetaDataAttributeElement
	/// <summary>
	/// An attribute on a member, named by its attribute class.
	/// </summary>
	[Serializable]
	class LiteMetaDataAttributeElement : LiteMetaDataElement
	{
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}
	}
	#endregion
}
