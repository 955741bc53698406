/*
 * Implements the IElement members that the resolver reads by handing each lookup to
 * ElementTreeHelper, which walks the Parent chain. Project comes from the file of the first
 * location. AssemblyModel is stored only where SetAssemblyModel was called; every other element
 * takes it from its nearest ancestor that has one, so InReferencedAssembly is true for the whole
 * subtree under such an element.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	// The IElement members the resolver reads: full name, project, ancestors.
	abstract partial class LiteElement
	{
		public string FullName
		{
			get { return ElementTreeHelper.GetFullName(this); }
		}
		public virtual IProjectElement Project
		{
			get
			{
				// FirstFile is an ISourceFile, so the cast gives null for a file of another class.
				// Such an element reports no project, and so does an element with no location.
				SourceFile file = FirstFile as SourceFile;
				return file == null ? null : file.Project;
			}
		}
		/// <summary>
		/// Null unless SetAssemblyModel set it; while it is null, the getter asks the parent
		/// instead.
		/// </summary>
		IAssemblyModel _AssemblyModel;

		/// <summary>
		/// The assembly model the element was read from; elements below an element read from an
		/// assembly share its model.
		/// </summary>
		public IAssemblyModel AssemblyModel
		{
			get
			{
				if (_AssemblyModel != null)
					return _AssemblyModel;
				// Recursive walk up the tree. For example, a parameter under a method under a type
				// whose model was set returns the type's model after two steps. A root without a
				// model gives null.
				return Parent == null ? null : Parent.AssemblyModel;
			}
		}
		/// <summary>
		/// Passing null clears this element's own model, so it falls back to its parent's model
		/// again.
		/// </summary>
		public void SetAssemblyModel(IAssemblyModel model)
		{
			_AssemblyModel = model;
		}
		public bool InReferencedAssembly
		{
			get { return AssemblyModel != null; }
		}
		public bool IsFakeNode
		{
			get { return false; }
		}
		public IElementCollection AllChildren
		{
			get
			{
				// A new collection is built on each call, so changing it does not change the
				// element's children.
				IElementCollection result = new IElementCollection();
				result.AddRange(ElementTreeHelper.GetAllChildren(this));
				return result;
			}
		}
		public ITypeElement ParentType
		{
			get { return ElementTreeHelper.GetParent<ITypeElement>(this); }
		}
		public IMethodElement ParentMethod
		{
			get { return ElementTreeHelper.GetParent<IMethodElement>(this); }
		}
		public IPropertyElement ParentProperty
		{
			get { return ElementTreeHelper.GetParent<IPropertyElement>(this); }
		}
		public IEventElement ParentEvent
		{
			get { return ElementTreeHelper.GetParent<IEventElement>(this); }
		}
		public IMemberElement ParentMember
		{
			get { return ElementTreeHelper.GetParent<IMemberElement>(this); }
		}
		public INamespaceElement ParentNamespace
		{
			get { return ElementTreeHelper.GetParent<INamespaceElement>(this); }
		}
		public IElement GetParent(LanguageElementType elementType)
		{
			// Passing the same kind twice makes the one-kind overload a case of the two-kind
			// lookup.
			return ElementTreeHelper.GetParent(this, elementType, elementType);
		}
		public IElement GetParent(LanguageElementType elementType, LanguageElementType otherElementType)
		{
			return ElementTreeHelper.GetParent(this, elementType, otherElementType);
		}
		public bool IsParentedBy(IElement element)
		{
			return ElementTreeHelper.IsParentedBy(this, element);
		}
	}
}
