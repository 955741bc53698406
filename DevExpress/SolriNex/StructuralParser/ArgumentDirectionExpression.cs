namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// An argument with its ref or out marker; the marked expression is its child node.
	/// </summary>
	public partial class ArgumentDirectionExpression : Expression, IArgumentDirectionExpression {
		ArgumentDirection _Direction;

		public ArgumentDirectionExpression(ArgumentDirection direction, Expression expression) : base(null) {
			_Direction = direction;
			AddNode(expression);
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.ArgumentDirectionExpression; }
		}

		public ArgumentDirection Direction {
			get { return _Direction; }
		}
	}
}
