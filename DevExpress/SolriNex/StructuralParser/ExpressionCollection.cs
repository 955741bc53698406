using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A list of expressions, such as the arguments of a call.
	/// </summary>
	public class ExpressionCollection : CollectionBase, IExpressionCollection {
		public int Add(IExpression expression) {
			return List.Add(expression);
		}

		public IExpression this[int index] {
			get { return (IExpression)List[index]; }
		}
	}
}
