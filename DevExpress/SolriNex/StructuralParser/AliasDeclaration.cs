namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What a using alias ("using L = System.Collections.Generic.List&lt;int&gt;;") declares: the
	/// alias name and the expression it stands for.
	/// </summary>
	public class AliasDeclaration : LanguageElement {
		IExpression _Expression;
		SourceRange _NameRange;

		public AliasDeclaration(string name, IExpression expression) : base(name) {
			_Expression = expression;
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.NamespaceReference; }
		}
		public IExpression Expression {
			get { return _Expression; }
		}
		public SourceRange NameRange {
			get { return _NameRange; }
			set { _NameRange = value; }
		}
	}
}
