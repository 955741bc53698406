/*
 * Gives the namespace's types, built again from its children on each call.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	partial class LiteMetaDataNamespaceElement
	{
		public ITypeElementCollection Types
		{
			get { return TypeElementCollection.FromChildren(this); }
		}
	}
}
