/*
 * Holds a parsed binary operation. The constructor keeps the operator and both operands in fields
 * and also adds the operands as child nodes, so tree walks reach them while the properties read
 * them directly.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// "a op b" for an arithmetic, bitwise or shift operator; both sides are child nodes.
	/// </summary>
	public class BinaryOperatorExpression : Expression, IBinaryOperatorExpression {
		Expression _LeftSide;
		Expression _RightSide;
		BinaryOperatorType _BinaryOperator;

		/// <summary>
		/// The element's name is the operator's enum member name.
		/// </summary>
		public BinaryOperatorExpression(Expression leftSide, BinaryOperatorType binaryOperator, Expression rightSide) : base(binaryOperator.ToString()) {
			_LeftSide = leftSide;
			_RightSide = rightSide;
			_BinaryOperator = binaryOperator;
			AddNode(leftSide);
			AddNode(rightSide);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.BinaryOperatorExpression; }
		}
		public IExpression LeftSide {
			get { return _LeftSide; }
		}
		public IExpression RightSide {
			get { return _RightSide; }
		}
		public BinaryOperatorType BinaryOperator {
			get { return _BinaryOperator; }
		}
	}
}
