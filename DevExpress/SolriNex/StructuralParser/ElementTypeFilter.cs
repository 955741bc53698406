using System;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Passes the elements of one element type, or those implementing one interface.
	/// </summary>
	public class ElementTypeFilter : ElementFilterBase {
		LanguageElementType _ElementType;
		Type _Type;

		public ElementTypeFilter(LanguageElementType elementType) {
			_ElementType = elementType;
		}
		public ElementTypeFilter(Type type) {
			_Type = type;
		}
		public override bool Apply(IElement element) {
			if (element == null)
				return false;
			if (_Type != null)
				return _Type.IsInstanceOfType(element);
			return element.ElementType == _ElementType;
		}
	}
}
