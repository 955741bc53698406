/*
 * A list of IExpression objects built on CollectionBase. AddRange appends each item of another
 * collection in order, and a null argument adds nothing.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	class LiteExpressionCollection : CollectionBase, IExpressionCollection
	{
		public int Add(IExpression expression)
		{
			return List.Add(expression);
		}
		public void AddRange(IExpressionCollection expressions)
		{
			if (expressions == null)
				return;
			for (int i = 0; i < expressions.Count; i++)
				Add(expressions[i]);
		}
		public IExpression this[int index]
		{
			get { return (IExpression)List[index]; }
		}
	}
}
