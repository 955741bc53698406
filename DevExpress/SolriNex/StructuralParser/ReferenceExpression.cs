namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A name, plain ("x") or qualified by a source expression ("a.x"); the source is a child node.
	/// </summary>
	public abstract partial class ReferenceExpression : Expression, IReferenceExpression {
		Expression _Source;

		protected ReferenceExpression(Expression source, string name) : base(name) {
			_Source = source;
			if(source != null)
				AddNode(source);
		}

		public Expression Source {
			get { return _Source; }
		}

		IExpression IReferenceExpression.Source {
			get { return _Source; }
		}
	}
}
