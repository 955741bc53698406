namespace DevExpress.SolriNex.StructuralParser
{
	static partial class LiteModelUtils
	{
		/// <summary>
		/// Hands each element of the list to the visitor.
		/// </summary>
		public static void VisitNodeList(LiteElementCollection nodes, IElementVisitor visitor)
		{
			if (nodes == null || visitor == null)
				return;
			foreach (LiteElement node in nodes)
				visitor.Visit(node);
		}
	}
}
