using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	public partial class SourceTreeResolver : ISourceTreeResolver {
		#region SearchForDeclarations
		/// <summary>
		/// Tries each scope in a fixed priority order and returns at the first hit, so an earlier
		/// scope shadows every later one; returns null for a null start or a null or empty name,
		/// otherwise a collection that may be empty or, after the module-member steps, null.
		/// </summary>
		private IElementCollection SearchForDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
			if(start == null || name == null || name == string.Empty)
				return null;
			IElementCollection result = new IElementCollection();
			IElement element = null;
			
			// Only when start sits directly under a source file or namespace reference is the
			// alias/type/namespace lookup tried ahead of locals and members; elsewhere the same
			// lookup runs near the end of the chain.
			if(start.Parent is ISourceFile || start.Parent is INamespaceReference) {
				element = FindAliasOrTypeOrNamespace(start, name);
				if(element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
					result.Add(element);
					return result;
				}
			}
			// For base or this access the enclosing class is tried before its base class, and each
			// hit is returned alone.
			if(expr is IBaseReferenceExpression || expr is IThisReferenceExpression) {
				element = FindThisClass(start, name);
				if(element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
					result.Add(element);
					return result;
				}
				element = FindBaseClass(start, name);
				if(element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
					result.Add(element);
					return result;
				}
			}
			element = FindLocalVariable(start, name);
			// The element != start test keeps a local declaration from resolving to itself when
			// the search starts at that declaration.
			if(element != null && element != start) {
				GenericElementActivator.ActivateGenericElementIfNeeded(element, expr);
				result.Add(element);
				IVariableDeclarationStatement local = element as IVariableDeclarationStatement;
				// For an implicitly declared local, members of the same name are appended after
				// the local, so the caller receives the variable first and then those members.
				if(local != null && local.IsImplicit) {
					IElementCollection collection = FindAllMembers(start, expr, name);
					if(collection != null && collection.Count > 0)
						result.AddRange(collection);
				}
				return result;
			}
			element = FindInUsingDeclaration(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			element = FindTypeParameter(start, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			element = FindMasterDeclaration(expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			IElementCollection children = null;
			// The type to search is the expression itself when it is a type element; otherwise it
			// is the type enclosing start.
			bool canSearchMembers = CanSearchMembers(expr);
			if(canSearchMembers) {
				ITypeElement type = expr as ITypeElement;
				if(type == null)
					type = GetParentType(start);
				children = FindAllMembers(type, expr, name, isNamespace);
				IElement first = null;
				if(children != null && children.Count > 0) {
					first = children[0];
					// For a type reference, member results are kept only when the first one is a
					// type or namespace; a match such as a same-named method falls through to the
					// namespace searches instead.
					if(expr is ITypeReferenceExpression) {
						if(ElementFilters.IsTypeOrNamespace(first))
							return children;
					}
					else
						return children;
				}
			}
			// Namespace-level searches run only when not looking for a namespace: current
			// namespace, then parent namespaces, then parent-level using declarations, then the
			// default namespace.
			if(!isNamespace) {
				children = FindMembersInTheCurrentNamespace(start, name);
				if(children != null && children.Count > 0)
					return ActivateGenericElements(children, expr);
				children = FindMembersInParentNamespaces(start, name);
				if(children != null && children.Count > 0)
					return ActivateGenericElements(children, expr);
				element = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
				if(element != null) {
					element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
					result.Add(element);
					return result;
				}
				children = FindMembersInTheDefaultNamespace(start, name);
				if(children != null && children.Count > 0)
					return ActivateGenericElements(children, expr);
			}
			element = FindAliasOrTypeOrNamespace(start, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			element = FindInsideIncludedFiles(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			element = FindInFileLevelUsingDeclaration(start, expr, name);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
				result.Add(element);
				return result;
			}
			// Module members and imported types are searched only for non-namespace names outside
			// a name qualifier; result is reassigned here and may come back null.
			bool isNameQualifierSource = IsInsideNameQualifier(expr);
			if(!isNamespace && !isNameQualifierSource) {
				result = FindModuleMembersInParentNamespaces(start, name);
				if(result != null && result.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, result, expr);
				result = FindMembersInImportedTypes(start, expr, name);
				if(result != null && result.Count > 0)
					return result;
				result = FindModuleMembersInReferencedNamespaces(start, name);
				if(result != null && result.Count > 0)
					return GenericElementActivator.ActivateGenericElements(this, result, expr);
			}
			// Last fallback for names inside a query expression: the matching expression in the
			// query's translation is found by name range and resolved in its place.
			if(result == null || result.Count == 0) {
				if(expr == null)
					return result;
				IQueryExpression queryExpression = expr.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
				if(queryExpression == null)
					return result;
				IExpression translation = queryExpression.Translation;
				if(translation == null)
					return result;
				// An expression already inside the translation, or a match that is the same
				// expression under the same parent, returns the current result so the lookup does
				// not restart on the same expression.
				if(expr.IsParentedBy(translation))
					return result;
				IExpression queryExpr = FindChildByNameRange(translation, expr.FirstNameRange) as IExpression;
				if(queryExpr == null || (queryExpr == expr && queryExpr.Parent == expr.Parent))
					return result;
				return FindDeclarationForExpression(queryExpr);
			}
			return result;
		}
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name) {
			return FindDeclarations(start, expr, name, false);
		}
		/// <summary>
		/// The lock serializes searches and cache access on this resolver; the cache is used only
		/// when expr is null, because the search branches on expr and activates generics against
		/// it, so results with an expression depend on more than start and name.
		/// </summary>
		private IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
			lock(this) {
				if(expr != null)
					return SearchForDeclarations(start, expr, name, isNamespace);
				if(_DeclarationsCache != null) {
					IProjectElement project = GetProject(start);
					// Case is ignored only when a project is found and reports itself
					// case-insensitive; with no project the cache lookup is case-sensitive.
					bool ignoreCase = project != null && !project.IsCaseSensitive(start);
					IElementCollection result;
					if(_DeclarationsCache.GetDeclarations(start, name, ignoreCase, out result))
						return result;
					result = SearchForDeclarations(start, expr, name, isNamespace);
					// Null or empty results are stored as well, so a failed search for the same
					// start and name is answered from the cache.
					_DeclarationsCache.PutDeclarations(start, name, result);
					return result;
				}
				return SearchForDeclarations(start, expr, name, isNamespace);
			}
		}
		#endregion

		/// <summary>
		/// Unwraps a type reference: one with an element type (array or pointer) resolves to that
		/// element type, a nullable one goes through ResolveNullable, and anything else, including
		/// a non-reference, is returned unchanged.
		/// </summary>
		private IElement ResolveTypeReferenceElementType(IElement type) {
			if(type == null)
				return null;
			ITypeReferenceExpression reference = type as ITypeReferenceExpression;
			if(reference == null)
				return type;
			if(reference.HasElementType) {
				ITypeReferenceExpression elementType = reference.GetElementType();
				return ResolveElementType(elementType);
			}
			if(reference.IsNullable)
				return ResolveNullable(reference);
			return type;
		}
		/// <summary>
		/// True only for Basic and only when name equals "new" ignoring case; an expression whose
		/// own name is the bracketed form, such as "[New]" for name "New", is an escaped identifier
		/// and returns false.
		/// </summary>
		private bool IsConstructorReference(IExpression expression, string name) {
			if((name == null) || (name.Length == 0))
				return false;
			ILanguageService service = ParserServices.LanguageService;
			if(!service.IsBasic)
				return false;
			string keyword = this.GetKeywordIdName(name);
			string expressionName = this.GetExpressionName(expression);
			if(string.Compare(expressionName, keyword, true) == 0)
				return false;
			return (string.Compare(name, "new", true) == 0);
		}
		/// <summary>
		/// Never returns null; a missing expression or name gives an empty string.
		/// </summary>
		private string GetExpressionName(IExpression expression) {
			if(expression == null)
				return string.Empty;
			if(string.IsNullOrEmpty(expression.Name))
				return string.Empty;
			return expression.Name;
		}
		private string GetKeywordIdName(string name) {
			return string.Format("[{0}]", name);
		}
		/// <summary>
		/// Searches only the base types of the given type, not its own constructors;
		/// FindDeclarationsInContext calls this when the type itself declares no constructors.
		/// </summary>
		private IElement GetDefaultConstructor(IElement type) {
			if(type == null)
				return null;
			ITypeElement typeElement = this.GetElementType(type);
			if(typeElement == null)
				return null;
			System.Collections.Hashtable checkedTypes = new System.Collections.Hashtable();
			return this.GetBaseDefaultConstructor(checkedTypes, typeElement);
		}
		/// <summary>
		/// Depth first: for each base type its own constructors are checked, then its ancestors,
		/// before the next base type; checkedTypes stops revisits and cycles in the base-type
		/// graph.
		/// </summary>
		private IElement GetBaseDefaultConstructor(Hashtable checkedTypes, ITypeElement type) {
			if(type == null)
				return null;
			if(checkedTypes.Contains(type))
				return null;
			checkedTypes.Add(type, type);
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if(baseTypes == null)
				return null;
			foreach(ITypeElement baseType in baseTypes){
				IElementCollection constructors = GetConstructorsFromType(baseType);
				IElement found = GetDefaultConstructor(constructors);
				if(found != null)
					return found;
				found = GetBaseDefaultConstructor(checkedTypes, baseType);
				if(found != null)
					return found;
			}
			return null;
		}
		/// <summary>
		/// Parameterless means a constructor implementing IWithParameters whose Parameters is null
		/// or empty; a constructor without IWithParameters is not counted.
		/// </summary>
		private bool IsDefaultConstructor(IElement element) {
			if(element == null)
				return false;
			if(!ElementFilters.IsConstructor(element))
				return false;
			IWithParameters withParameters = element as IWithParameters;
			return ((withParameters != null) && ((withParameters.Parameters == null) || (withParameters.Parameters.Count == 0)));
		}
		/// <summary>
		/// Returns the first parameterless constructor in collection order, or null.
		/// </summary>
		private IElement GetDefaultConstructor(IElementCollection constructors) {
			if(constructors == null)
				return null;
			foreach(IElement constructor in constructors) {
				if(this.IsDefaultConstructor(constructor))
					return constructor;
			}
			return null;
		}
		
		#region FindDeclarationsInContext
		/// <summary>
		/// Always returns a collection for a null context, but later branches can return null from
		/// FindNamespaceGlobals or the final collection.
		/// </summary>
		private IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name) {
			IElementCollection collection = new IElementCollection();
			if(context == null)
				return collection;
			CompleteElementIfNeeded(context);
			// Namespace context: tries a type or namespace among the namespace's children, then a
			// full-name lookup, then module members, then namespace globals.
			if(context is INamespaceElement) {
				INamespaceElement ns = (INamespaceElement)context;
				bool isLangCaseSensitive = IsLanguageCaseSensitive(expr);
				IElement type = LiteModelUtils.FindTypeOrNamespace(ns, name, false, isLangCaseSensitive);
				if(type != null) {
					CompleteElementIfNeeded(type);
					type = GenericElementActivator.ActivateGenericElementIfNeeded(this, type, expr);
					collection.Add(type);
					return collection;
				}
				// The full-name lookup is limited to the expression's project when an expression
				// exists.
				if(expr != null)
					type = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr), expr.Project);
				else
					type = FindElementByFullName(context, GetFullName(context.FullName, name), IsLanguageCaseSensitive(expr));
				if(type != null) {
					collection.Add(type);
					return collection;
				}
				// A non-null but empty module result also ends this branch, so namespace globals
				// are searched only when FindModuleMembers returns null.
				IElementCollection foundOnModule = FindModuleMembers(context, name, isLangCaseSensitive);
				if(foundOnModule != null) {
					collection.AddRange(foundOnModule);
					return collection;
				}
				collection = FindNamespaceGlobals(ns.Children, name);
				if(collection != null)
					CompleteElementsIfNeeded((IElement[])collection.ToArray(typeof(IElement)));
				return collection;
			}
			// Any other context is first resolved to its type and then unwrapped from array,
			// pointer or nullable references before member lookup.
			IElement resolvedContext = ResolveElementType(context);
			if(resolvedContext == null)
				return collection;
			resolvedContext = ResolveTypeReferenceElementType(resolvedContext);
			// Basic constructor call: arguments come only from a method reference; with no
			// arguments and no declared constructors, the first parameterless constructor up the
			// base types is returned alone, otherwise constructors are filtered by the arguments.
			if(expr is IReferenceExpression && IsConstructorReference(expr, name)) {
				IExpressionCollection arguments = null;
				IMethodReferenceExpression method = expr as IMethodReferenceExpression;
				if(method != null)
					arguments = GetArguments(method);
				IElementCollection elements = GetConstructorsFromType(resolvedContext);
				if(arguments == null || arguments.Count == 0) {
					if(elements == null || elements.Count == 0) {
						IElement defaultConstructor = GetDefaultConstructor(resolvedContext);
						if(defaultConstructor != null)
							return new IElementCollection() { defaultConstructor };
					}
				}
				return FilterMembers(elements, arguments);
			}
			// Member lookup order is the current type, then its hierarchy; the first non-empty
			// result wins.
			IElementCollection result = FindMembersInTheCurrentType(resolvedContext, expr, name);
			if(result != null && result.Count > 0)
				return result;
			result = FindMembersInHierarchy(resolvedContext, expr, name);
			if(result != null && result.Count > 0)
				return result;
			// Interfaces also see members of the type ResolveSystemObject returns, since those are
			// not reached through the interface hierarchy.
			if(resolvedContext is IInterfaceElement) {
				ITypeElement objectType = ResolveSystemObject(expr);
				collection = FindMembersInTheCurrentType(objectType, expr, name);
				if(collection != null && collection.Count > 0)
					return collection;
			}
			// collection is still the empty starting collection here unless the interface step
			// replaced it, so this Forms-property fallback runs whenever nothing was found.
			if(collection == null || collection.Count == 0) {
				collection = MyFormsResolver.ResolveMyFormsProperty(this, resolvedContext, name);
				if(collection != null && collection.Count > 0)
					return collection;
			}
			if(collection != null)
				CompleteElementsIfNeeded((IElement[])collection.ToArray(typeof(IElement)));
			return collection;
		}
		/// <summary>
		/// Results of every context are concatenated in order without removing duplicates; an empty
		/// name or no contexts gives an empty collection.
		/// </summary>
		private IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name) {
			IElementCollection result = new IElementCollection();
			if(name == string.Empty || contexts == null || contexts.Count == 0)
				return result;
			for(int i = 0; i < contexts.Count; i++) {
				IElementCollection current = FindDeclarationsInContext(contexts[i], expr, name);
				if(current != null)
					result.AddRange(current);
			}
			return result;
		}
		private bool IsAliasImport(IExpression expression) {
			if(expression == null)
				return false;
			IElement parent = expression.Parent;
			if(parent == null)
				return false;
			// Checks both the element-type tag and the interface, so a parent matching either way
			// counts as a namespace reference.
			return parent.ElementType == LanguageElementType.NamespaceReference || parent is INamespaceReference;
		}
		/// <summary>
		/// Only array type references map to the system array type; everything else returns null.
		/// </summary>
		private IElement ResolveSystemArrayType(IExpression expression) {
			if(!(expression is ITypeReferenceExpression))
				return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if(!reference.IsArrayType)
				return null;
			return ResolveSystemArray(reference);
		}
		/// <summary>
		/// Builds an array type over source with the rank of the reference, e.g. a rank-2 reference
		/// gives a two-dimensional array of source.
		/// </summary>
		private IElement ResolveArrayTypeElement(ITypeElement source, IExpression expression) {
			if(source == null)
				return null;
			if(!(expression is ITypeReferenceExpression))
				return null;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)expression;
			if(!reference.IsArrayType)
				return null;
			return LiteModelUtils.CreateArrayType(source, reference.Rank);
		}
		/// <summary>
		/// Any type reference whose kind is neither the enum's default value nor Array counts as a
		/// complex pointer.
		/// </summary>
		private bool IsComplexPointer(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.TypeReferenceType != default(TypeReferenceType) && reference.TypeReferenceType != TypeReferenceType.Array;
		}
		private bool IsArray(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.TypeReferenceType == TypeReferenceType.Array;
		}
		private bool IsNullable(IElement element) {
			if(element == null || !(element is ITypeReferenceExpression))
				return false;
			ITypeReferenceExpression reference = (ITypeReferenceExpression)element;
			return reference.IsNullable;
		}
		private IElement ResolveSource(IExpression source) {
			if(source == null)
				return null;

			return ResolveExpression(source);
		}
		/// <summary>
		/// A global alias looks the expression's signature up by full name; otherwise the alias
		/// must name an extern alias declaration whose assembly reference is searched. Null is
		/// returned on any miss, not an empty collection.
		/// </summary>
		private IElementCollection FindExpressionDeclarationInAlias(IQualifiedAliasExpression alias, IExpression expression) {
			if(alias == null || expression == null)
				return null;
			IElement element = null;
			IElementCollection result = null;
			string signature = LiteModelUtils.GetSignaturePart(expression);
			if(alias.IsGlobal) {
				element = FindElementByFullName(expression, signature);
				if(element == null)
					return null;
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				result = new IElementCollection();
				result.Add(element);
				return result;
			}
			ExternAliasDeclaration aliasDeclaration = FindAlias(expression, alias.Name) as ExternAliasDeclaration;
			if(aliasDeclaration == null)
				return null;
			AssemblyReference aliasReference = aliasDeclaration.Reference;
			if(aliasReference == null)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(expression);
			// The assembly-reference lookup uses the language's case sensitivity, so a
			// case-insensitive language matches names in any case.
			element = aliasReference.FindElementByFullName(signature, true, isCaseSensitive);
			if(element != null) {
				element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
				result = new IElementCollection();
				result.Add(element);
				return result;
			}
			return null;
		}
		/// <summary>
		/// Sets sourceType to the resolved source element, even when the later name lookup finds
		/// nothing; _ActiveProject is switched to the expression's project and restored in finally
		/// on every return path.
		/// </summary>
		private IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, out IElement sourceType) {
			lock(this) {
				sourceType = null;
				IElementCollection result = new IElementCollection();
				if(expression == null)
					return result;
				WeakReference oldProject = _ActiveProject;
				IProjectElement expressionProject = expression.Project;
				if(expressionProject != null)
					_ActiveProject = new WeakReference(expressionProject);
				try {
					// Only expressions with a source are qualified; one whose source is null is
					// resolved as an unqualified name through FindDeclaration.
					if(!(expression is IWithSource))
						return result;
					IExpression source = ((IWithSource)expression).Source;
					if(source == null)
						return FindDeclaration(expression);
					IQualifiedAliasExpression alias = source as IQualifiedAliasExpression;
					// An alias-qualified name returns directly when the alias lookup finds
					// something; otherwise resolution continues with the usual source handling.
					if(alias != null) {
						IElementCollection nameFound = FindExpressionDeclarationInAlias(alias, expression);
						if(nameFound != null && nameFound.Count > 0)
							return nameFound;
					}
					IReferenceExpression sourceReference = expression as IReferenceExpression;
					if(sourceReference != null) {
						// A name qualifier, when present, takes the place of the source for the
						// rest of the resolution.
						IExpression nameQualifier = sourceReference.NameQualifier;
						if(nameQualifier != null)
							source = nameQualifier;
					}
					IReferenceExpression sourceAsReference = source as IReferenceExpression;
					// A global-qualified source skips scope resolution and looks up the whole
					// signature by full name.
					if(SourceModelUtils.IsGlobalReferenceExpression(sourceAsReference)) {
						string globalSignature = LiteModelUtils.GetSignaturePart(expression);
						IElement element = FindElementByFullName(expression, globalSignature);
						IElementCollection nameFound = new IElementCollection();
						if(element == null)
							return nameFound;
						nameFound.Add(element);
						return nameFound;
					}
					// A multiplication-operator reference is searched as a plain name by its
					// signature; expression is passed as expr, so the declaration cache is
					// bypassed.
					if(sourceReference != null && sourceReference.IsMulOperator) {
						string mulSign = LiteModelUtils.GetSignaturePart(expression);
						return FindDeclarations(expression, expression, mulSign);
					}
					IElement sourceElement = ResolveSource(source);
					if(sourceElement == null)
						return result;
					sourceType = sourceElement;
					IElement innerType = null;
					// For a pointer-like source the pointed-to type becomes the context; e.g. a
					// source of pointer-to-int makes int the type whose members are searched.
					if(IsComplexPointer(sourceElement)) {
						ITypeReferenceExpression pointerElementType = ((ITypeReferenceExpression)sourceElement).GetElementType();
						if(pointerElementType != null)
							innerType = ResolveType(pointerElementType);
					}
					if(innerType != null)
						result.Add(innerType);
					else if(sourceElement is IArrayTypeElement) {
						IElement type = ResolveSystemArray(expression);
						if(type != null)
							result.Add(type);
					}
					else {
						IElement arrayType = ResolveSystemArrayType(sourceElement as IExpression);
						if(arrayType != null)
							result.Add(arrayType);
						else if(sourceElement != null) {
							// When the qualified expression itself is an array type reference,
							// that array type is returned at once and no member lookup runs.
							arrayType = ResolveSystemArrayType(expression);
							if(arrayType != null) {
								result.Add(arrayType);
								return result;
							}
							result.Add(sourceElement);
						}
					}
					if(result.Count == 0)
						return result;
					// The simple name is looked up in every collected context; if nothing is
					// found, namespace contexts are retried by joining their full name with the
					// simple name.
					string name = GetSimpleName(expression);
					IElementCollection foundNames = FindDeclarationsInContext(result, expression, name);
					if(foundNames != null && foundNames.Count > 0)
						return foundNames;
					return FindDeclarationsInContextByFullName(result, expression, name);
				}
				finally {
					_ActiveProject = oldProject;
				}
			}
		}
		/// <summary>
		/// Only namespace contexts contribute; type contexts are skipped.
		/// </summary>
		private IElementCollection FindDeclarationsInContextByFullName(IElementCollection contexts, IElement expression, string name) {
			IElementCollection result = new IElementCollection();
			if(expression == null || string.IsNullOrEmpty(name) || contexts == null || contexts.Count == 0)
				return result;
			foreach(IElement element in contexts){
				INamespaceElement context = element as INamespaceElement;
				if(context != null){
					IElement elementByFullName = FindElementByFullName(expression, GetFullName(context.FullName, name));
					if(elementByFullName != null)
						result.Add(elementByFullName);
				}
			}
			return result;
		}
		/// <summary>
		/// Fallbacks after the qualified lookup: a full-signature lookup accepted only when it
		/// yields a type or namespace, then a Basic event lookup accepted only when exactly one
		/// event is found.
		/// </summary>
		private IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType) {
			IElementCollection result = FindQualifiedExpressionDeclaration(expression, out sourceType);
			if(result != null && result.Count > 0)
				return result;
			result = new IElementCollection();
			if(expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression)){
				IReferenceExpression reference = (IReferenceExpression)expression;
				string qualifiedName = reference.FullSignature;
				IElement resolvedElement = FindElementByFullName(expression, qualifiedName);
				if(resolvedElement != null && ElementFilters.IsTypeOrNamespace(resolvedElement))
					result.Add(resolvedElement);
			}
			if(result.Count == 0 && LanguageService.IsBasicEventExpression(expression)) { //VB.NET specific
				IElementCollection basicEvents = FindDeclarations(expression, expression, LanguageService.GetBasicEventName(expression));
				if(basicEvents != null && basicEvents.Count == 1 && basicEvents[0] is IEventElement)
					result.AddRange(basicEvents);
			}
			return result;
		}
		#endregion

		/// <summary>
		/// The current type is searched first, then its hierarchy; null when the type or arguments
		/// are null.
		/// </summary>
		private IElement FindIndexer(ITypeElement type, IExpressionCollection arguments) {
			if(type == null || arguments == null)
				return null;
			IElement result = FindIndexerInCurrentType(type, arguments);
			if(result != null)
				return result;
			result = FindIndexerInHierarchy(type, arguments);
			if(result != null)
				return result;
			return null;
		}
		/// <summary>
		/// Compares each member's resolved type with type by reference identity and returns the
		/// first match; members must not be null.
		/// </summary>
		private IElement FindMemberByReturnType(IElementCollection members, IElement type) {
			if(type == null)
				return null;
			for(int i = 0, count = members.Count; i < count; i++) {
				IElement element = ResolveElementTypeInternal(members[i]);
				if(element == type) return members[i];
			}
			return null;
		}
		
		#region Precompiler
		/// <summary>
		/// Maps the file to its disk copy in its project and returns the cached lite elements from
		/// the project's source model; null when any step along the way is missing.
		/// </summary>
		private System.Collections.Generic.IEnumerable<IElement> GetFileRootLiteElements(ISourceFile file){
			if(file == null)
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return null;
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache model = project.SourceModel;
			if(model == null || model.FileTables == null)
				return null;
			FileReferencesCache fileReference = model.FileTables[file] as FileReferencesCache;
			if(fileReference == null)
				return null;
			return fileReference.LiteElements;
		}
		/// <summary>
		/// A file without a project is searched through its own children instead of the cached lite
		/// elements.
		/// </summary>
		private IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member) {
			if(file == null || member == null)
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return FindPrototypes(file.Children, member);
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache model = project.SourceModel;
			if(model == null || model.FileTables == null)
				return null;
			FileReferencesCache fileReference = model.FileTables[file] as FileReferencesCache;
			if(fileReference == null)
				return null;
			return FindPrototypes(fileReference.LiteElements, member);
		}
		/// <summary>
		/// Candidates from extern blocks are appended first, then root-level matches, all into the
		/// caller's members collection.
		/// </summary>
		private void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {
			CollectPrototypeMembersFromExterns(members, children, signature);
			CollectRootPrototypeMembers(members, children, signature);
		}
		/// <summary>
		/// Only extern marker elements are opened, and their children are searched for the
		/// signature.
		/// </summary>
		private void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature) {
			ElementFilterBase filter = new ElementTypeFilter(LanguageElementType.ExternMarker);
			IElementCollection externs = filter.Apply(children);
			if(externs == null)
				return;
			for(int i = 0, count = externs.Count; i < count; i++) {
				IElement node = externs[i];
				IElementCollection found = LiteModelUtils.FindElements(node.Children, signature);
				if(found != null && found.Count > 0)
					members.AddRange(found);
			}

		}
		private void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {
			IElementCollection found = LiteModelUtils.FindElements(children, signature);
			if(found != null && found.Count > 0)
				members.AddRange(found);
		}
		#endregion

		/// <summary>
		/// Gathers elements with the member's signature, keeps only method prototypes and extern
		/// members, then lets FindMatchingMembers compare them with member; null when there are no
		/// candidates or no match.
		/// </summary>
		private IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member) {
			if((children == null) || (children.Count == 0))
				return null;
			if(member == null)
				return null;
			string signature = LiteModelUtils.GetSignaturePart(member);
			IElementCollection members = new IElementCollection();
			this.CollectPrototypeMembers(members, children, signature);
			if(members.Count == 0)
				return null;
			Predicate<IElement> isPrototypeOrExtern = delegate(IElement element) {
				bool isMethodPrototype = element.ElementType == LanguageElementType.MethodPrototype;
				return (isMethodPrototype || ElementFilters.IsExternMember(element));
			};
			PredicateElementFilter filter = new PredicateElementFilter(isPrototypeOrExtern);
			members = filter.Apply(members);
			IElementCollection found = this.FindMatchingMembers(members, member);
			if(found == null)
				return null;
			return (IMemberElement[])found.ToArray(typeof(IMemberElement));
		}
		private IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member) {
			if(member == null)
				return null;
			INamespaceElement ns = this.GetParentNamespace(member);
			if(ns == null)
				return null;
			return this.FindPrototypes(ns.Children, member);
		}
		/// <summary>
		/// Walks outward from the member's namespace and returns the first non-empty set of
		/// prototypes.
		/// </summary>
		private IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member) {
			if(member == null)
				return null;
			for(INamespaceElement ns = this.GetParentNamespace(member); ns != null; ns = this.GetParentNamespace(ns)) {
				IMemberElement[] foundPrototypes = this.FindPrototypes(ns.Children, member);
				if((foundPrototypes != null) && (foundPrototypes.Length > 0))
					return foundPrototypes;
			}
			return null;
		}
		/// <summary>
		/// With a project, only disk files that the project filters by the member's name are
		/// searched, and the result is an array that can be empty rather than null.
		/// </summary>
		private IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member) {
			if(member == null)
				return null;
			IProjectElement project = this.GetProject(member);
			if(project == null)
				return this.FindPrototypesInFile(member.FirstFile, member);
			IElementCollection foundMembers = new IElementCollection();
			FilteredSourceFile[] filteredFiles = project.FilterDiskFiles(member.Name);
			if(filteredFiles != null && filteredFiles.Length > 0) {
				foreach(FilteredSourceFile filteredFile in filteredFiles) {
					ISourceFile file = filteredFile.File;
					IMemberElement[] foundInFile = this.FindPrototypesInFile(file, member);
					if((foundInFile != null) && (foundInFile.Length > 0))
						foundMembers.AddRange(foundInFile);
				}
			}
			return (IMemberElement[])foundMembers.ToArray(typeof(IMemberElement));
		}

		/// <summary>
		/// For a const, volatile or const volatile language member, the matching flag is set on a
		/// clone of the lite member, which is reparented to the original's parent; liteElement
		/// itself is left unchanged and any other kind is returned as is.
		/// </summary>
		private IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement) {
			LiteMemberElement memberElement = liteElement as LiteMemberElement;
			Member languageMember = languageElement as Member;
			if(memberElement == null || languageMember == null)
				return liteElement;
			LanguageElementType elementType = languageMember.ElementType;
			switch(elementType) {
				case LanguageElementType.Const:
				case LanguageElementType.Volatile:
				case LanguageElementType.ConstVolatile:
					break;
				default:
					return liteElement;
			}
			LiteMemberElement clone = memberElement.Clone() as LiteMemberElement;
			if(clone == null)
				return liteElement;
			switch(elementType) {
				case LanguageElementType.Const :
					clone.IsConst = true;
					break;
				case LanguageElementType.Volatile :
					clone.IsVolatile = true;
					break;
				case LanguageElementType.ConstVolatile :
					clone.IsConstVolatile = true;
					break;
			}
			IElement parent = liteElement.Parent;
			if(parent != null)
				clone.SetParent(parent);
			return clone;
		}
		/// <summary>
		/// Order: an enum element resolves to its parent; a reference with an element type is
		/// returned unresolved; a generic reference is resolved directly; then the reference, the
		/// simple type name, the implicit type and finally the typedef type are tried, each result
		/// passing through AddFlagsIfNeeded.
		/// </summary>
		private IElement ResolveElementTypeDeclaration(IElement element) {
			if(element == null)
				return null;
			if(element is IEnumElement)
				return element.Parent;
			ITypeReferenceExpression typeReference = LiteModelUtils.GetElementType(element);
			if(typeReference != null && typeReference.HasElementType)
				return typeReference;

			IElement resolvedType = null;

			if(typeReference != null && typeReference.IsGeneric) {
				resolvedType = ResolveExpression(typeReference);
				resolvedType = AddFlagsIfNeeded(resolvedType, element);
				return resolvedType;
			}

			// The simple-name lookup starts from the type reference's resolve point when there is
			// one, otherwise from the element itself.
			IElement resolvePoint = element;

			if(typeReference != null)
				resolvePoint = GetResolvePoint(typeReference);
			if(typeReference != null)
				resolvedType = ResolveExpression(typeReference);
			if(resolvedType != null) {
				resolvedType = AddFlagsIfNeeded(resolvedType, element);
				return resolvedType;
			}

			string signature = LiteModelUtils.GetSimpleElementTypeName(element);
			resolvedType = ResolveType(resolvePoint, signature);
			if(resolvedType != null) {
				resolvedType = AddFlagsIfNeeded(resolvedType, element);
				return resolvedType;
			}
			resolvedType = ResolveImplicitElementType(element);
			if(resolvedType != null) {
				resolvedType = AddFlagsIfNeeded(resolvedType, element);
				return resolvedType;
			}
			// typeReference can be null here when every earlier step failed.
			resolvedType = ResolveTypeDefType(typeReference);
			resolvedType = AddFlagsIfNeeded(resolvedType, element);
			return resolvedType;
		}
		/// <summary>
		/// Results are cached per element under the lock, null results included, so a failed
		/// resolution is not retried; variable, lambda parameter and query identifier are tried in
		/// that order.
		/// </summary>
		private IElement ResolveImplicitElementType(IElement element) {
			lock(this) {
				if(element == null)
					return null;
				if(_ImplicitElements != null && _ImplicitElements.ContainsKey(element))
					return _ImplicitElements[element] as IElement;
				IElement result = ResolveImplicitVariableType(element);
				if(result == null)
					result = ResolveImplicitLambdaParameterType(element);
				if(result == null)
					result = ResolveQueryIdent(element);
				if(_ImplicitElements != null)
					_ImplicitElements.Add(element, result);
				return result;
			}
		}
		/// <summary>
		/// A loop variable's type is the element type of whatever its iteration expression resolves
		/// to.
		/// </summary>
		private IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local) {
			if(local == null)
				return null;
			if(!local.HasIterationExpression)
				return null;
			IExpression expression = local.IterationExpression;
			if(expression == null)
				return null;
			IElement type = ResolveExpression(expression);
			if(type == null)
				return null;
			return ResolveIterationElementType(type);
		}
		/// <summary>
		/// A type reference yields its resolved source, an array type its base type, and any other
		/// type element the element type from its generic interfaces, falling back to
		/// ResolveIterationElementTypeFromEnumerator.
		/// </summary>
		private IElement ResolveIterationElementType(IElement element) {
			if(element == null)
				return null;

			ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
			if(typeReference != null) {
				IExpression source = typeReference.Source;
				if(source == null)
					return null;
				return ResolveExpression(source);
			}
			IArrayTypeElement array = element as IArrayTypeElement;
			if(array != null)
				return array.BaseType;
			ITypeElement type = element as ITypeElement;
			if(type == null)
				return null;
			IElement result = ResolveIterationElementTypeFromInterface(type);
			if(result != null)
				return result;
			return ResolveIterationElementTypeFromEnumerator(type);
		}
		/// <summary>
		/// The comparison ignores case, so a full name such as "System.Collections.Generic.IList`1"
		/// matches the lower-case literal.
		/// </summary>
		private bool IsArrayInterface(ITypeElement type){
			if(type == null)
				return false;
			string name = type.FullName;
			return
				(string.Compare(name, "system.collections.generic.IList`1", true) == 0) ||
				(string.Compare(name, "system.collections.generic.ICollection`1", true) == 0) ||
				(string.Compare(name, "system.collections.generic.IEnumerable`1", true) == 0);
		}
		/// <summary>
		/// A fresh table is passed to the recursive overload to track the types already visited.
		/// </summary>
		private IElement ResolveIterationElementTypeFromInterface(ITypeElement type) {
			Hashtable checkedTypes = new Hashtable();
			return ResolveIterationElementTypeFromInterface(checkedTypes, type);
		}
	}
}
