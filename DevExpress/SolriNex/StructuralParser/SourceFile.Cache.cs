using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	// The state of a project file that the project symbol cache reads and keeps. A file the host
	// has open is handed its document; a page file is handed its code and language.
	public partial class SourceFile {
		bool _SymbolsInvalidated;
		bool _SymbolsBuilt;
		bool _NeedReload;
		IDocument _Document;
		SourceFileBuildAction _LoadBuildAction = SourceFileBuildAction.Compile;
		List<string> _MacrosCalls = new List<string>();
		LanguageElement _Code;
		string _AspPageLanguage;
		string _CodeBehindFileName;

		protected SourceFile() : base(null) {
		}
		/// <summary>
		/// Parses code of the language through the language service.
		/// </summary>
		public static SourceFile Parse(string code, string language) {
			if (!ParserServices.HasLanguageService)
				return null;
			return ParserServices.LanguageService.ParseFile(code, language);
		}
		/// <summary>
		/// The parsed form of the file. The files of a project are handed in parsed, so it is the
		/// file itself.
		/// </summary>
		public SourceFile GetParsedFile(bool opened) {
			return this;
		}
		public virtual void BuildProjectSymbols() {
		}
		public SolutionElement Solution {
			get { return Project == null ? null : Project.Solution; }
		}
		public virtual string[] FriendAssemblyNames {
			get { return Project == null ? new string[0] : Project.FriendAssemblyNames; }
		}
		public bool SymbolsInvalidated {
			get { return _SymbolsInvalidated; }
			set { _SymbolsInvalidated = value; }
		}
		public bool SymbolsBuilt {
			get { return _SymbolsBuilt; }
			set { _SymbolsBuilt = value; }
		}
		/// <summary>
		/// Set when the file changed on disk, so that its cached symbols are not used.
		/// </summary>
		public bool NeedReload {
			get { return _NeedReload; }
			set { _NeedReload = value; }
		}
		/// <summary>
		/// The editor document of an open file; null when the file is closed.
		/// </summary>
		public IDocument Document {
			get { return _Document; }
			set { _Document = value; }
		}
		public bool IsOpened {
			get { return _Document != null; }
		}
		public SourceFileBuildAction LoadBuildAction {
			get { return _LoadBuildAction; }
			set { _LoadBuildAction = value; }
		}
		/// <summary>
		/// The macros the file calls (C++).
		/// </summary>
		public List<string> MacrosCalls {
			get { return _MacrosCalls; }
		}
		/// <summary>
		/// The code blocks of a page file, as one tree.
		/// </summary>
		public LanguageElement Code {
			get { return _Code; }
			set { _Code = value; }
		}
		public string AspPageLanguage {
			get { return _AspPageLanguage; }
			set { _AspPageLanguage = value; }
		}
		public string CodeBehindFileName {
			get { return _CodeBehindFileName; }
			set { _CodeBehindFileName = value; }
		}
	}
}
