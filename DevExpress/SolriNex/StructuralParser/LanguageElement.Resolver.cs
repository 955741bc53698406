/*
 * Implements the IElement members the resolver reads on a tree element, mostly by handing the
 * element to ElementTreeHelper to get names, files and ancestors. The collection properties build
 * a new collection on each call, holding at most the one file or range the element has. A tree
 * element never comes from a referenced assembly: AssemblyModel is null and InReferencedAssembly
 * and IsFakeNode are false.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	// The IElement members the resolver reads: names, file and location, ancestors.
	public abstract partial class LanguageElement {
		public string FullName {
			get { return ElementTreeHelper.GetFullName(this); }
		}
		public ISourceFileCollection Files {
			get {
				// A tree element lives in at most one file, so this list has zero entries or one.
				SourceFileCollection files = new SourceFileCollection();
				ISourceFile file = FirstFile;
				if (file != null)
					files.Add(file);
				return files;
			}
		}
		public virtual ISourceFile FirstFile {
			get { return ElementTreeHelper.GetFile(this); }
		}
		public TextRange FirstNameRange {
			// NameRange falls back to the element's whole range when no name range was set.
			get { return new TextRange(NameRange); }
		}
		public ITextRangeCollection Ranges {
			get {
				TextRangeCollection ranges = new TextRangeCollection();
				// Only the whole-element range is listed, never the name range.
				ranges.Add(new TextRange(_Range));
				return ranges;
			}
		}
		public ITextRangeCollection NameRanges {
			// This returns the same whole-range list as Ranges, not the name range; FirstNameRange
			// gives the name.
			get { return Ranges; }
		}
		public virtual IProjectElement Project {
			get {
				// Only a SourceFile knows its project, so any other file type, or no file at all,
				// gives null.
				SourceFile file = FirstFile as SourceFile;
				return file == null ? null : file.Project;
			}
		}
		public IAssemblyModel AssemblyModel {
			get { return null; }
		}
		public bool InReferencedAssembly {
			get { return false; }
		}
		public bool IsFakeNode {
			get { return false; }
		}
		public IElementCollection AllChildren {
			get {
				IElementCollection result = new IElementCollection();
				result.AddRange(ElementTreeHelper.GetAllChildren(this));
				return result;
			}
		}
		public ITypeElement ParentType {
			get { return ElementTreeHelper.GetParent<ITypeElement>(this); }
		}
		public IMethodElement ParentMethod {
			get { return ElementTreeHelper.GetParent<IMethodElement>(this); }
		}
		public IPropertyElement ParentProperty {
			get { return ElementTreeHelper.GetParent<IPropertyElement>(this); }
		}
		public IEventElement ParentEvent {
			get { return ElementTreeHelper.GetParent<IEventElement>(this); }
		}
		public IMemberElement ParentMember {
			get { return ElementTreeHelper.GetParent<IMemberElement>(this); }
		}
		public INamespaceElement ParentNamespace {
			get { return ElementTreeHelper.GetParent<INamespaceElement>(this); }
		}
		public IElement GetParent(LanguageElementType elementType) {
			// Reuses the two-type lookup with the one type as both choices.
			return ElementTreeHelper.GetParent(this, elementType, elementType);
		}
		public IElement GetParent(LanguageElementType elementType, LanguageElementType otherElementType) {
			return ElementTreeHelper.GetParent(this, elementType, otherElementType);
		}
		public bool IsParentedBy(IElement element) {
			return ElementTreeHelper.IsParentedBy(this, element);
		}
	}
}
