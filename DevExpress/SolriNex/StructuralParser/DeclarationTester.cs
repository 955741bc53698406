namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Checks that a declaration found for a reference can really be the one it names.
	/// </summary>
	public static class DeclarationTester {
		/// <summary>
		/// A local is visible to a reference that lies inside the local's scope (its parent) and,
		/// within the same scope, after the declaration starts.
		/// </summary>
		public static bool IsSuitableForLocalReference(IElement declaration, IElement reference) {
			if (declaration == null || reference == null)
				return false;
			IElement scope = declaration.Parent;
			if (scope == null || !reference.IsParentedBy(scope))
				return false;
			SourceRange declarationRange = declaration.FirstRange;
			SourceRange referenceRange = reference.FirstRange;
			if (declarationRange.IsEmpty || referenceRange.IsEmpty)
				return true;
			return declarationRange.Start.CompareTo(referenceRange.Start) <= 0;
		}
		/// <summary>
		/// An element can stand as its own declaration when it declares something: a type,
		/// namespace, member or variable with a name.
		/// </summary>
		public static bool DeclarationIsValid(IElement element) {
			if (element == null || string.IsNullOrEmpty(element.Name))
				return false;
			return element is IMemberElement || ElementFilters.IsTypeOrNamespace(element);
		}
	}
}
