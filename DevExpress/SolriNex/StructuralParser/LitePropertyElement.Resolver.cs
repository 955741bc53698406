namespace DevExpress.SolriNex.StructuralParser
{
	partial class LitePropertyElement
	{
		public ITypeReferenceExpression Type
		{
			get { return MemberType; }
		}
		public bool IsIndexed
		{
			get { return false; }
		}
		/// <summary>
		/// A lite property keeps no accessor elements.
		/// </summary>
		public IMethodElement GetMethod
		{
			get { return null; }
		}
		public IMethodElement SetMethod
		{
			get { return null; }
		}
	}
}
