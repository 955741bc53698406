using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Common.Collections {
	/// <summary>
	/// Enumerates the elements of one element type below a scope, in document order; with
	/// recursive false only the direct children are looked at.
	/// </summary>
	public class ElementEnumerable : IEnumerable {
		IElement _Scope;
		LanguageElementType _ElementType;
		bool _Recursive;

		public ElementEnumerable(IElement scope, LanguageElementType elementType, bool recursive) {
			_Scope = scope;
			_ElementType = elementType;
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
				if (element.ElementType == _ElementType)
					result.Add(element);
				if (_Recursive)
					Collect(element.Children, result);
			}
		}
	}
}
