namespace DevExpress.SolriNex.StructuralParser
{
	// The typed-member reads of the element interfaces: the member's type, and the property kinds.
	abstract partial class LiteMetaDataTypedMemberElement
	{
		public ITypeReferenceExpression Type
		{
			get { return MemberType; }
		}
		public bool IsAspxTag
		{
			get { return false; }
		}
		public bool IsRunAtServer
		{
			get { return false; }
		}
		public bool IsIndexed
		{
			get { return this is LiteMetaDataIndexerPropertyElement; }
		}
		/// <summary>
		/// A compiled property's accessors are not kept as separate elements.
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
