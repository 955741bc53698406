/*
 * Keeps the elements that a given type declaration declares, decided by TypeDeclaration.Declares.
 * It can also look through base classes, and it matches nothing without a scope.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class TypeElementsFilter: ElementFilterBase {
		TypeDeclaration _Scope;
		bool _SearchBaseClasses;
	
		public TypeElementsFilter(TypeDeclaration scope): this(scope, false) {
		}

		public TypeElementsFilter(TypeDeclaration scope, bool searchBaseClasses) {
			_Scope = scope;
			_SearchBaseClasses = searchBaseClasses;
		}
	
		/// <summary>
		/// The flag chosen at construction decides whether base classes count as declaring the
		/// element.
		/// </summary>
		public override bool Apply(IElement element) {
			if(_Scope == null || element == null)
				return false;
			else
				return _Scope.Declares(element, _SearchBaseClasses);
		}

		public override bool SkipChildren(IElement element) {
			return false;
		}

		/// <summary>
		/// Collects through ElementCollector with this filter, searching every element's children.
		/// </summary>
		public override IElementCollection Apply(IElementCollection elements) {
			return ElementCollector.CollectElements(elements, this);
		}
		
		public TypeDeclaration Scope {
			get {return _Scope;}
		}
	}
}
