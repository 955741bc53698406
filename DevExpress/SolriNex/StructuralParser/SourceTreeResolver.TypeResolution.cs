/*
 * Works out the types behind code elements: implicitly typed locals and lambda parameters, query
 * identifiers, typedef fields and fixed-size buffers, and the element type a collection yields
 * when iterated. It also builds base-type lists and finds base members, filters member candidates
 * by call arguments, searches namespaces for extension methods and caches local declarations per
 * member. Most methods are chains of lookups that return null as soon as one step fails, and they
 * call back into ResolveType, ResolveExpression and ResolveElementType. Walks over type
 * hierarchies carry a Hashtable of types already visited, so each type is visited once and cycles
 * end. Shared state sits in _BaseTypesCache and _LocalDeclarationCaches, both used under
 * lock(this), and in a resolving cache that marks an element before its type is computed.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public partial class SourceTreeResolver : ISourceTreeResolver {
		#region Private methods
		#region ResolveType
		#region ResolveImplicitVariableType
		/// <summary>
		/// Only variable declaration statements are handled, and the foreach case is tried first.
		/// Otherwise the type comes from the initializer expression, and a declaration without an
		/// initializer yields null.
		/// </summary>
		IElement ResolveImplicitVariableType(IElement element) {
			if(element == null)
				return null;
			IVariableDeclarationStatement variableDeclarationStatement = element as IVariableDeclarationStatement;
			if(variableDeclarationStatement == null) return null;
			IElement result = ResolveImplicitVariableTypeInsideForEach(variableDeclarationStatement);
			if(result != null) {
				return result;
			}
			IExpression resultExpression = variableDeclarationStatement.Expression;
			if(resultExpression != null) {
				PrimitiveExpression primitiveExpression = resultExpression as PrimitiveExpression;
				if(primitiveExpression != null) {
					// Only a null literal whose PrimitiveType is Void is mapped to System.Object,
					// looked up from the literal's own context. Every other initializer, other
					// primitives included, goes to ResolveExpression.
					if(primitiveExpression.IsNullLiteral && primitiveExpression.PrimitiveType == PrimitiveType.Void) {
						return ResolveType(primitiveExpression, "System.Object");
					}
				}
				return ResolveExpression(resultExpression);
			}
			return null;
		}
		#endregion
		#region ResolveImplicitLambdaParameterType
		/// <summary>
		/// Infers the type of an untyped lambda parameter from the inference result of its
		/// enclosing anonymous method expression. A parameter outside such an expression yields
		/// null.
		/// </summary>
		IElement ResolveImplicitLambdaParameterType(IElement element) {
			if(element == null) return null;
			ILambdaImplicitlyTypedParam variableDeclarationStatement = element as ILambdaImplicitlyTypedParam;
			if(variableDeclarationStatement == null) return null;
			IAnonymousMethodExpression anonymousMethodExpression = variableDeclarationStatement.Parent as IAnonymousMethodExpression;
			if(anonymousMethodExpression == null) return null;
			// A parameter that already has a Type is not inferred here, so the method returns null
			// for it.
			if(variableDeclarationStatement.Type != null) return null;
			LambdaInferenceResult inference = ResolveLambdaExpression(anonymousMethodExpression);
			if(inference == null) return null;
			Hashtable lambdaParameters = inference.LambdaParameters;
			if(lambdaParameters == null) return null;
			// LambdaParameters is keyed by parameter name. A missing name or a value that is not a
			// type reference becomes null through the Hashtable indexer and the 'as' cast, and
			// ResolveType(null) then returns null.
			ITypeReferenceExpression typeReference = lambdaParameters[variableDeclarationStatement.Name] as ITypeReferenceExpression;
			return ResolveType(typeReference);
		}
		#endregion
		#region ResolveQueryIdent
		/// <summary>
		/// The 'in' clause rule is tried before the into or join-into rule, and the first non-null
		/// result wins.
		/// </summary>
		IElement ResolveQueryIdent(IElement element) {
			if(element == null) return null;
			IElement result = ResolveQueryIdentInsideInExpression(element);
			if(result != null) return result;
			result = ResolveQueryIdentInsideIntoExpression(element);
			if(result != null) return result;
			return null;
		}

		/// <summary>
		/// Handles identifiers whose direct parent is an into or join-into clause. The identifier
		/// is looked up in the Translation of the nearest enclosing query expression by matching
		/// FirstNameRange, so the translated tree must keep the source name ranges for a match to
		/// be found.
		/// </summary>
		IElement ResolveQueryIdentInsideIntoExpression(IElement element) {
			if(element == null) return null;
			IExpression selfExpression = null;
			IElement parent = element.Parent;
			if(parent != null) {
				if(parent is IIntoExpression || parent is IJoinIntoExpression) {
					selfExpression = parent as IExpression;
				}
			}
			if(selfExpression == null) return null;
			IQueryExpression queryExpression = selfExpression.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
			if(queryExpression == null) return null;
			IExpression translation = queryExpression.Translation;
			if(translation == null) return null;

			IElement foundElement = FindChildByNameRange(translation, element.FirstNameRange);
			return ResolveType(foundElement);
		}

		/// <summary>
		/// Expressions resolve themselves and are passed this resolver. Any other element goes to
		/// ResolveElementType. A null element yields null, which lets callers pass the results of
		/// failed lookups straight through.
		/// </summary>
		IElement ResolveType(IElement element) {
			if(element == null) return null;
			IExpression expression = element as IExpression;
			if(expression != null) {
				return expression.Resolve(this);
			}
			return ResolveElementType(element);
		}

		/// <summary>
		/// Returns the first element, in the order SourceModelUtils.GetElementEnumerator yields
		/// them, whose FirstNameRange equals nameRange, or null if none matches. The check compares
		/// ranges, not names, so two elements with the same name at different positions are told
		/// apart.
		/// </summary>
		IElement FindChildByNameRange(IElement element, SourceRange nameRange) {
			if(element == null) return null;
			PredicateElementFilter filter = new PredicateElementFilter(
				delegate (IElement testElement) {
				if(testElement == null) return false;
				SourceRange currentRange = testElement.FirstNameRange;
				return currentRange == nameRange;
				}
			);
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(element, filter);
			IEnumerator<IElement> children = enumerator.GetEnumerator();
			if(children.MoveNext()) {
				return children.Current;
			}
			return null;
		}

		/// <summary>
		/// For 'from x in source' the identifier's type is the iteration element type of the source
		/// expression's resolved type. A missing source expression or an unresolved source type
		/// gives null.
		/// </summary>
		IElement ResolveQueryIdentInsideInExpression(IElement element) {
			IQueryIdent queryIdent = element as IQueryIdent;
			if(queryIdent == null) return null;
			IInExpression inExpression = queryIdent.Parent as IInExpression;
			if(inExpression == null) return null;
			IExpression expression = inExpression.Expression;
			if(expression == null) return null;
			IElement type = ResolveExpression(expression);
			if(type == null) return null;
			return ResolveIterationElementType(type);
		}

		/// <summary>
		/// Searches the interface hierarchy depth first, in base-type order, and returns the first
		/// element type found. typesHash is the visited set. The array-interface test runs before
		/// the type is marked, so an array interface answers directly, and a type seen earlier
		/// returns null so cycles end.
		/// </summary>
		IElement ResolveIterationElementTypeFromInterface(Hashtable typesHash, ITypeElement type) {
			if(type == null)
				return null;
			if(typesHash.ContainsKey(type))
				return null;
			if(IsArrayInterface(type)) {
				return ResolveIterationElementTypeFromArrayInterface(type);
			}
			typesHash.Add(type, type);
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if(baseTypes == null) return null;
			int count = baseTypes.Length;
			for(int i = 0; i < count; i++) {
				ITypeElement baseType = baseTypes[i];
				IElement result = ResolveIterationElementTypeFromInterface(typesHash, baseType);
				if(result != null) return result;
			}
			return null;
		}

		/// <summary>
		/// The element type is the ActivatedType of the interface's first type parameter, meaning
		/// the type argument the generic was activated with. An interface without type parameters
		/// yields null.
		/// </summary>
		IElement ResolveIterationElementTypeFromArrayInterface(ITypeElement type) {
			if(type == null) return null;
			ITypeParameterCollection typeParameters = type.TypeParameters;
			if(typeParameters == null || typeParameters.Count == 0) return null;
			ITypeParameter typeParameter = typeParameters[0];
			ITypeReferenceExpression activatedType = typeParameter.ActivatedType;
			return ResolveType(activatedType);
		}

		/// <summary>
		/// Follows the enumerator pattern: find a public parameterless GetEnumerator, resolve its
		/// return type, find a Current property on that type and return Current's type. A failure
		/// at any of these steps yields null.
		/// </summary>
		IElement ResolveIterationElementTypeFromEnumerator(ITypeElement type) {
			if(type == null) return null;
			IMethodElement getEnumeratorMethod = type.FindMember("GetEnumerator", ElementFilters.PublicParameterLessMethod, true) as IMethodElement;
			if(getEnumeratorMethod == null) return null;
			ITypeElement enumeratorType = ResolveElementType(getEnumeratorMethod) as ITypeElement;
			if(enumeratorType == null) return null;
			IPropertyElement currentProperty = enumeratorType.FindMember("Current", ElementFilters.Property, true) as IPropertyElement;
			if(currentProperty == null) return null;
			return ResolveElementType(currentProperty);
		}
		#endregion

		#region ResolveTypeDefType
		/// <summary>
		/// Resolves only an expression whose first declaration is a field flagged IsTypeDef. The
		/// result is that field's element type, and any other declaration yields null.
		/// </summary>
		IElement ResolveTypeDefType(IElement type) {
			if(type == null) return null;
			IExpression typeExpression = type as IExpression;
			if(typeExpression == null) return null;
			IElement typeElement = FindFirstDeclaration(typeExpression);
			if(typeElement == null) return null;
			IFieldElement typeField = typeElement as IFieldElement;
			if(typeField == null) return null;
			if(!typeField.IsTypeDef) return null;
			return ResolveElementType(typeField);
		}
		#endregion
		#endregion
		#region ResolveElementType
		/// <summary>
		/// Pointers, arrays and nullables already denote types and are returned unchanged.
		/// Constructors and destructors resolve to the type that declares them.
		/// </summary>
		IElement DoResolveElementType(IElement element) {
			if(IsComplexPointer(element) || IsArray(element) || IsNullable(element)) return element;
			IMethodElement methodElement = element as IMethodElement;
			if(methodElement != null) {
				if(methodElement.IsConstructor || methodElement.IsDestructor) {
					return methodElement.ParentType;
				}
			}

			IElement type = ResolveElementTypeDeclaration(element);
			if(type == null) return null;
			// A declaration that resolves to the element itself counts as unresolved. Without this
			// check, a field resolving to itself would send the recursion below into an endless
			// loop.
			if(type == element) {
				return null;
			}
			type = ResolveFixedSizeBuffer(element, type);
			// A field result is resolved again, so a chain of field-valued declarations unwinds
			// until the first result that is not a field.
			if(!(type is IFieldElement)) return type;
			return DoResolveElementType(type);
		}

		/// <summary>
		/// When the element is a field or variable declaration marked IsFixedSizeBuffer, the
		/// resolved type is wrapped in a new type reference built by LiteModelUtils. Otherwise the
		/// type is returned unchanged.
		/// </summary>
		IElement ResolveFixedSizeBuffer(IElement element, IElement type) {
			bool isFixedSizeBuffer = false;
			IFieldElement field = element as IFieldElement;
			if(field != null) {
				isFixedSizeBuffer = field.IsFixedSizeBuffer;
			}
			IVariableDeclarationStatement declaration = element as IVariableDeclarationStatement;
			if(declaration != null) {
				isFixedSizeBuffer = declaration.IsFixedSizeBuffer;
			}
			if(isFixedSizeBuffer) {
				return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
			}
			return type;
		}

		/// <summary>
		/// Without a resolving cache, every call recomputes the type. With a cache, a hit returns
		/// the stored value, which may be null.
		/// </summary>
		IElement ResolveElementTypeInternal(IElement element) {
			IResolvingCache cache = GetResolvingCache();
			if(cache == null) {
				return DoResolveElementType(element);
			}
			if(cache.ContainsElementType(element)) {
				return cache.GetElementType(element);
			}
			else {
				IElement type = null;
				// Storing null before resolving means a re-entrant request for the same element
				// returns null from the cache instead of recursing. For example, if resolving x's
				// type needs x's type again, the inner call sees the null entry and stops there.
				cache.AddElementType(element, type);
				try {
					type = DoResolveElementType(element);
				}
				finally {
					// This runs in finally, so if resolution throws, the null placeholder remains
					// cached for the element and the exception still propagates.
					cache.AddElementType(element, type);
				}
				return type;
			}
		}
		#endregion
		#region Core Type New
		/// <summary>
		/// Takes the core assembly path from the AssemblyReferenceManager singleton and looks up a
		/// type by its full name there.
		/// </summary>
		ITypeElement FindElementInCoreAssembly(string fullName, bool isCaseSensitive) {
			string corePath = AssemblyReferenceManager.Instance.GetCoreAssemblyPath();
			return FindElementInAssembly(corePath, fullName, isCaseSensitive);
		}

		/// <summary>
		/// An element found under that name that is not a type element becomes null through the
		/// 'as' cast.
		/// </summary>
		ITypeElement FindElementInAssembly(string assemblyPath, string fullName, bool isCaseSensitive) {
			IElement reference = AssemblyReferenceManager.Instance.FindElementByFullName(assemblyPath, fullName, isCaseSensitive);
			return reference as ITypeElement;
		}

		/// <summary>
		/// These helpers resolve XML LINQ types by full name, starting from the context of the
		/// given element.
		/// </summary>
		ITypeElement ResolveSystemXElement(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XElement") as ITypeElement;
		}
		ITypeElement ResolveSystemXDocument(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XDocument") as ITypeElement;
		}
		ITypeElement ResolveXNamespace(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XNamespace") as ITypeElement;
		}
		/// <summary>
		/// Builds IEnumerable of XElement by activating the generic IEnumerable with a one-entry
		/// type argument list that holds a reference to XElement. It returns null if no active
		/// element builder exists or if either type cannot be resolved.
		/// </summary>
		ITypeElement ResolveSystemIEnumerableOfXElement(IElement start) {
			ILanguageService languageService = ParserServices.LanguageService;
			ElementBuilder builder = languageService.GetActiveElementBuilder();
			if(builder == null) return null;
			ITypeElement ienumType = ResolveSystemGenericIEnumerable(start);
			if(ienumType == null) return null;
			ITypeElement xElementType = ResolveSystemXElement(start);
			if(xElementType == null) return null;
			ITypeReferenceExpression typeRef = LiteModelUtils.CreateTypeReferenceExpression(xElementType);
			if(typeRef == null) return null;
			ITypeReferenceExpressionCollectionImpl typeReferences = new ITypeReferenceExpressionCollectionImpl();
			typeReferences.Add(typeRef);
			return GenericElementActivator.ActivateGenericElementIfNeeded(ienumType, typeReferences) as ITypeElement;
		}

		/// <summary>
		/// Matches only a namespace element named exactly "System" that comes from a referenced
		/// assembly, so a System namespace declared in project source does not count.
		/// </summary>
		bool IsSystemNamespace(IElement element) {
			if(element == null) return false;
			if(element.ElementType != LanguageElementType.Namespace) return false;
			if(!element.InReferencedAssembly || element.Name != "System")
				return false;
			return true;
		}

		/// <summary>
		/// For example, IsCoreType(t, "Object") is true for the referenced System.Object, but false
		/// for a project class named Object or for one nested in another namespace.
		/// </summary>
		bool IsCoreType(ITypeElement type, string typeName) {
			if(type == null)
				return false;
			if(!type.InReferencedAssembly || type.Name != typeName)
				return false;
			return IsSystemNamespace(type.Parent);
		}

		bool IsSystemObject(ITypeElement type) {
			return IsCoreType(type, "Object");
		}
		bool IsSystemDelegate(ITypeElement type) {
			return IsCoreType(type, "Delegate");
		}
		bool IsSystemMulticastDelegate(ITypeElement type) {
			return IsCoreType(type, "MulticastDelegate");
		}
		/// <summary>
		/// Returns LiteModelUtils.GetSignaturePart of the parent reference expression, but only
		/// when start is that parent's Source. For 'a' in 'a.b' this is the part for 'a.b'. When
		/// start is the member part instead, the result is null.
		/// </summary>
		string GetParentReferenceExpressionName(IElement start) {
			if(start == null) return null;
			if(start.Parent == null) return null;
			if(!(start.Parent is IReferenceExpression)) return null;
			IReferenceExpression parent = (IReferenceExpression)(start.Parent);
			if(parent.Source == start) {
				return LiteModelUtils.GetSignaturePart(parent);
			}
			return null;
		}
		#endregion
		#region Local caches
		/// <summary>
		/// Only fields and variable declaration statements can be const here. Other element kinds,
		/// and null, yield false.
		/// </summary>
		bool IsConst(IElement element) {
			if(element == null) return false;
			if(element is IFieldElement)
				return ((IFieldElement)element).IsConst;
			return element is IVariableDeclarationStatement && ((IVariableDeclarationStatement)element).IsConst;
		}
		/// <summary>
		/// True when any element is reached through a type rather than an instance: a static
		/// member, an enum element, a const or a type declaration. An empty or null collection
		/// yields false.
		/// </summary>
		bool ContainsTypeAccessedElement(IElementCollection elements) {
			if(elements == null) return false;
			int count = elements.Count;
			for(int i = 0; i < count; i++) {
				if(LiteModelUtils.IsStaticMember(elements[i]) || LiteModelUtils.IsEnumElement(elements[i]) || IsConst(elements[i]) || LiteModelUtils.IsTypeDeclaration(elements[i])) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Collects the ParentMember of each implicit local declaration and skips other elements.
		/// The same member is added once for every implicit declaration it owns. Null input yields
		/// null, while input with no implicit locals yields an empty collection.
		/// </summary>
		IElementCollection GetMembersFromImplicitVariables(IElementCollection elements) {
			if(elements == null) return null;
			IElementCollection resultCollection = new IElementCollection();
			int count = elements.Count;
			for(int i = 0; i < count; i++) {
				IElement element = elements[i];
				ILocalDeclaration declaration = elements[i] as ILocalDeclaration;
				if(declaration != null) {
					if(declaration.IsImplicit) {
						IElement parentMember = declaration.ParentMember;
						if(parentMember != null) {
							resultCollection.Add(parentMember);
						}
					}
				}
			}
			return resultCollection;
		}
		#endregion
		#region Identifiers
		/// <summary>
		/// Returns null for a null or empty name, and otherwise a list holding at most one element.
		/// A full-name lookup is tried first. If that fails, the name is resolved segment by
		/// segment, and each failed prefix falls back to a search for the segment inside the scope
		/// found so far.
		/// </summary>
		ArrayList ResolveUsingFullName(IElement start, string fullName) {
			if(fullName == null || fullName == string.Empty)
				return null;
			ArrayList resultList = new ArrayList();
			IElement element = FindElementByFullName(start, fullName);
			if(element != null) {
				resultList.Add(element);
				return resultList;
			}
			// For "A.B.C": "A" is found by full name, "A.B" fails, so B is searched inside A and
			// the first match is taken. Then "A.B.C" is tried, and so on. If a segment fails both
			// ways, the result is empty.
			string[] names = fullName.Split(new char[] { '.' });
			string accumulated = string.Empty;
			IElement foundElement = null;
			for(int i = 0; i < names.Length; i++) {
				string currentName = names[i];
				string segment = CutFullName(start, currentName);
				if(i == 0) accumulated = segment;
				else accumulated = GetFullName(new String[] { accumulated, segment });
				element = FindElementByFullName(start, accumulated);
				if(element != null) {
					foundElement = element;
				}
				else {
					// If the very first segment fails, foundElement is still null here, so the
					// context search runs without an enclosing scope. start becomes null here when
					// it is not an expression.
					IElementCollection list = FindDeclarationsInContext(foundElement, start as IExpression, segment);
					if(list != null && list.Count > 0) {
						foundElement = list[0];
					}
					else {
						foundElement = null;
						break;
					}
				}
			}
			if(foundElement != null) resultList.Add(foundElement);
			return resultList;
		}
		#endregion
		#region IsBaseMember
		/// <summary>
		/// Starts the base-member search with an empty visited table.
		/// </summary>
		IMemberElement GetBaseMember(ITypeElement type, IMemberElement target) {
			Hashtable types = new Hashtable();
			return GetBaseMember(types, type, target);
		}

		/// <summary>
		/// Searches base types depth first, in ResolveBaseTypes order, and returns the first match
		/// that is virtual by CheckBaseMemberVirtualModifier or abstract. A non-virtual match or no
		/// match leads into that base type's own ancestors. The visited table is shared, so a type
		/// reachable through several paths is searched once.
		/// </summary>
		IMemberElement GetBaseMember(Hashtable types, ITypeElement type, IMemberElement target) {
			ITypeElement[] addTypes = ResolveBaseTypes(type);
			if(addTypes == null || addTypes.Length == 0)
				return null;
			IMemberElement result = null;
			foreach(ITypeElement addType in addTypes) {
				if(!types.ContainsKey(addType)) {
					types.Add(addType, addType);
					result = FindBaseMemberDeclaration(addType, target) as IMemberElement;
					if(result != null) {
						// A member declared new ends the search along this base, and the base
						// type's own ancestors are not visited from here.
						if(result.IsNew) continue;
						if(CheckBaseMemberVirtualModifier(result)) {
							return result;
						}
						if(result.IsAbstract) return result;
					}
					result = GetBaseMember(types, addType, target);
					if(result != null) return result;
				}
			}
			return null;
		}
		#endregion
		#region ResolveBaseTypes
		/// <summary>
		/// Returns null when there is no cache or when the type has not been cached, and an empty
		/// array for a null type. Callers must tell null (unknown) apart from an empty array (no
		/// bases).
		/// </summary>
		ITypeElement[] GetBaseTypesFromCache(ITypeElement type) {
			lock(this) {
				if(type == null) return new ITypeElement[0];
				if(_BaseTypesCache == null)	return null;
				object baseTypesObject = _BaseTypesCache[type];
				return baseTypesObject as ITypeElement[];
			}
		}
		/// <summary>
		/// The first stored value for a type wins, and later adds for the same type are ignored.
		/// Nothing is stored when the cache is absent.
		/// </summary>
		void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes) {
			lock(this) {
				if(type == null) return;
				if(_BaseTypesCache == null)	return;
				if(_BaseTypesCache.ContainsKey(type)) return;
				_BaseTypesCache.Add(type, baseTypes);
			}
		}
		/// <summary>
		/// A type counts as native only when it belongs to a project and the language does not
		/// support implicit pointers. In that case every type that is not a ref or value class or
		/// struct qualifies.
		/// </summary>
		bool IsNativeUnmanagedType(ITypeElement type) {
			if(type == null) return false;
			IProjectElement project = type.Project;
			if(project == null) return false;
			ILanguageService service = ParserServices.LanguageService;
			if(service == null) return false;
			if(service.SupportsImplicitPointers()) return false;
			return !(type is IRefClassElement)
				&& !(type is IRefStructElement)
				&& !(type is IValueClassElement)
				&& !(type is IValueStructElement);
		}

		/// <summary>
		/// Appends the resolved secondary ancestors that are type elements, and drops entries that
		/// resolve to something else.
		/// </summary>
		void ResolveSecondaryAncestors(List<ITypeElement> collector, ITypeElement type) {
			if(type == null) return;
			ArrayList secondaryAncestorsList = ResolveBaseTypesList(type, type.SecondaryAncestors);
			if(secondaryAncestorsList == null || secondaryAncestorsList.Count == 0) return;
			foreach(IElement e in secondaryAncestorsList) {
				ITypeElement typeElement = e as ITypeElement;
				if(typeElement != null) collector.Add(typeElement);
			}
		}
		/// <summary>
		/// Examples: class C : IDisposable gives [Object, IDisposable], struct S gives [ValueType],
		/// interface I : J gives [Object, J], and System.Object or null gives an empty array.
		/// Object or ValueType is always inserted at index 0, ahead of the declared ancestors.
		/// </summary>
		ITypeElement[] ResolveBaseTypesInternal(ITypeElement type) {
			if(type == null) return new ITypeElement[0];
			if(IsSystemObject(type)) return new ITypeElement[0];
			List<ITypeElement> result = new List<ITypeElement>();
			// An enum's only base is the result of ResolveSystemEnumType, and its declared
			// ancestors are not consulted.
			if(type is IEnumerationElement) {
				ITypeElement enumType = ResolveSystemEnumType(type);
				if(enumType != null) result.Add(enumType);
				return result.ToArray();
			}
			// The System.MulticastDelegate type gets the result of ResolveSystemDelegateType, and
			// any other delegate gets that of ResolveSystemMultiCastDelegateType. System.Delegate
			// itself falls through to the general rules below.
			if(type is IDelegateElement && !IsSystemDelegate(type)) { // custom delegate type
				ITypeElement delegateType = null;
				if(IsSystemMulticastDelegate(type)) {
					delegateType = ResolveSystemDelegateType(type);
				}
				else {
					delegateType = ResolveSystemMultiCastDelegateType(type);
				}
				if(delegateType != null)
					result.Add(delegateType);
				return result.ToArray();
			}

			if(type.PrimaryAncestor != null) {
				ITypeElement primaryAncestor = ResolveType(type.PrimaryAncestor) as ITypeElement;
				if(primaryAncestor != null) {
					result.Add(primaryAncestor);
				}
			}
			ResolveSecondaryAncestors(result, type);
			// Applies when no class base was resolved, including when the primary ancestor failed
			// to resolve. Native unmanaged types then get no implicit base at all.
			if(!ContainsNonInterfaceTypes(result) && !(type is IInterfaceElement)) {
				if(IsNativeUnmanagedType(type)) {
					return new ITypeElement[0];
				}
				ITypeElement objectBaseType = null;
				if(type is IStructElement) {
					objectBaseType = ResolveSystemValueType(type);
				}
				else {
					objectBaseType = ResolveSystemObject(type);
				}
				if(objectBaseType != null) {
					result.Insert(0, objectBaseType);
				}
			}
			if(type is IInterfaceElement) {
				ITypeElement objectBaseType = ResolveSystemObject(type);
				if(objectBaseType != null) {
					result.Insert(0, objectBaseType);
				}
			}
			return result.ToArray();
		}
		/// <summary>
		/// Adds every transitive base type once, in depth-first pre-order. The visited table stops
		/// cycles, and the starting type is not added unless it appears among its own ancestors.
		/// </summary>
		void ResolveAllBaseTypes(ArrayList result, Hashtable visited, ITypeElement type) {
			if(visited == null || result == null || type == null)
				return;
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			int count = baseTypes.Length;
			for(int i = 0; i < count; i++) {
				ITypeElement baseType = baseTypes[i];
				if(baseType != null && !visited.ContainsKey(baseType)) {
					visited.Add(baseType, baseType);
					result.Add(baseType);
					ResolveAllBaseTypes(result, visited, baseType);
				}
			}
		}
		#endregion
		#region TypeMembers
		/// <summary>
		/// These overloads default skipOverloadResolution and checkExtensionMethod to false.
		/// </summary>
		IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments) {
			return FilterMembers(members, arguments, filterByArguments, false);
		}
		IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution) {
			return FilterMembers(members, arguments, filterByArguments, skipOverloadResolution, false);
		}
		/// <summary>
		/// Without argument filtering, only methods are kept. With it, MemberWithParametersFilter
		/// matches parameters against the arguments. If no member matches and the language allows
		/// calls without parentheses, the arguments may really be an index into a member's value,
		/// so members with a matching indexer are returned instead.
		/// </summary>
		IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution, bool checkExtensionMethod) {
			IElementCollectionFilter filter = ElementFilters.Method;
			if(filterByArguments) {
				MemberWithParametersFilter parametersFilter = new MemberWithParametersFilter(this, arguments, true);
				parametersFilter.SkipOverloadResolution = skipOverloadResolution;
				parametersFilter.CheckExtensionMethod = checkExtensionMethod;
				filter = parametersFilter;
			}
			IElementCollection methodMembersCollection = filter.Apply(members);
			if(methodMembersCollection == null || methodMembersCollection.Count == 0) {
				if(ParserServices.LanguageService.SupportsParenslessCalls()) {
					if(filterByArguments)
						return FilterMembersWithIndexersType(members, arguments, skipOverloadResolution);
				}
			}
			return methodMembersCollection;
		}
		/// <summary>
		/// Keeps a member whose type has an indexer matching the arguments, or whose type is an
		/// array with a compatible rank. The member itself is added, not the indexer. Members
		/// without a Type, or whose type does not resolve, are dropped.
		/// </summary>
		IElementCollection FilterMembersWithIndexersType(IElementCollection members, IExpressionCollection arguments, bool skipOverloadResolution) {
			if(members == null || members.Count == 0) return IElementCollection.Empty;
			IElementCollection result = new IElementCollection();
			int count = members.Count;
			for(int i = 0; i < count; i++) {
				IHasType hasType = members[i] as IHasType;
				if(hasType != null) {
					if(hasType.Type != null) {
						IElement type = ResolveType(hasType.Type);
						if(type != null) {
							if(type is ITypeElement) {
								IElement indexer = FindIndexer((ITypeElement)type, arguments);
								if(indexer != null) result.Add(hasType);
								continue;
							}
							else if(type is ITypeReferenceExpression) {
								if(IsArrayIndexer((ITypeReferenceExpression)type, arguments)) result.Add(hasType);
								continue ;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// For example, int[,] indexed by (i, j) with both integer typed is true. (i) alone is
		/// false because the count 1 differs from rank 2, and a non-integer argument also gives
		/// false.
		/// </summary>
		bool IsArrayIndexer(ITypeReferenceExpression typeRef, IExpressionCollection arguments) {
			if(typeRef == null) return false;
			if(typeRef.TypeReferenceType != TypeReferenceType.Array) return false;
			if(arguments == null) return false;
			int count = arguments.Count;
			if(count == 0 || count != typeRef.Rank) return false;
			foreach(IExpression arg in arguments) {
				IElement type = ResolveType(arg);
				PrimitiveType primitiveType = PrimitiveTypeUtils.ToPrimitiveType(type);
				if(!PrimitiveTypeUtils.IsIntegerType(primitiveType)) return false;
			}
			return true;
		}
		#endregion
		#region OtherPrivateMethods
		/// <summary>
		/// True as soon as one entry is not an interface. Null or empty lists give false.
		/// </summary>
		bool ContainsNonInterfaceTypes(List<ITypeElement> types) {
			if(types == null || types.Count == 0)
				return false;
			int count = types.Count;
			for(int i = 0; i < count; i++) {
				if(!(types[i] is IInterfaceElement))
					return true;
			}
			return false;
		}

		ITypeElement GetParentType(IElement element) {
			return FindParentType(element);
		}
		#region Attributes Elements
		/// <summary>
		/// True when the expression is the left side of its nearest enclosing attribute variable
		/// initializer and lies inside an attribute, which is the name side of a named attribute
		/// argument.
		/// </summary>
		bool IsAttributeInitializerLeft(IExpression expression) {
			if(expression == null)
				return false;
			IAttributeVariableInitializer attributeVariableInitializer = expression.GetParent(LanguageElementType.AttributeVariableInitializer) as IAttributeVariableInitializer;
			if(attributeVariableInitializer == null) return false;
			if(attributeVariableInitializer.LeftSide != expression) return false;
			return expression.GetParent(LanguageElementType.Attribute) != null;
		}

		/// <summary>
		/// Same test as above, but for an assignment expression inside an attribute.
		/// </summary>
		bool IsAttributeAssignmentLeft(IExpression expression) {
			if(expression == null)
				return false;
			IAssignmentExpression assignExpression = expression.GetParent(LanguageElementType.AssignmentExpression) as IAssignmentExpression;
			if(assignExpression == null) return false;
			if(assignExpression.LeftSide != expression) return false;
			return expression.GetParent(LanguageElementType.Attribute) != null;
		}
		#endregion
		#region Delegate Move
		/// <summary>
		/// Resolves the source expression, and only when that yields a delegate declaration does it
		/// resolve the declaration's Type. Anything else gives null.
		/// </summary>
		IElement ResolveDelegateMethodCallType(IExpression source) {
			if(source == null) return null;
			IElement result = ResolveExpression(source);
			IDelegateElement delegateElement = result as IDelegateElement;
			if(delegateElement != null) {
				return ResolveType(delegateElement.Type);
			}
			return null;
		}
		#endregion
		#region Local declaration cache
		/// <summary>
		/// A method's implicit variable is added first. Then each child from AllChildren that
		/// passes ElementFilters.IsLocal is added and searched recursively, so declarations come in
		/// pre-order.
		/// </summary>
		void GetLocalDeclarations(IElement element, IElementCollection result) {
			if(element == null) return;
			IMethodElement method;
			if(element is IMethodElement) {
				method = (IMethodElement)element;
				if(method.HasImplicitVariable) {
					result.Add(method.ImplicitVariable);
				}
			}
			IEnumerable<IElement> allChildren = element.AllChildren;
			if(allChildren == null) return;
			foreach(IElement child in allChildren) {
				if(ElementFilters.IsLocal(child)) {
					result.Add(child);
				}
				GetLocalDeclarations(child, result);
			}
		}
		/// <summary>
		/// The cache records the case sensitivity of the key's language, so names are compared the
		/// way that language compares them.
		/// </summary>
		LocalDeclarationCache CreateLocalDeclarationCache(IElement key) {
			if(key == null) return null;
			IElementCollection localDeclarations = new IElementCollection();
			GetLocalDeclarations(key, localDeclarations);
			return new LocalDeclarationCache(localDeclarations, IsLanguageCaseSensitive(key));
		}

		/// <summary>
		/// The nearest HtmlAttribute ancestor wins. Otherwise variable ancestors are walked outward
		/// and the first one marked IsAspxTag is returned.
		/// </summary>
		IElement GetParentAspxVariableOrHtmlAttribute(IElement start) {
			if(start == null)
				return null;
			HtmlAttribute htmlAttribute = start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if(htmlAttribute != null) return htmlAttribute;
			IBaseVariable varElement = start.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			while(varElement != null) {
				if(varElement.IsAspxTag)
					return varElement;
				varElement = varElement.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
			}
			return null;
		}

		/// <summary>
		/// The cache root is chosen in order: enclosing property, then method, then event, then an
		/// ASPX variable or HTML attribute. Caches are created lazily, one per root, under
		/// lock(this). Without a root or a cache table the result is null.
		/// </summary>
		LocalDeclarationCache GetLocalDeclarationCache(IElement start) {
			lock (this)
			{
				if (start == null)
					return null;
				IElement localRoot = start.ParentProperty;
				if (localRoot == null) localRoot = start.ParentMethod;
				if (localRoot == null) localRoot = start.ParentEvent;
				if (localRoot == null) {
					IElement aspxOrHtml = GetParentAspxVariableOrHtmlAttribute(start);
					if (aspxOrHtml != null)
						localRoot = aspxOrHtml;
				}
				if (localRoot == null)
					return null;
				if (_LocalDeclarationCaches == null)
					return null;
				LocalDeclarationCache cache = null;
				if (!_LocalDeclarationCaches.ContainsKey(localRoot)) {
					cache = CreateLocalDeclarationCache(localRoot);
					_LocalDeclarationCaches.Add(localRoot, cache);
				}
				return (LocalDeclarationCache)_LocalDeclarationCaches[localRoot];
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// The first declaration supplies the name and the type to search from. Variables, other
		/// than implicit variable declaration statements, are returned without filtering. Otherwise
		/// prototypes are added, candidates are filtered by the arguments, and base types are
		/// searched only when searchOnlyInCurrentClass is false.
		/// </summary>
		IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments) {
			IElementCollection declarations = FindDeclarationForExpression(element, filterByArguments);
			if(declarations == null || declarations.Count == 0) return null;
			IElement firstElement = declarations[0];
			string name = firstElement.Name;
			ITypeElement currentType = firstElement.ParentType;
			if((firstElement is IBaseVariable)) {
				IVariableDeclarationStatement statement = firstElement as IVariableDeclarationStatement;
				if(statement == null || !statement.IsImplicit) //need to make sure that implicit method is found
					return declarations;
			}
			declarations = AddPrototypesIfNeeded(declarations);
			IElementCollection resultList = GetMemberDeclarationsList(declarations);
			IElementCollection filteredList = FilterMembers(resultList, arguments, filterByArguments);
			if(filteredList != null && filteredList.Count > 0) {
				return filteredList;
			}
			if(!searchOnlyInCurrentClass) {
				Hashtable types = new Hashtable();
				bool isInterface = CanCheckInterfaces(currentType);
				return FindMethodDeclarationsInBaseTypes(types, element, currentType, name, arguments, filterByArguments, isInterface);
			}
			return null;
		}

		/// <summary>
		/// When the language does not support prototypes, the same collection is returned
		/// unchanged. Otherwise each method is replaced by its prototypes when FindPrototypes
		/// returns an array, and every other element is kept.
		/// </summary>
		IElementCollection AddPrototypesIfNeeded(IElementCollection declarations) {
			if(declarations == null) return null;
			ILanguageService service = ParserServices.LanguageService;
			if(!service.SupportsPrototypesAndImplementations()) return declarations;
			IElementCollection resultCollection = new IElementCollection();
			foreach(IElement element in declarations) {
				IMethodElement method = element as IMethodElement;
				if(method != null) {
					IMethodPrototypeElement[] prototypes = FindPrototypes(method);
					if(prototypes != null) {
						resultCollection.AddRange(prototypes);
					}
					else {
						resultCollection.Add(method);
					}
				}
				else resultCollection.Add(element);
			}
			return resultCollection;
		}

		IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments) {
			if(element == null) return null;
			return FindExtensionMethods(element, arguments);
		}

		/// <summary>
		/// Search order: enclosing namespaces from innermost outward, with each namespace's
		/// candidates filtered before being accepted. After that come the project's default
		/// namespace, its root namespace and then its referenced namespaces. The first non-empty
		/// result wins, and if none is found the result is null.
		/// </summary>
		IElementCollection FindExtensionMethods(IExpression element, IExpressionCollection arguments) {
			if(element == null) return null;
			IElementCollection extensionMethods = null;
			bool isCaseSensitive = IsLanguageCaseSensitive(element);
			INamespaceElement currentNamespace = GetParentNamespace(element);
			while(currentNamespace != null) {
				extensionMethods = FindExtensionMethods(currentNamespace, element, arguments, isCaseSensitive);
				if(extensionMethods != null && extensionMethods.Count > 0) {
					extensionMethods = FilterExtensionMethods(extensionMethods, element, arguments);
					if(extensionMethods != null && extensionMethods.Count > 0) {
						return extensionMethods;
					}
				}
				currentNamespace = GetParentNamespace(currentNamespace);
			}
			IProjectElement activeProject = GetProject(element);
			extensionMethods = FindExtensionMethodsInDefaultNamespace(activeProject, element, arguments, isCaseSensitive);
			if(extensionMethods != null && extensionMethods.Count > 0) {
				return extensionMethods;
			}
			extensionMethods = FindExtensionMethodsInRootNamespace(activeProject, element, arguments, isCaseSensitive);
			if(extensionMethods != null && extensionMethods.Count > 0) {
				return extensionMethods;
			}
			extensionMethods = FindExtensionMethodsInReferencedNamespaces(activeProject, element, arguments, isCaseSensitive);
			if(extensionMethods != null && extensionMethods.Count > 0) {
				return extensionMethods;
			}
			return null;
		}

		/// <summary>
		/// Needs a project whose RootNamespace is set and can be found, and collects the types
		/// among that namespace's children. Without a project, the result is null.
		/// </summary>
		IElementCollection FindExtensionMethodsInRootNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if(element == null) return null;
			IElementCollection typesList = null;
#region Root Namespace types (i.e vb ProjectProperties | Application tab | Root Namespace field)
			if(activeProject != null) {
#region root namespace
				ProjectSourceModelCache sourceModel = activeProject.SourceModel;
				string rootNamespaceName = activeProject.RootNamespace;
				if(rootNamespaceName == null) return null;
				IElement rootNamespace = activeProject.FindElementByFullName(rootNamespaceName);
				if(rootNamespace == null) return null;
				typesList = ElementCollector.CollectElements(rootNamespace.Children, ElementFilters.Type);
#endregion
			}
#endregion
			if(typesList != null) {
				IElementCollection resultList = FindExtensionMethods(typesList, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(resultList, element, arguments);
			}

			return null;
		}
		/// <summary>
		/// With a project, the types come from the project's RootProjectSymbols. Without a project,
		/// they come from the children of the element's first file.
		/// </summary>
		IElementCollection FindExtensionMethodsInDefaultNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
			if(element == null) return null;
			IElementCollection typesList = null;
#region Default namespace
			if(activeProject != null) {
				ProjectSourceModelCache sourceModel = activeProject.SourceModel;
				IElementCollection rootNamespace = sourceModel.RootProjectSymbols;
				typesList = ElementCollector.CollectElements(rootNamespace, ElementFilters.Type);
			}
			else {
#region Root namespace of file
				ISourceFile sourceFile = element.FirstFile;
				if(sourceFile != null) {
					IElementCollection fileChildren = sourceFile.Children;
					typesList = ElementCollector.CollectElements(fileChildren, ElementFilters.Type);
				}
#endregion
			}
#endregion
			if(typesList != null) {
				IElementCollection resultList = FindExtensionMethods(typesList, element, arguments, isCaseSensitive);
				return FilterExtensionMethods(resultList, element, arguments);
			}
			return null;
		}
		#endregion
	}
}
