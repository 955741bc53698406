/*
 * Holds filter instances that are created once and shared, together with static predicates that
 * classify an element by its interfaces and ElementType. The predicates build on each other.
 * IsTypeOrNamespace combines IsType and IsNamespace, IsMember and IsField exclude whatever IsLocal
 * accepts, and the Field and Local filters wrap IsField and IsLocal.
 */
namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Shared filter instances and element-kind tests used while resolving.
	/// </summary>
	public static class ElementFilters {
		/// <summary>
		/// Each filter is a single static instance reused by every caller.
		/// </summary>
		public static readonly ElementFilterBase Type = new TypeDeclarationFilter();
		public static readonly ElementFilterBase Method = new MethodFilter();
		public static readonly ElementFilterBase Property = new PropertyFilter();
		public static readonly ElementFilterBase Field = new PredicateElementFilter(IsField);
		public static readonly ElementFilterBase Local = new PredicateElementFilter(IsLocal);
		public static readonly ElementFilterBase PublicParameterLessMethod = new PublicParameterLessMethodFilter();

		public static bool IsNamespace(IElement element) {
			// An element counts as a namespace by its interface or by its ElementType alone.
			return element is INamespaceElement || (element != null && element.ElementType == LanguageElementType.Namespace);
		}
		public static bool IsType(IElement element) {
			// Type references that also implement ITypeElement are excluded, so only declarations
			// count as types.
			return element is ITypeElement && !(element is ITypeReferenceExpression);
		}
		public static bool IsTypeOrNamespace(IElement element) {
			return IsType(element) || IsNamespace(element);
		}
		public static bool IsMember(IElement element) {
			// Types and locals are excluded even when they pass the IMemberElement test.
			return element is IMemberElement && !(element is ITypeElement) && !IsLocal(element);
		}
		public static bool IsMethod(IElement element) {
			return element is IMethodElement;
		}
		public static bool IsConstructor(IElement element) {
			IMethodElement method = element as IMethodElement;
			return method != null && method.IsConstructor;
		}
		/// <summary>
		/// A local variable (not a parameter).
		/// </summary>
		public static bool IsLocal(IElement element) {
			IBaseVariable variable = element as IBaseVariable;
			// Parameters are never locals, whatever their visibility.
			if (variable == null || element is IParameterElement)
				return false;
			// A variable is local when its visibility is Local or it is an ILocalDeclaration.
			return variable.Visibility == MemberVisibility.Local || element is ILocalDeclaration;
		}
		/// <summary>
		/// A variable declared by a type or namespace: neither a local nor a parameter.
		/// </summary>
		public static bool IsField(IElement element) {
			// An IFieldElement always counts; any other variable counts when it is neither a
			// parameter nor a local.
			return element is IFieldElement || (element is IBaseVariable && !(element is IParameterElement) && !IsLocal(element));
		}
		public static bool IsExternMember(IElement element) {
			return element != null && element.ElementType == LanguageElementType.ExternMarker;
		}
	}
}
