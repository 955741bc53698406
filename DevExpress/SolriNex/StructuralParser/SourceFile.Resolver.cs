using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	// The project a file belongs to and the ISourceFile members the resolver reads.
	public partial class SourceFile {
		ProjectElement _Project;
		SortedList _AssemblyList = new SortedList();
		SortedList _UsingList = new SortedList();

		public void AssignProject(ProjectElement project) {
			_Project = project;
		}
		public new ProjectElement Project {
			get { return _Project; }
		}
		public override ISourceFile FirstFile {
			get { return this; }
		}
		/// <summary>
		/// The assemblies the file itself references (paths by name): none for a code file.
		/// </summary>
		public SortedList AssemblyList {
			get { return _AssemblyList; }
		}
		/// <summary>
		/// The base type a page file inherits; a code file is no page.
		/// </summary>
		public string AspPageBaseType {
			get { return null; }
		}
		/// <summary>
		/// The file's using aliases by name; resolving reads them from the directive nodes, so this
		/// list stays empty for a parsed code file.
		/// </summary>
		public SortedList UsingList {
			get { return _UsingList; }
		}
		/// <summary>
		/// Script files a page includes; a code file includes none.
		/// </summary>
		public System.Collections.Specialized.StringCollection IncludedScriptFiles {
			get { return new System.Collections.Specialized.StringCollection(); }
		}
		public IElement FindChildByElementType(LanguageElementType elementType) {
			foreach (IElement child in Children)
				if (child.ElementType == elementType)
					return child;
			return null;
		}
		public LanguageElement ToLanguageElement() {
			return this;
		}
	}
}
