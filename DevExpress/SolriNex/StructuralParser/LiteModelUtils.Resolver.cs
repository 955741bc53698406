using System;
using System.Collections;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	// Name matching and lookups over element trees that the resolver builds on.
	static partial class LiteModelUtils
	{
		#region Names
		/// <summary>
		/// The name an element is looked up by (its own name, "@" marks dropped).
		/// </summary>
		public static string GetSignaturePart(IElement element)
		{
			return element == null ? null : SourceModelUtils.CleanUpName(element.Name);
		}
		public static string GetSignaturePart(IElement element, bool includeTypeArguments, bool includeQualifier)
		{
			string name = GetSignaturePart(element);
			if (!includeTypeArguments)
				name = StripTypeArguments(name);
			IMemberElement member = element as IMemberElement;
			if (includeQualifier && member != null && member.NameQualifier != null)
				name = GetSignaturePart(member.NameQualifier) + "." + name;
			return name;
		}
		public static string GetSignaturePart(IExpression expression, bool includeTypeArguments)
		{
			return GetSignaturePart(expression, includeTypeArguments, false);
		}
		/// <summary>
		/// "List&lt;int&gt;" for a generic reference, the plain signature otherwise.
		/// </summary>
		public static string GetSignatureWithTypeArguments(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return null;
			ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
			if (arguments == null || arguments.Count == 0)
				return typeRef.FullSignature;
			StringBuilder result = new StringBuilder(StripTypeArguments(typeRef.FullSignature)).Append('<');
			for (int i = 0; i < arguments.Count; i++)
				result.Append(i > 0 ? "," : string.Empty).Append(GetSignatureWithTypeArguments(arguments[i]));
			return result.Append('>').ToString();
		}
		public static bool SignatureContainsTypeArguments(string signature)
		{
			return signature != null && signature.IndexOf('<') >= 0;
		}
		/// <summary>
		/// True when a type the reference is qualified by is generic ("Outer&lt;T&gt;.Inner").
		/// </summary>
		public static bool HasGenericOuterClasses(ITypeReferenceExpression typeRef)
		{
			for (ITypeReferenceExpression outer = typeRef == null ? null : typeRef.BaseType; outer != null; outer = outer.BaseType)
				if (outer.IsGeneric)
					return true;
			return false;
		}
		/// <summary>
		/// True for a name with type arguments or an arity mark ("List&lt;int&gt;", "List`1").
		/// </summary>
		public static bool HasGenericNameSeparator(string name)
		{
			return name != null && (name.IndexOf('<') >= 0 || name.IndexOf('`') >= 0);
		}
		static string StripTypeArguments(string name)
		{
			if (name == null)
				return null;
			int index = name.IndexOfAny(new char[] { '<', '`' });
			return index < 0 ? name : name.Substring(0, index);
		}
		public static bool NamesMatch(string first, string second, bool caseSensitive)
		{
			if (first == null || second == null)
				return false;
			return String.Compare(first, second, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
		}
		public static bool NamesMatch(IElement element, string name, bool caseSensitive)
		{
			return NamesMatch(GetSignaturePart(element), name, caseSensitive);
		}
		/// <summary>
		/// Without useTypeArguments the type arguments or arity of both names are left out, so
		/// "List" matches "List&lt;T&gt;".
		/// </summary>
		public static bool NamesMatch(IElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			string elementName = GetSignaturePart(element);
			if (!useTypeArguments)
			{
				elementName = StripTypeArguments(elementName);
				name = StripTypeArguments(name);
			}
			return NamesMatch(elementName, name, caseSensitive);
		}
		public static bool NamesMatch(IElement element, string name)
		{
			return NamesMatch(element, name, IsCaseSensitive(element));
		}
		public static bool NamesMatch(IElement element, IElement other)
		{
			return NamesMatch(element, GetSignaturePart(other));
		}
		public static string GetSimpleName(IProjectElement project, IElement element)
		{
			string name = GetSignaturePart(element);
			if (name == null)
				return null;
			int index = name.LastIndexOf('.');
			return index < 0 ? name : name.Substring(index + 1);
		}
		#endregion

		#region Element kinds
		public static bool IsTypeDeclaration(IElement element)
		{
			return element is ITypeElement && !(element is ITypeReferenceExpression);
		}
		public static bool IsNamespace(IElement element)
		{
			return ElementFilters.IsNamespace(element);
		}
		public static bool IsStaticMember(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			return member != null && member.IsStatic;
		}
		public static bool IsEnumElement(IElement element)
		{
			return element is IEnumElement;
		}
		public static bool IsCaseSensitive(IElement element)
		{
			ILanguageService languageService = ParserServices.LanguageService;
			return languageService == null || languageService.IsLanguageCaseSensitive(element);
		}
		#endregion

		#region Lookups
		public static IElementCollection FindElements(ICollection elements, string name)
		{
			bool caseSensitive = true;
			if (elements != null)
				foreach (IElement element in elements)
				{
					caseSensitive = IsCaseSensitive(element);
					break;
				}
			return FindElements(elements, name, caseSensitive, HasGenericNameSeparator(name));
		}
		public static IElementCollection FindElements(IElementCollection elements, string name, bool caseSensitive)
		{
			return FindElements(elements, name, caseSensitive, HasGenericNameSeparator(name));
		}
		public static IElementCollection FindElements(IEnumerable elements, string name, bool caseSensitive, bool useTypeArguments)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null || name == null)
				return result;
			foreach (IElement element in elements)
				if (element != null && NamesMatch(element, name, caseSensitive, useTypeArguments))
					result.Add(element);
			return result;
		}
		public static IElement FindElement(IElementCollection elements, string name, bool caseSensitive)
		{
			IElementCollection found = FindElements(elements, name, caseSensitive);
			return found.Count > 0 ? found[0] : null;
		}
		public static ICollection GetMembers(ITypeElement type)
		{
			return type == null ? new MemberElementCollection() : type.Members;
		}
		public static IElementCollection FindMembers(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			return type == null ? null : FindElements(type.Members, name, caseSensitive, useTypeArguments);
		}
		/// <summary>
		/// The members with the name that the filter passes; with searchInBaseTypes the base types
		/// are searched as well, the type's own members first.
		/// </summary>
		public static IMemberElementCollection FindMembers(SourceTreeResolver resolver, ITypeElement type, string name, ElementFilterBase filter, bool searchInBaseTypes)
		{
			MemberElementCollection result = new MemberElementCollection();
			if (type == null || name == null)
				return result;
			ArrayList types = new ArrayList();
			types.Add(type);
			if (searchInBaseTypes && resolver != null)
			{
				ITypeElement[] bases = resolver.ResolveAllBaseTypes(type);
				if (bases != null)
					types.AddRange(bases);
			}
			bool caseSensitive = IsCaseSensitive(type);
			foreach (ITypeElement current in types)
				if (current != null)
					foreach (IElement member in FindElements(current.Members, name, caseSensitive, HasGenericNameSeparator(name)))
						if (filter == null || filter.Apply(member))
							result.Add((IMemberElement)member);
			return result;
		}
		public static IElementCollection FindFields(ITypeElement type, string name, bool caseSensitive, bool useTypeArguments)
		{
			IElementCollection result = new IElementCollection();
			if (type == null)
				return result;
			foreach (IElement member in FindElements(type.Members, name, caseSensitive, useTypeArguments))
				if (member is IBaseVariable)
					result.Add(member);
			return result;
		}
		/// <summary>
		/// A type or namespace with the name among the children of scope. With searchAllParts, the
		/// other declarations of the same namespace under the same parent are searched too.
		/// </summary>
		public static IElement FindTypeOrNamespace(IElement scope, string name, bool searchAllParts, bool caseSensitive)
		{
			if (scope == null || string.IsNullOrEmpty(name))
				return null;
			IElement result = FindTypeOrNamespaceIn(scope, name, caseSensitive);
			if (result != null || !searchAllParts || !IsNamespace(scope) || scope.Parent == null)
				return result;
			foreach (IElement part in scope.Parent.Children)
				if (part != scope && IsNamespace(part) && NamesMatch(part.Name, scope.Name, caseSensitive))
				{
					result = FindTypeOrNamespaceIn(part, name, caseSensitive);
					if (result != null)
						return result;
				}
			return null;
		}
		static IElement FindTypeOrNamespaceIn(IElement scope, string name, bool caseSensitive)
		{
			bool useTypeArguments = HasGenericNameSeparator(name);
			foreach (IElement child in scope.Children)
				if ((IsTypeDeclaration(child) || IsNamespace(child)) && NamesMatch(child, name, caseSensitive, useTypeArguments))
					return child;
			return null;
		}
		public static IElement FindTypeOrNamespaceInParents(INamespaceElement scope, string name, bool caseSensitive)
		{
			for (IElement current = scope; current != null; current = current.Parent)
			{
				IElement result = FindTypeOrNamespace(current, name, true, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// Walks a dotted full name down from the file: namespaces (whose names may be dotted
		/// themselves) and then types.
		/// </summary>
		public static IElement FindTypeOrNamespaceByLocation(ISourceFile file, string fullName, bool caseSensitive)
		{
			if (file == null || string.IsNullOrEmpty(fullName))
				return null;
			return FindByParts(file, fullName.Split('.'), 0, caseSensitive);
		}
		static IElement FindByParts(IElement scope, string[] parts, int index, bool caseSensitive)
		{
			if (index == parts.Length)
				return scope;
			foreach (IElement child in scope.Children)
			{
				if (!IsTypeDeclaration(child) && !IsNamespace(child))
					continue;
				string[] childParts = (child.Name ?? string.Empty).Split('.');
				if (index + childParts.Length > parts.Length)
					continue;
				bool matches = true;
				for (int i = 0; i < childParts.Length && matches; i++)
					matches = NamesMatch(childParts[i], parts[index + i], caseSensitive);
				if (!matches)
					continue;
				IElement result = FindByParts(child, parts, index + childParts.Length, caseSensitive);
				if (result != null)
					return result;
			}
			return null;
		}
		/// <summary>
		/// The local variable or parameter named name that is visible at start: declared before it
		/// in an enclosing block, or a parameter of an enclosing method. The search stops at the
		/// enclosing type; fields are not locals.
		/// </summary>
		public static IElement FindLocalDeclaration(IElement start, string name, SiblingHelper siblingHelper)
		{
			if (start == null || string.IsNullOrEmpty(name))
				return null;
			bool caseSensitive = IsCaseSensitive(start);
			for (IElement current = start; current.Parent != null && !IsTypeDeclaration(current.Parent); current = current.Parent)
			{
				IElementCollection siblings = siblingHelper != null ? siblingHelper.GetPreviousSiblings(current) : GetPreviousSiblings(current);
				foreach (IElement sibling in siblings)
				{
					if (sibling is IBaseVariable && !(sibling is ITypeElement) && NamesMatch(sibling, name, caseSensitive))
						return sibling;
				}
			}
			return null;
		}
		static IElementCollection GetPreviousSiblings(IElement element)
		{
			IElementCollection result = new IElementCollection();
			IElementCollection children = element.Parent.Children;
			int index = -1;
			for (int i = 0; i < children.Count; i++)
				if (children[i] == element)
				{
					index = i;
					break;
				}
			for (int i = index - 1; i >= 0; i--)
				result.Add(children[i]);
			return result;
		}
		/// <summary>
		/// The field of the element's enclosing type that has the element's name.
		/// </summary>
		public static IElement FindFieldDeclaration(IElement element)
		{
			ITypeElement type = element == null ? null : element.ParentType;
			if (type == null)
				return null;
			IElementCollection fields = FindFields(type, GetSignaturePart(element), IsCaseSensitive(element), false);
			return fields.Count > 0 ? fields[0] : null;
		}
		/// <summary>
		/// The copy of a method in the last parsed snapshot of its file. This model keeps no
		/// separate snapshots, so the method is its own snapshot.
		/// </summary>
		public static IElement FindElementInSnapshotStructure(IMethodElement method)
		{
			return method;
		}
		/// <summary>
		/// No resolving cache is shared between resolvers; each uses the one set on it.
		/// </summary>
		public static IResolvingCache GetResolvingCache()
		{
			return null;
		}
		#endregion

		#region Declarations
		public static bool DeclarationsMatch(SourceTreeResolver resolver, IElement first, IElement second)
		{
			if (first == null || second == null)
				return first == second;
			if (first == second)
				return true;
			IMemberElement firstMember = first as IMemberElement;
			IMemberElement secondMember = second as IMemberElement;
			if (firstMember == null || secondMember == null)
				return false;
			return DeclarationsMatch(resolver, firstMember, secondMember, false);
		}
		/// <summary>
		/// The same element, or two declarations of the same member: equal full names and, for
		/// members with parameters, matching signatures.
		/// </summary>
		public static bool DeclarationsMatch(SourceTreeResolver resolver, IMemberElement first, IMemberElement second, bool ignoreInterfaceName)
		{
			if (first == null || second == null)
				return false;
			if (first == second)
				return true;
			if (first.FullName != second.FullName)
				return false;
			IWithParameters firstWithParameters = first as IWithParameters;
			IWithParameters secondWithParameters = second as IWithParameters;
			if (firstWithParameters == null || secondWithParameters == null)
				return firstWithParameters == secondWithParameters;
			return SignatureHelper.SignaturesMatch(resolver, firstWithParameters, secondWithParameters, ignoreInterfaceName);
		}
		#endregion

		#region Type references
		/// <summary>
		/// The declared type of a member, parameter or typed element as a reference, or null.
		/// </summary>
		public static ITypeReferenceExpression GetElementType(IElement element)
		{
			IHasType hasType = element as IHasType;
			if (hasType != null)
				return hasType.Type;
			IParameterElement parameter = element as IParameterElement;
			if (parameter != null)
				return parameter.Type;
			// A delegate's type is the return type of its Invoke.
			IDelegateElement delegateElement = element as IDelegateElement;
			if (delegateElement != null)
				return delegateElement.Type;
			IPropertyElement property = element as IPropertyElement;
			if (property != null)
				return property.Type;
			Member member = element as Member;
			if (member != null)
				return member.Type;
			LiteMetaDataTypedMemberElement metaDataMember = element as LiteMetaDataTypedMemberElement;
			if (metaDataMember != null)
				return metaDataMember.Type;
			return null;
		}
		/// <summary>
		/// The declared type name of an element ("int", "Base"), or null.
		/// </summary>
		public static string GetSimpleElementTypeName(IElement element)
		{
			Member member = element as Member;
			if (member != null)
				return member.MemberType;
			ITypeReferenceExpression type = GetElementType(element);
			return type == null ? null : type.FullSignature;
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type)
		{
			return CreateTypeReferenceExpression(type, true, true);
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool useFullName)
		{
			return CreateTypeReferenceExpression(type, useFullName, true);
		}
		/// <summary>
		/// A reference to a resolved type. Wrapped, it resolves to that very element; otherwise it
		/// is a reference by (full) name, resolved again where it is used.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool useFullName, bool wrap)
		{
			if (type == null)
				return null;
			if (type is ITypeReferenceExpression && !wrap)
				return (ITypeReferenceExpression)type;
			LiteTypeReferenceExpression reference = new LiteTypeReferenceExpression(useFullName ? type.FullName : type.Name);
			if (!wrap)
				return reference;
			LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(reference);
			wrapper.ResolvedType = type;
			return wrapper;
		}
		/// <summary>
		/// A reference by name placed in the scope of an expression, so it resolves from there.
		/// </summary>
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IExpression context, string name, bool useFullName, bool wrap)
		{
			LiteTypeReferenceExpression reference = new LiteTypeReferenceExpression(name);
			reference.SetParent(context);
			return reference;
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(string fullName)
		{
			return fullName == null ? null : new LiteTypeReferenceExpression(fullName);
		}
		public static ITypeElement CreateArrayType(ITypeElement elementType, int rank)
		{
			if (elementType == null)
				return null;
			LiteArrayTypeElement result = new LiteArrayTypeElement(elementType, rank);
			result.Name = elementType.Name + "[" + new string(',', Math.Max(rank - 1, 0)) + "]";
			return result;
		}
		/// <summary>
		/// A type reference reduced to a lite reference by its full signature, so it no longer
		/// depends on the tree it was parsed in; other expressions are returned as they are.
		/// </summary>
		public static IElement ReduceToCommonType(IExpression expression)
		{
			ITypeReferenceExpression typeRef = expression as ITypeReferenceExpression;
			if (typeRef == null || typeRef is LiteTypeReferenceExpression)
				return expression;
			LiteTypeReferenceExpression result = new LiteTypeReferenceExpression(typeRef.FullSignature);
			result.SetParent(expression.Parent);
			return result;
		}
		#endregion
	}
}
