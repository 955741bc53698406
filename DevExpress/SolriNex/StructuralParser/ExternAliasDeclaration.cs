namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What an extern alias declares: the alias name and the assembly reference it names.
	/// </summary>
	public class ExternAliasDeclaration : LanguageElement {
		AssemblyReference _Reference;
		SourceRange _NameRange;

		public ExternAliasDeclaration(string name, AssemblyReference reference) : base(name) {
			_Reference = reference;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ExternAlias; }
		}
		public AssemblyReference Reference {
			get { return _Reference; }
		}
		public SourceRange NameRange {
			get { return _NameRange; }
			set { _NameRange = value; }
		}
	}
}
