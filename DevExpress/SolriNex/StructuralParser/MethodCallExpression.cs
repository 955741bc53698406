namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A call used as a value ("M(a, b)", "x.M()"); the method reference and the arguments are
	/// child nodes.
	/// </summary>
	public class MethodCallExpression : Expression, IMethodCallExpression, IWithSource, IWithArguments {
		Expression _Source;
		ExpressionCollection _Arguments = new ExpressionCollection();

		public MethodCallExpression(Expression source) : base(source == null ? null : source.Name) {
			_Source = source;
			if (source != null)
				AddNode(source);
		}
		public void AddArgument(Expression argument) {
			_Arguments.Add(argument);
			AddNode(argument);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.MethodCallExpression; }
		}
		public IExpression Source {
			get { return _Source; }
		}
		public IExpressionCollection Arguments {
			get { return _Arguments; }
		}
		public IExpressionCollection Args {
			get { return _Arguments; }
		}
	}
}
