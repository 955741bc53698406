namespace DevExpress.SolriNex.StructuralParser {
	public partial class ArgumentDirectionExpression {
		/// <summary>
		/// The marked expression (the single child node).
		/// </summary>
		public IExpression Expression {
			get { return Children.Count > 0 ? Children[0] as IExpression : null; }
		}
	}
}
