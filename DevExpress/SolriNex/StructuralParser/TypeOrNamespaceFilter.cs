/*
 * Accepts any element that the type-declaration filter or the namespace filter accepts. It skips
 * children when either filter would, and both skip members.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class TypeOrNamespaceFilter : ElementFilterBase {
		TypeDeclarationFilter _TypeFilter;
		NamespaceFilter _NamespaceFilter;

		public TypeOrNamespaceFilter() {
			_TypeFilter = new TypeDeclarationFilter();
			_NamespaceFilter = new NamespaceFilter();
		}

		public override bool Apply(IElement element) {
			if(element == null)
				return false;
			return (_TypeFilter.Apply(element) || (_NamespaceFilter.Apply(element)));
		}

		public override bool SkipChildren(IElement element) {
			return _TypeFilter.SkipChildren(element) ||
				_NamespaceFilter.SkipChildren(element);
		}
	}

}
