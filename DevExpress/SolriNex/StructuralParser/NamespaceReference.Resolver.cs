namespace DevExpress.SolriNex.StructuralParser {
	// A plain using directive names a namespace; an alias directive ("using L = X;") is made with
	// the alias and the aliased expression.
	public partial class NamespaceReference {
		ElementReferenceExpression _NameExpression;
		Expression _Expression;

		public NamespaceReference(string alias, Expression expression) : this(alias) {
			_NameExpression = new ElementReferenceExpression(alias);
			_NameExpression.SetParent(this);
			_Expression = expression;
			AddNode(expression);
		}
		public bool IsAlias {
			get { return _Expression != null; }
		}
		public IExpression NameExpression {
			get { return _NameExpression; }
		}
		public IExpression Expression {
			get { return _Expression; }
		}
	}
}
