/*
 * Exposes the namespace's types through TypeElementCollection.FromChildren, computed again on each
 * read.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public partial class Namespace {
		public ITypeElementCollection Types {
			get { return TypeElementCollection.FromChildren(this); }
		}
	}
}
