using System.Runtime.CompilerServices;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Activates a generic declaration reached through an expression whose type arguments are
	/// known: those of a type reference, or for a method the types of the arguments its type
	/// parameters are declared for. The activated element is a copy of the declaration standing
	/// beside it, its GenericTemplate the declaration and each type parameter's ActivatedType the
	/// bound argument, which the member types naming that parameter resolve to. Non-generic,
	/// activated and unbound elements pass through unchanged.
	/// </summary>
	public static class GenericElementActivator {
		// What an activated element was made from and what its type parameters are bound to; an
		// entry lives as long as the activated element.
		static readonly ConditionalWeakTable<IGenericElement, IGenericElement> s_Templates = new ConditionalWeakTable<IGenericElement, IGenericElement>();
		static readonly ConditionalWeakTable<ITypeParameter, ITypeReferenceExpression> s_ActivatedTypes = new ConditionalWeakTable<ITypeParameter, ITypeReferenceExpression>();

		public static IElement ActivateGenericElementIfNeeded(SourceTreeResolver resolver, IElement element, IExpression expression) {
			return ActivateGenericElementIfNeeded(resolver, element, expression, ArgumentsHelper.GetArguments(expression as IMethodReferenceExpression));
		}
		static IElement ActivateGenericElementIfNeeded(SourceTreeResolver resolver, IElement element, IExpression expression, IExpressionCollection arguments) {
			IElement result = ActivateGenericElementIfNeeded(element, expression);
			IMethodElement method = element as IMethodElement;
			if (result != element || method == null || arguments == null)
				return result;
			return ActivateGenericElementIfNeeded(element, InferTypeArguments(resolver, method, arguments));
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expression) {
			ITypeReferenceExpression reference = expression as ITypeReferenceExpression;
			return reference == null ? element : ActivateGenericElementIfNeeded(element, reference.TypeArguments);
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollection typeArguments) {
			IGenericElement generic = element as IGenericElement;
			if (generic == null || generic.IsActivatedGeneric || !generic.IsGeneric || typeArguments == null || typeArguments.Count != generic.TypeParameters.Count)
				return element;
			IAssemblyModel model = element.AssemblyModel;
			if (model != null)
				model.CompleteElementIfNeeded(element);
			IGenericElement result = (IGenericElement)Copy(element, element.Parent);
			s_Templates.Add(result, generic);
			ITypeParameterCollection typeParameters = result.TypeParameters;
			for (int i = 0; i < typeParameters.Count; i++)
				s_ActivatedTypes.Add(typeParameters[i], typeArguments[i]);
			return result;
		}
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IExpression expression) {
			return ActivateGenericElements(resolver, elements, expression, ArgumentsHelper.GetArguments(expression as IMethodReferenceExpression));
		}
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IExpression expression, IExpressionCollection arguments) {
			if (elements == null)
				return null;
			IElementCollection result = new IElementCollection();
			foreach (IElement element in elements)
				result.Add(ActivateGenericElementIfNeeded(resolver, element, expression, arguments));
			return result;
		}
		/// <summary>
		/// The members of an activated delegate that do not stand under it are copied under it,
		/// so their types resolve to its bound type arguments.
		/// </summary>
		public static IElementCollection ActivateDelegateMembersIfNeeded(IDelegateElement delegateElement, IElementCollection members) {
			if (delegateElement == null || members == null || !delegateElement.IsActivatedGeneric)
				return members;
			IElementCollection result = new IElementCollection();
			foreach (IElement member in members)
				result.Add(member.Parent == delegateElement ? member : Copy(member, delegateElement));
			return result;
		}
		/// <summary>
		/// For each type parameter, the type of the argument given for the first parameter
		/// declared with it (arguments matched to parameters as ArgumentsHelper matches them).
		/// </summary>
		static ITypeReferenceExpressionCollection InferTypeArguments(SourceTreeResolver resolver, IMethodElement method, IExpressionCollection arguments) {
			IGenericElement generic = method as IGenericElement;
			ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
			if (generic == null || !generic.IsGeneric)
				return result;
			IParameterElementCollection parameters = method.Parameters;
			foreach (ITypeParameter typeParameter in generic.TypeParameters)
				for (int i = 0; i < parameters.Count; i++) {
					ITypeReferenceExpression type = parameters[i].Type;
					if (type == null || !type.IsTypeParameter(generic) || type.Name != typeParameter.Name)
						continue;
					IElement argumentType = resolver.ResolveExpression(ArgumentsHelper.GetArgument(arguments, i, parameters[i], true));
					if (argumentType != null)
						result.Add(LiteModelUtils.CreateTypeReferenceExpression(argumentType));
					break;
				}
			return result;
		}
		static IElement Copy(IElement element, IElement parent) {
			LanguageElement source = element as LanguageElement;
			if (source != null) {
				LanguageElement sourceCopy = source.Clone();
				sourceCopy.SetParent(parent as LanguageElement);
				return sourceCopy;
			}
			LiteElement copy = ((LiteElement)element).Clone();
			copy.SetParent(parent);
			return copy;
		}
		internal static IGenericElement GetGenericTemplate(IGenericElement element) {
			IGenericElement template;
			return s_Templates.TryGetValue(element, out template) ? template : null;
		}
		internal static ITypeReferenceExpression GetActivatedType(ITypeParameter typeParameter) {
			ITypeReferenceExpression type;
			return s_ActivatedTypes.TryGetValue(typeParameter, out type) ? type : null;
		}
	}
}
