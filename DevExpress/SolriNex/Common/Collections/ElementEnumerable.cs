using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Common.Collections {
	/// <summary>
	/// Enumerates the elements of one element type (or of several, or that a filter passes) below
	/// a scope, in document order; with recursive false only the direct children are looked at.
	/// </summary>
	public class ElementEnumerable : IEnumerable {
		IElement _Scope;
		LanguageElementType[] _ElementTypes;
		IElementFilter _Filter;
		bool _Recursive;

		public ElementEnumerable(IElement scope, LanguageElementType elementType)
			: this(scope, elementType, true) {
		}
		public ElementEnumerable(IElement scope, LanguageElementType elementType, bool recursive)
			: this(scope, new LanguageElementType[] { elementType }, recursive) {
		}
		public ElementEnumerable(IElement scope, LanguageElementType[] elementTypes, bool recursive) {
			_Scope = scope;
			_ElementTypes = elementTypes;
			_Recursive = recursive;
		}
		public ElementEnumerable(IElement scope, IElementFilter filter, bool recursive) {
			_Scope = scope;
			_Filter = filter;
			_Recursive = recursive;
		}
		public IEnumerator GetEnumerator() {
			ArrayList result = new ArrayList();
			if (_Scope != null)
				Collect(_Scope.Children, result);
			return result.GetEnumerator();
		}
		void Collect(IElementCollection elements, ArrayList result) {
			if (elements == null)
				return;
			foreach (IElement element in elements) {
				if (element == null)
					continue;
				if (_Filter != null ? _Filter.Apply(element) : System.Array.IndexOf(_ElementTypes, element.ElementType) >= 0)
					result.Add(element);
				if (_Recursive)
					Collect(element.Children, result);
			}
		}
	}
}
