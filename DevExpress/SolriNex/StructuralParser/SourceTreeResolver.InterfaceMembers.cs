/*
 * Resolves source-model expressions and declarations to the elements they denote, and finds
 * constructors, base members, matching members and ancestor types. Most Resolve overloads follow
 * one pattern: null input or a missing sub-expression gives null; otherwise the inner expression
 * resolves against this resolver through Resolve(this) or ResolveExpression, and the result passes
 * through ResolveElementType, which returns types and namespaces unchanged and hands every other
 * element to ResolveElementTypeInternal. The constructor lookups each find a target type by their
 * own route, then share GetConstructorsFromType and FilterMembers to narrow the candidates by the
 * argument list. Framework types are located by full name in the core assembly through
 * ResolveCoreType, and ResolveBaseTypes keeps its results in a per-type cache. Dotted names are
 * narrowed one segment at a time, with a full-name search as the fallback.
 */
#region .NET

using System;
using System.Collections;
using System.Collections.Specialized;


#endregion .NET

namespace DevExpress.SolriNex.StructuralParser {
  public partial class SourceTreeResolver: ISourceTreeResolver {
    #region ISourceTreeResolver Members
    /// <summary>
    /// The creation expression resolves itself against this resolver, and the element it yields
    /// supplies the constructors that FilterMembers narrows by argument. A null element or an
    /// unresolved type gives null rather than an empty collection.
    /// </summary>
    public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments) {
      if (element == null)
        return null;
      IElement elementType = element.Resolve(this);
      if (elementType == null) {
        return null;
      }

      IElementCollection elements = GetConstructorsFromType(elementType);
      return FilterMembers(elements, arguments);
    }

    /// <summary>
    /// The initializer's Target chooses the containing class or its base class as the type whose
    /// constructors are searched. Any other target value leaves target null, and so does a found
    /// element that is not an ITypeElement; both give null.
    /// </summary>
    public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments) {
      if (element == null)
        return null;

      ITypeElement target = null;
      switch (element.Target) {
        case InitializerTarget.ThisClass:
          target = FindThisClass(element) as ITypeElement;
          break;
        case InitializerTarget.Ancestor:
          target = FindBaseClass(element) as ITypeElement;
          break;
      }

      if (target == null)
        return null;

      IElementCollection elements = GetConstructorsFromType(target);
      return FilterMembers(elements, arguments);
    }

    /// <summary>
    /// The type is already known here, so no resolution step runs before the constructors are
    /// collected and filtered.
    /// </summary>
    public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments) {
      if (type == null)
        return null;

      IElementCollection elements = GetConstructorsFromType(type);
      return FilterMembers(elements, arguments);
    }

    /// <summary>
    /// The reference is looked up as a type or namespace. A namespace, or a reference that finds
    /// nothing, fails the ITypeElement cast and gives null.
    /// </summary>
    public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments) {
      if (reference == null)
        return null;
      ITypeElement target = FindTypeOrNamespace(reference) as ITypeElement;
      if (target == null)
        return null;
      IElementCollection elements = GetConstructorsFromType(target);
      return FilterMembers(elements, arguments);
    }

    /// <summary>
    /// Decides whether target overrides declaration. Both must be member elements with parent
    /// types, and target's parent type must descend from declaration's parent type. Both must also
    /// trace back through GetBaseMember to base members whose declarations match under
    /// LiteModelUtils.DeclarationsMatch, with false passed as its last argument. Any null along the
    /// way gives false instead of an exception.
    /// </summary>
    public bool IsDeclarationOverriden(IElement declaration, IElement target) {
      if (declaration == null || target == null)
        return false;

      if (!ElementFilters.IsMember(declaration))
        return false;

      IMemberElement sourceAsMember = declaration as IMemberElement;
      if (sourceAsMember == null)
        return false;
      IMemberElement targetAsMember = target as IMemberElement;
      if (targetAsMember == null)
        return false;
      ITypeElement sourceParent = declaration.ParentType;
      ITypeElement targetParent = target.ParentType;
      if (sourceParent == null || targetParent == null)
        return false;
      // The hierarchy check runs before the base-member walks, so members of unrelated types never
      // reach the recursive GetBaseMember calls.
      if (!targetParent.DescendsFrom(sourceParent))
        return false;
      IMemberElement baseSource = GetBaseMember(sourceAsMember);
      IMemberElement baseTarget = GetBaseMember(targetAsMember);
      if (baseSource == null || baseTarget == null)
        return false;

      return LiteModelUtils.DeclarationsMatch(this, baseSource, baseTarget, false);
    }

		/// <summary>
		/// Finds the member at the start of an override chain. A member that passes the
		/// virtual-modifier check, or is abstract, is its own base. A member marked new breaks the
		/// chain, so null is returned. Any other member is searched for in its parent type through
		/// the GetBaseMember(type, target) overload, which continues the walk upward.
		/// </summary>
		public IMemberElement GetBaseMember(IMemberElement target) {
			IMemberElement result = target as IMemberElement;
			// The cast to IMemberElement never changes target, so result is null here and the
			// member itself later on.
			if (target == null)
				return result;
			if (CheckBaseMemberVirtualModifier(target))
				return target;
			else if (target.IsAbstract)
				return target;
			else if (target.IsNew)
				return null;
			// When no parent type is found, the member itself is returned as its own base.
			ITypeElement type = GetParentType(target);
			if (type == null)
				return result;
			return GetBaseMember(type, target);
		}

    public IElement FindMatchingMember(IElementCollection members, IMemberElement member) {
      return FindMatchingMember(members, member, false);
    }

    /// <summary>
    /// Walks the members in collection order and returns the first one whose parameter signature
    /// matches member's, handing ignoreInterfaceName through to SignatureHelper. Entries that are
    /// not IMemberElement are skipped. Null or empty input, or no match, gives null.
    /// </summary>
    public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
      if (members == null || members.Count == 0)
        return null;
      int count = members.Count;
      for (int i = 0; i < count; i++) {
        IMemberElement candidate = members[i] as IMemberElement;
        if (candidate != null)
          if (SignatureHelper.SignaturesMatch(
            this,
            candidate as IWithParameters,
            member as IWithParameters,
            ignoreInterfaceName)) {
            return candidate;
          }
      }
      return null;
    }

    public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member) {
      return FindMatchingMembers(members, member, false);
    }

    /// <summary>
    /// Collects every matching member instead of the first. A null or empty collection gives null,
    /// but a collection with no match gives an empty result, so callers must handle both.
    /// </summary>
    public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
      if (members == null || members.Count == 0)
        return null;

      IElementCollection result = new IElementCollection();

      int count = members.Count;
      for (int i = 0; i < count; i++) {
        IMemberElement candidate = members[i] as IMemberElement;
        if (candidate != null) {
          IWithParameters candidateWithParameters = candidate as IWithParameters;
          IWithParameters withParameters = member as IWithParameters;
          
          // When both sides carry parameters, the full signature comparison decides. Otherwise
          // only the strings returned by GetSignaturePart are compared.
          if (candidateWithParameters != null && withParameters != null) {
            if (SignatureHelper.SignaturesMatch(
                  this,
                  candidateWithParameters,
                  withParameters,
                  ignoreInterfaceName)) {
              result.Add(candidate);
            }
          } else {
            string candidateSignature = LiteModelUtils.GetSignaturePart(candidate);
            string memberSignature = LiteModelUtils.GetSignaturePart(member);
            // String.Compare takes ignoreCase as its third argument, so it receives the negation
            // of the candidate language's case sensitivity. In a case-insensitive language "Count"
            // and "count" compare equal (result 0) and the candidate is added.
            if (String.Compare(candidateSignature, memberSignature, !IsLanguageCaseSensitive(candidate)) == 0) {
              result.Add(candidate);
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Keeps only the interfaces among the direct base types from ResolveBaseTypes, in their
    /// original order. The list is never null: a null type or unresolved bases give an empty list.
    /// </summary>
    public ArrayList ResolveAncestorInterfaces(ITypeElement type) {
      ArrayList result = new ArrayList();
      if (type == null)
        return result;

      ITypeElement[] types = ResolveBaseTypes(type);
      if (types == null)
        return result;

      int count = types.Length;
      for (int i = 0; i < count; i++)
        if (types[i] is IInterfaceElement)
          result.Add(types[i]);
      return result;
    }

    /// <summary>
    /// Finds the one ancestor of a type. System.Object has none, and an enumeration's ancestor is
    /// System.Enum. Otherwise the primary ancestor reference is resolved, first as an expression
    /// and then by its full signature. If that fails, classes and structs search their secondary
    /// ancestors for a class or struct, interfaces search theirs for an interface, and
    /// System.Object is the final fallback.
    /// </summary>
    public IElement ResolveTypeAncestor(ITypeElement type) {
      if (type == null)
        return null;
      if (IsSystemObject(type))
        return null;
      else if (type is IEnumerationElement)
        return ResolveType(type, "System.Enum");
      IElement result = null;

      if (type.PrimaryAncestor != null)
        result = type.PrimaryAncestor.Resolve(this);

      // The full-signature retry runs only when the primary ancestor has a non-empty name.
      if (result == null && type.PrimaryAncestor != null)
        if (type.PrimaryAncestor.Name != null && type.PrimaryAncestor.Name.Length > 0)
          result = ResolveType(type, type.PrimaryAncestor.FullSignature);

      if (result != null)
        return result;

      LiteTypeReferenceExpressionCollection bases = new LiteTypeReferenceExpressionCollection();
      if (type.ElementType == LanguageElementType.Class
          || type.ElementType == LanguageElementType.Struct) {
        bases.AddRange(type.SecondaryAncestors);
        // The secondary ancestors are tried twice: first as the reference expressions themselves,
        // then as the full signatures that GetReferenceFullSignatures builds from them.
        result = FindAncestorClassOrStruct(type, bases);
        if (result == null)
          result = FindAncestorClassOrStruct(type, GetReferenceFullSignatures(type.SecondaryAncestors));
        if (result != null)
          return result;
      }
      else if (type.ElementType == LanguageElementType.Interface) {
        bases.AddRange(type.SecondaryAncestors);
        result = FindAncestorInterface(type, bases);
        if (result != null)
          return result;
      }

      // Reached by any type whose ancestors did not resolve, and by types of other element kinds,
      // so an interface with no resolvable base also gets System.Object.
      return ResolveSystemObject(type);
    }

    /// <summary>
    /// Memoizes base types per type: a cached array is returned as it is, and otherwise the bases
    /// are computed and stored. Because a null read from the cache counts as a miss, a type whose
    /// computation yields null is computed again on every call.
    /// </summary>
    public ITypeElement[] ResolveBaseTypes(ITypeElement type) {
      ITypeElement[] typeBaseTypesCached = GetBaseTypesFromCache(type);

      if (typeBaseTypesCached != null)
        return typeBaseTypesCached;

      ITypeElement[] types = ResolveBaseTypesInternal(type);
      AddToBaseTypesCache(type, types);
      return types;
    }

    /// <summary>
    /// Gathers the base types transitively through the recursive overload, which shares the result
    /// list and the hashtable across every level. The list is then converted to a typed
    /// ITypeElement array.
    /// </summary>
    public ITypeElement[] ResolveAllBaseTypes(ITypeElement type) {
      ArrayList result = new ArrayList();
      Hashtable descendantTypes = new Hashtable();
      ResolveAllBaseTypes(result, descendantTypes, type);

      return result.ToArray(typeof(ITypeElement)) as ITypeElement[];
    }

    /// <summary>
    /// Resolves each non-empty name to its first declaration, searched from element's scope. Names
    /// that do not resolve are dropped, so the output can be shorter than the input and its
    /// positions need not match the input's.
    /// </summary>
    public ArrayList ResolveList(IElement element, StringCollection simpleNames) {
      ArrayList data = new ArrayList();

      if (element == null || simpleNames == null || simpleNames.Count == 0)
        return data;

      for (int i = 0; i < simpleNames.Count; i++) {
        string value = simpleNames[i];
        if (value == null || value.Length == 0)
          continue;
        IElement declaration = ResolveFirst(element, value);
        if (declaration != null)
          data.Add(declaration);
      }
      return data;
    }

    public IElement ResolveFirst(IElement start, string fullName) {
      return ResolveFirst(start, fullName, false);
    }

    /// <summary>
    /// Runs the dotted-name search and keeps only its first hit. No hit gives null.
    /// </summary>
    public IElement ResolveFirst(IElement start, string fullName, bool isNamespace) {
      ArrayList declarations = Resolve(start, fullName, isNamespace);
      if (declarations == null || declarations.Count == 0)
        return null;
      else
        return (IElement)declarations[0];
    }

    /// <summary>
    /// Types and namespaces already are the wanted result and come back unchanged. Every other
    /// element goes to ResolveElementTypeInternal to find its type.
    /// </summary>
    public IElement ResolveElementType(IElement element) {
      if (element == null)
        return null;

      if (LiteModelUtils.IsTypeDeclaration(element))
        return element;

      if (LiteModelUtils.IsNamespace(element))
        return element;

      return ResolveElementTypeInternal(element);
    }


    /// <summary>
    /// True when start is a reference whose Source is itself a reference that declares a type or
    /// namespace, as in a qualified name X.Y where X names a type or namespace.
    /// </summary>
    private bool HasNamespaceOrTypeReferenceSource(IElement start) {
      if (start == null)
        return false;
      IReferenceExpression startElementRef = start as IReferenceExpression;
      if (startElementRef == null)
        return false;
      IReferenceExpression sourceReference = startElementRef.Source as IReferenceExpression;
      if (sourceReference == null)
        return false;
      IElement sourceDeclaration = FindFirstElementDeclaration(sourceReference);
      return ElementFilters.IsTypeOrNamespace(sourceDeclaration);
    }

    /// <summary>
    /// Decides whether the name at start refers to type as a type rather than to a member with the
    /// same name. A type reference expression always counts, and a local never does. A type also
    /// counts when it is qualified by a type or namespace, when no member of that name is visible
    /// from start, or when one of the visible members of that name is itself a type.
    /// </summary>
    public bool IsTypeReference(IElement type, IElement start) {
      if (type == null || start == null)
        return false;

      if (start is ITypeReferenceExpression)
        return true;

      if (ElementFilters.IsLocal(type))
        return false;

      string typeName = LiteModelUtils.GetSignaturePart(type);
      string parentReferenceName = GetParentReferenceExpressionName(start);

      if (ElementFilters.IsType(type)) {
        if (HasNamespaceOrTypeReferenceSource(start))
          return true;

        IElementCollection members = FindAllMembersExceptConstructors(start, null, typeName);
        if (members == null || members.Count == 0)
          return true;
        IElementCollection types = ElementFilters.Type.Apply(members);
        if (types != null && types.Count > 0)
          return true;
        // The visible members share the name but none is a type. The name is still taken as the
        // type only if one of those members returns this type and the access that follows, the
        // parent reference name, finds members that ContainsTypeAccessedElement accepts.
        IElement member = FindMemberByReturnType(members, type);
        if (member == null)
          return false;
        if (parentReferenceName == null || parentReferenceName.Length == 0)
          return false;
        IElementCollection accessedMembers = FindAllMembers(type, null, parentReferenceName);
        return ContainsTypeAccessedElement(accessedMembers);
      }
      // For a member rather than a type, the member's type must have the member's own name, as
      // with a property named after its type; the access that follows then decides, as in the type
      // branch above.
      IElement startType = ResolveElementType(type);
      if (startType == null)
        return false;

      // The name comparison follows the case sensitivity of start's language.
      bool sensitive = LiteModelUtils.IsCaseSensitive(start);
      if (!LiteModelUtils.NamesMatch(startType, typeName, sensitive))
        return false;

      if (parentReferenceName == null || parentReferenceName.Length == 0)
        return false;

      IElementCollection startTypeMembers = FindAllMembers(startType, null, parentReferenceName);
      return ContainsTypeAccessedElement(startTypeMembers);
    }

    /// <summary>
    /// Overload for callers that already know the case sensitivity, such as ResolveType with a
    /// primitive name.
    /// </summary>
    private ITypeElement ResolveCoreType(string typeName, bool isCaseSensitive) {
      return FindElementInCoreAssembly(typeName, isCaseSensitive);
    }

    /// <summary>
    /// Finds a framework type by full name in the core assembly, matching case as start's language
    /// does.
    /// </summary>
    public ITypeElement ResolveCoreType(IElement start, string typeName) {
      bool sensitive = IsLanguageCaseSensitive(start);
      return FindElementInCoreAssembly(typeName, sensitive);
    }

    /// <summary>
    /// The full name for System.Object comes from PrimitiveTypeUtils, so it matches the name used
    /// for other primitive lookups.
    /// </summary>
    public ITypeElement ResolveSystemObject(IElement start) {
      return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object));
    }

    public ITypeElement ResolveSystemString(IElement start) {
      return ResolveCoreType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String));
    }

    public ITypeElement ResolveSystemArray(IElement start) {
      return ResolveCoreType(start, "System.Array");
    }

    public ITypeElement ResolveSystemValueType(IElement start) {
      return ResolveCoreType(start, "System.ValueType");
    }

    public ITypeElement ResolveSystemEnumType(IElement start) {
      return ResolveCoreType(start, "System.Enum");
    }

    public ITypeElement ResolveSystemDelegateType(IElement start) {
      return ResolveCoreType(start, "System.Delegate");
    }

    public ITypeElement ResolveSystemMultiCastDelegateType(IElement start) {
      return ResolveCoreType(start, "System.MulticastDelegate");
    }
    
    /// <summary>
    /// Generic framework types are named with their arity suffix, so Nullable&lt;T&gt; is looked up
    /// as "System.Nullable`1".
    /// </summary>
    public ITypeElement ResolveSystemNullable(IElement start) {
      return ResolveCoreType(start, "System.Nullable`1");
    }

    public ITypeElement ResolveSystemGenericIEnumerable(IElement start) {
      return ResolveCoreType(start, "System.Collections.Generic.IEnumerable`1");
    }

    /// <summary>
    /// A type reference goes through the general expression path; this overload is the typed entry
    /// point for it.
    /// </summary>
    public IElement ResolveType(ITypeReferenceExpression typeRef) {
      return ResolveExpression(typeRef);
    }

    /// <summary>
    /// Resolves a type name as seen from start. start itself is returned when it is a type
    /// declaration with that name. Otherwise the language service for start's language expands the
    /// name to a full type name, and a lookup follows. Null start or an empty name gives null.
    /// </summary>
    public IElement ResolveType(IElement start, string typeName) {
      if (start == null || typeName == null || typeName.Length == 0)
        return null;
      bool isCaseSensitive = IsLanguageCaseSensitive(start);
      if (LiteModelUtils.IsTypeDeclaration(start) && LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, isCaseSensitive))
        return start;

      IProjectElement project = GetProject(start);
      IElement declaration = null;
      string languageID = LanguageService.GetLanguageID(start);
      string fullName = LanguageService.GetFullTypeName(typeName, languageID);

      // Only inside a project do primitive full names go straight to the core assembly; without a
      // project every name goes through alias, type and namespace lookup.
      if (project != null) {
        if (PrimitiveTypeUtils.IsPrimitiveType(fullName))
          declaration = ResolveCoreType(fullName, isCaseSensitive);
        else
          declaration = FindAliasOrTypeOrNamespace(start, fullName);
      }
      else if (project == null) {
        declaration = FindAliasOrTypeOrNamespace(start, fullName);
      }
      else
        declaration = FindInProjectByFullName(start, fullName, isCaseSensitive);

      return declaration;
    }

    /// <summary>
    /// Resolves each non-empty name as a type from element's scope. Names that do not resolve, or
    /// that resolve to something other than a type, are dropped.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames) {
      ArrayList data = new ArrayList();

      if (element == null || simpleNames == null || simpleNames.Count == 0)
        return data;

      for (int i = 0; i < simpleNames.Count; i++) {
        string value = simpleNames[i];
        if (value == null || value.Length == 0)
          continue;
        ITypeElement type = ResolveType(element, value) as ITypeElement;
        if (type != null)
          data.Add(type);
      }
      return data;
    }

    /// <summary>
    /// Resolves each non-null reference through the expression path. Unlike the string overload,
    /// any declaration is kept, whether or not it is a type.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases) {
      ArrayList result = new ArrayList();

      if (element == null || bases == null || bases.Length == 0)
        return result;

      int count = bases.Length;
      for (int i = 0; i < count; i++) {
        ITypeReferenceExpression typeRef = bases[i];
        if (typeRef == null)
          continue;
        IElement declaration = ResolveExpression(typeRef);
        if (declaration != null)
          result.Add(declaration);
      }

      return result;
    }

    /// <summary>
    /// Copies the collection into an array so that both collection forms share one loop. A null
    /// collection gives an empty list, not null.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases) {
      if (bases == null)
        return new ArrayList();
      ITypeReferenceExpression[] items = new ITypeReferenceExpression[bases.Count];
      for (int i = 0; i < bases.Count; i++)
        items[i] = bases[i];
      return ResolveBaseTypesList(element, items);
    }

    /// <summary>
    /// ResolveMethodGroup only decides whether the expression names a method group; the delegate
    /// type returned comes from FindDelegateInContext, based on where the expression is used.
    /// </summary>
    private IElement TryResolveMethodGroupType(IExpression expression) {
      if (expression == null)
        return null;

      IElement type = ResolveMethodGroup(expression);
      if (type == null)
        return null;

      // Method group conversion
      // http://msdn.microsoft.com/en-us/library/ms173175(VS.100).aspx
      return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
    }

    /// <summary>
    /// Resolves a name reference to a type. A method group becomes its delegate type first.
    /// Otherwise declarations are found for the qualified expression. Only when none are found and
    /// a qualifier exists are extension methods searched, so an unqualified name never reaches the
    /// extension lookup. The first declaration is then turned into its type.
    /// </summary>
    public IElement Resolve(IElementReferenceExpression expression) {
      if (expression == null)
        return null;

      IElement type = TryResolveMethodGroupType(expression);
      if (type != null)
        return type;

      IElement qualifier;
      IElementCollection declarations = FindDeclarationForQualifiedExpression(expression, out qualifier);
      if (declarations == null || declarations.Count == 0)
        if (qualifier != null)
          declarations = FindExtensionMethodDeclarations(expression, null);
      if (declarations == null || declarations.Count == 0)
        return null;
      IElement firstDeclaration = declarations[0];
      return ResolveElementType(firstDeclaration);
    }

    public ArrayList Resolve(IElement start, string fullName) {
      return Resolve(start, fullName, false);
    }

    /// <summary>
    /// Narrows a dotted name one segment at a time. For "A.B.C", A is searched from start, B inside
    /// A's declarations, and C inside B's. isNamespace affects only the first lookup. If the
    /// narrowing ends with nothing, the whole name is searched by ResolveUsingFullName. A null or
    /// empty name gives null.
    /// </summary>
    public ArrayList Resolve(IElement start, string fullName, bool isNamespace) {
      if (fullName == null || fullName == string.Empty)
        return null;

      // Access operators are rewritten before the split, so that the split on '.' sees each
      // segment.
      fullName = SourceModelUtils.ReplaceAccessOperators(fullName);

      IElementCollection declarations = new IElementCollection();

      string[] parts = fullName.Split(new char[] { '.' });

      string currentSection = string.Empty;
      for (int i = 0; i < parts.Length; i++) {
        currentSection = parts[i];
        if (i == 0)
          declarations = FindDeclarations(start, start as IExpression, currentSection, isNamespace);
        else
          declarations = FindDeclarationsInContext(declarations, start as IExpression, currentSection);
      }
      ArrayList result = null;
      if (declarations != null)
        result = new ArrayList(declarations);
      if (result == null || result.Count == 0)
        result = ResolveUsingFullName(start, fullName);
      return result;
    }

    public IMethodElement FindRealization(IMethodPrototypeElement prototype) {
      if (prototype == null)
        return null;
      return null;
    }

    /// <summary>
    /// Looks up one candidate attribute name. An unqualified attribute is searched from the
    /// attribute's own scope, and a qualified one inside the declarations of its qualifier. Either
    /// way, the result is checked by GetAttributeDeclaration.
    /// </summary>
    private ITypeElement FindAttributeDeclaration(IAttributeElement attribute, string name) {
      IElementCollection elements = null;
      IExpression qualifier = attribute.Qualifier;
      if (qualifier == null) {
        elements = FindDeclarations(attribute as IElement, null, name);
        if (elements == null || elements.Count == 0)
          return null;
      }
      else {
        IElementCollection qualifierDeclarations = FindDeclarationForExpression(qualifier);
        elements = FindDeclarationsInContext(qualifierDeclarations, qualifier, name);
        if (elements == null || elements.Count == 0)
          return null;
      }
      return GetAttributeDeclaration(elements);
    }

    /// <summary>
    /// Finds the attribute declaration.
    /// </summary>
    /// <param name="coll">The coll.</param>
    /// <returns></returns>
    private ITypeElement GetAttributeDeclaration(IElementCollection coll) {
      // Only the first declaration is examined. If it is not a type that passes
      // Is("System.Attribute"), null is returned even when a later entry would pass.
      if (coll == null || coll.Count == 0)
        return null;
      ITypeElement result = coll[0] as ITypeElement;
      if (result == null || !result.Is("System.Attribute"))
        return null;
      return result;
    }

    /// <summary>
    /// Resolves the type of the attribute element.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns></returns>
    public IElement FindAttributeDeclaration(IElement element) {
      // A null element, or one that is not an IAttributeElement, gives null.
      if (element == null || !(element is IAttributeElement))
        return null;
      IAttributeElement attribute = (IAttributeElement)element;
      // Attribute suffix can be skipped, or not.
      // Resolve Rules here appear to be:
      // 1. If attribute suffix is present, try to find an attribute with that exact name.
      // 2. If that fails, append the Attribute suffix and try again.
      // 3. If that fails, strip the attribute suffix and try that name.
      //
      // This reflects the order of C# name resolution, and is different
      // than VB, which will strip the Suffix and try that name first.
      // Apparently, VB does it this way: it ignores the presence of the
      // Suffix, because Suffix-appended names override non-suffixed names,
      // even if they're not attributes at all! VB style resolution is not
      // done here, since it doesn't make sense that the keen
      // non-Attribute could override the declared Attribute.
      string name = FormAttributeName(attribute, AttributeSuffixAppendOptions.DoNotAppend);
      ITypeElement result = FindAttributeDeclaration(attribute, name);
      if (result != null)
        return result;
      // For [Obsolete], "Obsolete" is tried first and "ObsoleteAttribute" second. When the name
      // already ends in the suffix, AppendIfAbsent returns the same string and the second lookup
      // is skipped.
      string suffixedName = FormAttributeName(attribute, AttributeSuffixAppendOptions.AppendIfAbsent);
      if (suffixedName != name) {
        result = FindAttributeDeclaration(attribute, suffixedName);
        if (result != null)
          return result;
      }
      // MS .NET security libs contain a case that bucks the VB
      // tradition! SecurityCriticalAttribute can be applied with ANY suffix,
      // even though there is a class with the name SecurityCriticalAttribute.
      // Thus our order of resolution must change to:
      // 1. Find exact name, if not found...
      // 2. Instead of appending Suffix, strip it.
      // This reflects object oriented parsing a bit better, albeit differently
      // than the other languages.
      string alwaysSuffixedName = FormAttributeName(attribute, AttributeSuffixAppendOptions.Always);
      // The third name comes from the Always option. When it equals the first name there is
      // nothing new to try, so null is returned.
      if (alwaysSuffixedName == name)
        return null;
      return FindAttributeDeclaration(attribute, alwaysSuffixedName);
    }

    /// <summary>
    /// Every FindConstructors overload above filters through this form, which passes true as the
    /// third argument.
    /// </summary>
    public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments) {
      return FilterMembers(members, arguments, true);
    }

    /// <summary>
    /// Resolves the type produced by taking an operand's address. In a language without implicit
    /// pointers, and for value types, the operand's type is wrapped in a new type reference created
    /// with the flags true and false. A reference type in a language with implicit pointers comes
    /// back bare.
    /// </summary>
    public IElement Resolve(IAddressOfExpression expression) {
      if (expression == null)
        return null;
      IExpression exp = expression.Expression;
      if (exp == null)
        return null;
      IElement type = exp.Resolve(this);
      IElement declaration = ResolveElementType(type);
      ILanguageService service = ParserServices.LanguageService;
      if (service.SupportsImplicitPointers() == false) {
        return LiteModelUtils.CreateTypeReferenceExpression(declaration, true, false);
      }

      if (DevExpress.SolriNex.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(declaration as ITypeElement))
        return LiteModelUtils.CreateTypeReferenceExpression(declaration, true, false);

      return declaration;
    }

    /// <summary>
    /// An implicit array reference has an element type but no base type name, so its element type
    /// has to be inferred from the initializer values.
    /// </summary>
    private bool IsImplicitArrayType(ITypeReferenceExpression typeRef) {
      if (typeRef == null)
        return false;
      return typeRef.HasElementType && typeRef.BaseType == null;
    }

    /// <summary>
    /// The element type comes from TypeInference.InferBestCommonType over the initializer values.
    /// Without an initializer, without a common type, or when that type does not resolve to a type
    /// element, there is no result.
    /// </summary>
    private IElement ResolveImplicitArrayType(IArrayCreateExpression expression) {
      if (expression == null)
        return null;
      IArrayInitializerExpression initExpression = expression.Initializer;
      if (initExpression == null)
        return null;
      IExpressionCollection initializers = initExpression.Initializers;
      TypeInference inference = new TypeInference();
      ITypeReferenceExpression typeRef = inference.InferBestCommonType(initializers);
      if (typeRef == null)
        return null;
      ITypeElement baseType = ResolveType(typeRef) as ITypeElement;
      
      return CreateArrayType(expression, baseType);
    }

    /// <summary>
    /// The rank is the number of dimension expressions, defaulting to 1. new T[2, 3] has two
    /// dimension expressions and gives a rank-2 array, while a creation with no dimension
    /// expressions gives rank 1.
    /// </summary>
    private IElement CreateArrayType(IArrayCreateExpression expression, ITypeElement type) {
      if (type == null)
        return null;
      int dimensions = 1;
      IExpressionCollection dims = expression.Dimensions;
      if (dims != null && dims.Count > 0)
        dimensions = dims.Count;
      return LiteModelUtils.CreateArrayType(type, dimensions);
    }

    /// <summary>
    /// Resolves the array create expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IArrayCreateExpression expression) {
      if (expression == null)
        return null;
      IExpression baseTypeExpression = expression.BaseType;
      if (baseTypeExpression == null)
        return null;
      ITypeReferenceExpression typeRef;

      if (baseTypeExpression is ITypeReferenceExpression) {
        typeRef = (ITypeReferenceExpression)baseTypeExpression;
        if (typeRef.HasElementType || typeRef.IsNullable) {
          if (IsImplicitArrayType(typeRef))
            return ResolveImplicitArrayType(expression);
          return typeRef;
        }
      }

      ITypeElement baseType = baseTypeExpression.Resolve(this) as ITypeElement;
      return CreateArrayType(expression, baseType);
    }

    /// <summary>
    /// An argument with a direction modifier has the type of its inner expression.
    /// </summary>
    public IElement Resolve(IArgumentDirectionExpression expression) {
      if (expression == null)
        return null;

      IExpression exp = expression.Expression;
      if (exp == null)
        return null;

      IElement type = exp.Resolve(this);
      return ResolveElementType(type);
    }

    /// <summary>
    /// An assignment has the type of its left side; the right side is never resolved.
    /// </summary>
    public IElement Resolve(IAssignmentExpression expression) {
      if (expression == null)
        return null;
      IExpression leftSide = expression.LeftSide;
      if (leftSide == null)
        return null;

      IElement type = leftSide.Resolve(this);
      return ResolveElementType(type);
    }

    /// <summary>
    /// A checked expression has the type of its inner expression.
    /// </summary>
    public IElement Resolve(ICheckedExpression expression) {
      if (expression == null)
        return null;
      IExpression exp = expression.Expression;
      if (exp == null)
        return null;

      IElement type = exp.Resolve(this);
      return ResolveElementType(type);
    }

    /// <summary>
    /// A default-value expression resolves to the type it names.
    /// </summary>
    public IElement Resolve(IDefaultValueExpression expression) {
      if (expression == null)
        return null;
      ITypeReferenceExpression typeReference = expression.TypeReference;
      if (typeReference == null)
        return null;

      IElement type = typeReference.Resolve(this);
      return ResolveElementType(type);
    }

    public IElement Resolve(IArrayInitializerExpression expression) {
      return null;
    }

    /// <summary>
    /// Anonymous methods and lambdas share ResolveLambdaType.
    /// </summary>
    public IElement Resolve(IAnonymousMethodExpression expression) {
      return ResolveLambdaType(expression);
    }

    public IElement Resolve(ILambdaExpression expression) {
      return ResolveLambdaType(expression);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="expression"></param>
    /// <returns></returns>
    /// <remarks>Our logic is as follows:
    /// IConditionalExpression resolves first base type or second depending on what is not null.
    /// If both bas typed are not null then first is taken.
    /// </remarks>
    public IElement Resolve(IConditionalExpression expression) {
      // Both branches are resolved before either type is used. For c ? 1 : 2.0, both resolve, and
      // the true branch's type is returned without comparing it to the false branch's.
      if (expression == null)
        return null;

      IExpression trueExpression = expression.TrueExpression;

      IElement trueType = null;
      if (trueExpression != null)
        trueType = trueExpression.Resolve(this);

      IExpression falseExpression = expression.FalseExpression;

      IElement falseType = null;
      if (falseExpression != null)
        falseType = falseExpression.Resolve(this);

      if (trueType == null)
        return ResolveElementType(falseType);
      if (falseType == null)
        return ResolveElementType(trueType);

      return ResolveElementType(trueType);
    }

    /// <summary>
    /// Resolves the unchecked expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IUncheckedExpression expression) {
      if (expression == null)
        return null;

      IExpression exp = expression.Expression;
      if (exp == null)
        return null;

      IElement type = exp.Resolve(this);
      return ResolveElementType(type);
    }

    /// <summary>
    /// Resolves the logical inversion expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(ILogicalInversionExpression expression) {
      // A user-defined unary operator is tried first. Without one, the operand's own resolution is
      // returned, without the ResolveElementType step. With no operand the result is
      // System.Boolean.
      if (expression == null)
        return null;

      IElement result = ResolveUnaryOperatorExpression(expression);
      if (result != null)
        return result;

      IExpression exp = expression.Expression;
      if (exp == null)
        return Resolve(expression, PrimitiveType.Boolean);

      return exp.Resolve(this);
    }

    /// <summary>
    /// Resolves the logical operation expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(ILogicalOperationExpression expression) {
      // A user-defined binary operator is tried first. Without one, the left side's resolution is
      // returned, and System.Boolean only when there is no left side.
      if (expression == null)
        return null;

      IElement result = ResolveBinaryOperatorExpression(expression);
      if (result != null)
        return result;

      IExpression leftSide = expression.LeftSide;
      if (leftSide == null)
        return Resolve(expression, PrimitiveType.Boolean);
      return leftSide.Resolve(this);
    }

    /// <summary>
    /// Resolves the relational operation expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IRelationalOperationExpression expression) {
      // A comparison is System.Boolean unless a user-defined operator supplies another result
      // type.
      if (expression == null)
        return null;

      IElement result = ResolveBinaryOperatorExpression(expression);
      if (result != null)
        return result;

      return Resolve(expression, PrimitiveType.Boolean);
    }

    /// <summary>
    /// Resolves the parenthesized expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IParenthesizedExpression expression) {
      // Parentheses are transparent: the inner expression decides the type.
      if (expression == null)
        return null;
      IExpression exp = expression.Expression;
      if (exp == null)
        return null;

      IElement type = ResolveExpression(exp);
      return ResolveElementType(type);
    }

    /// <summary>
    /// Builds one property of an anonymous type. The property takes the initializer's Name. Its
    /// type comes from the value of a "Name = value" member initializer, or from the whole
    /// expression for a plain projection. The wrapper carries both the reference and the resolved
    /// type, and a value that does not resolve still yields a property.
    /// </summary>
    private LiteMemberElement GetAnonymousTypeMember(IExpression expression) {
      if (expression == null)
        return null;

      string name = expression.Name;

      IElement valueType = null;
      IMemberInitializerExpression memberInit = expression as IMemberInitializerExpression;
      if (memberInit != null) {
        IExpression memberExpr = memberInit.Value;
        if (memberExpr != null)
          valueType = ResolveExpression(memberExpr);
      }
      else
        valueType = ResolveExpression(expression);

      LiteTypeReferenceExpression anonymousTypeReference = LiteModelUtils.CreateTypeReferenceExpression(valueType) as LiteTypeReferenceExpression;
      LiteTypeReferenceExpressionWrapper wrapper = new LiteTypeReferenceExpressionWrapper(anonymousTypeReference);
      wrapper.ResolvedType = valueType;

      return new LitePropertyElement(name, wrapper);
    }

    /// <summary>
    /// Inside a query expression the anonymous type is parented to the query; anywhere else it is
    /// parented to the initializer itself.
    /// </summary>
    private IElement GetParentForObjectInitializer(IObjectInitializerExpression init) {
      if (init == null)
        return null;
      IElement query = init.GetParent(LanguageElementType.QueryExpression);
      if (query != null)
        return query;
      return init;
    }

    /// <summary>
    /// Each call builds a new anonymous type element, so resolving the same expression twice gives
    /// two distinct objects. Members are added in initializer order, and null initializers are
    /// skipped.
    /// </summary>
    private IElement ResolveAnonymousType(IObjectInitializerExpression init) {
      if (init == null)
        return null;
      LiteAnonymousTypeElement result = new LiteAnonymousTypeElement();
      IElement parent = GetParentForObjectInitializer(init);
      result.SetParent(parent);
      IExpressionCollection expressions = init.Initializers;
      int count = expressions.Count;

      for (int i = 0; i < count; i++) {
        IExpression member = expressions[i];
        if (member == null)
          continue;
        LiteMemberElement type = GetAnonymousTypeMember(member);
        if (type != null)
          result.AddMember(type);
      }
      return result;
    }

    /// <summary>
    /// In a language that supports root members, a call whose source names a built-in type is
    /// treated as a conversion to that type, and resolves to it through its full type name.
    /// </summary>
    private IElement ResolveMethodCallTypeCast(IMethodCallExpression expression) {
      if (expression == null)
        return null;
      IReferenceExpression source = expression.Source as IReferenceExpression;
      if (source == null)
        return null;

      ILanguageService service = ParserServices.LanguageService;
      if (!service.SupportsRootMembers())
        return null;

      string name = source.Name;

      if (service.IsBuiltInType(name)) {
        string typeName = service.GetFullTypeName(name);
        return ResolveType(expression, typeName);
      }

      return null;
    }

    /// <summary>
    /// Resolves the object creation expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IObjectCreationExpression expression) {
      if (expression == null)
        return null;
      IExpression type = expression.ObjectType;
      if (type == null) {
        IObjectInitializerExpression init = expression.ObjectInitializer;
        if (init != null) {
          return ResolveAnonymousType(init);
        }
        return null;
      }
      IElement typeDeclaration = ResolveExpression(type);
      if (typeDeclaration == null)
        return null;

      ILanguageService service = ParserServices.LanguageService;

      bool wrap = true;
      if (service.IsCPlusPlus && !(expression is ManagedObjectCreationExpression) && !(expression is LiteElement))
        wrap = false;

      if (service.SupportsImplicitPointers() == false)
        return LiteModelUtils.CreateTypeReferenceExpression(typeDeclaration, true, wrap);

      return typeDeclaration;
    }

    /// <summary>
    /// Resolves the type cast expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(ITypeCastExpression expression) {
      // A cast has the type it casts to, whatever the operand.
      if (expression == null)
        return null;

      IExpression typeRef = expression.TypeReference;
      if (typeRef == null)
        return null;

      return ResolveExpression(typeRef);
    }

    /// <summary>
    /// Resolves the conditional type cast expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IConditionalTypeCast expression) {
      // A conditional cast has the type on its right side.
      if (expression == null)
        return null;

      IExpression typeRef = expression.RightSide;
      if (typeRef == null)
        return null;

      return ResolveExpression(typeRef);
    }

    /// <summary>
    /// Resolves the type check expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(ITypeCheckExpression expression) {
      // A type check always yields System.Boolean.
      if (expression == null)
        return null;

      return Resolve(expression, PrimitiveType.Boolean);
    }

    /// <summary>
    /// Resolves the type reference expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(ITypeReferenceExpression expression) {
      if (expression == null)
        return null;

      IAnonymousTypeReferenceExpression anonymousRef = expression as IAnonymousTypeReferenceExpression;
      if (anonymousRef != null)
        return anonymousRef.AnonymousType;

      IElement qualifier = GetResolvePoint(expression);

      anonymousRef = qualifier as IAnonymousTypeReferenceExpression;
      if (anonymousRef != null)
        return anonymousRef.AnonymousType;

      IExpression qualifierReference = expression.Source;
      if (qualifierReference == null) {
        // An unqualified name is first resolved as a type from the resolve point, then by a
        // general declaration search. A generic type of an assembly is found by its full name
        // only with its arity ("List`1"), so a generic name tries that first, before its plain
        // name, which may be a non-generic twin (IEnumerable) or a source type (Box).
        IElement refType = null;
        if (expression.IsGeneric)
          refType = ResolveType(qualifier, LiteModelUtils.GetSignaturePart(expression) + "`" + expression.TypeArguments.Count);
        if (refType == null)
          refType = ResolveType(qualifier, LiteModelUtils.GetSignaturePart(expression));
        if (refType == null)
          refType = FindFirstElementDeclaration(expression);
        // A result that is neither type nor namespace is accepted only for a typedef field, which
        // is replaced by the declaration it stands for; any other member gives null.
        if (!ElementFilters.IsTypeOrNamespace(refType)) {
          IFieldElement def = refType as IFieldElement;
          if (def != null && def.IsTypeDef)
            refType = ResolveElementTypeDeclaration(def);
          else
            return null;
        }
        return GenericElementActivator.ActivateGenericElementIfNeeded(this, refType, expression);
      }

      // A global-qualified name skips scope lookup: its signature is searched by full name and
      // must denote a type or namespace.
      if (SourceModelUtils.IsGlobalReferenceExpression(qualifierReference as IReferenceExpression)) {
        IElement result = FindElementByFullName(qualifier, LiteModelUtils.GetSignaturePart(expression));
        if (result == null || !ElementFilters.IsTypeOrNamespace(result))
          return null;
        return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
      }

      IQualifiedAliasExpression aliasExpression = qualifierReference as IQualifiedAliasExpression;
      IElementCollection aliasDeclarations;
      if (aliasExpression != null) {
        // this is MSC/C# specific, thus it is here 
        aliasDeclarations = FindExpressionDeclarationInAlias(aliasExpression, expression);
        if (aliasDeclarations != null && aliasDeclarations.Count > 0)
          return aliasDeclarations[0];
      }

      // Array and nullable forms are returned unchanged once the alias lookup has failed; they are
      // not resolved to a declaration.
      if (expression.HasElementType || expression.IsNullable)
        return expression;

      IElement qualifierElement = ResolveExpression(qualifierReference);

      if (qualifierElement != null) {
        string typeName = LiteModelUtils.GetSignaturePart(expression);

        IElementCollection declarations = FindDeclarationsInContext(qualifierElement, expression, typeName);
        if (declarations != null && declarations.Count > 0)
          return GenericElementActivator.ActivateGenericElementIfNeeded(this, declarations[0], expression);

        // When the qualifier is a namespace but the name is not among its declarations, the joined
        // full name is searched directly, such as "System.Text" with "Encoder" giving
        // "System.Text.Encoder".
        if (qualifierElement is INamespaceElement) {
          INamespaceElement qualifierNamespace = (INamespaceElement)qualifierElement;
          IElement result = FindElementByFullName(expression, GetFullName(qualifierNamespace.FullName, typeName));
          if (result != null)
            return GenericElementActivator.ActivateGenericElementIfNeeded(this, result, expression);
        }
      }

      // The last attempt searches the full signature, and only when HasCleanReferences accepts the
      // expression.
      if (QualifiedExpressionHelper.HasCleanReferences(expression)) {
        IElement element = FindElementByFullName(qualifier, expression.FullSignature);
        if (element != null)
          return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
      }
      return null;
    }

    /// <summary>
    /// Resolves the specified start.
    /// </summary>
    /// <param name="start">The start.</param>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    public IElement Resolve(IElement start, PrimitiveType type) {
      // Maps the primitive kind to its framework full name and finds that type in the core
      // assembly.
      if (start == null)
        return null;

      string typeName = PrimitiveTypeUtils.GetFullTypeName(type);
      return ResolveCoreType(start, typeName);
    }

    /// <summary>
    /// A literal resolves to its primitive type, which ResolveLanguagePointerType then adjusts for
    /// the language.
    /// </summary>
    public IElement Resolve(IPrimitiveExpression expression) {
      if (expression == null)
        return null;

      IElement type = Resolve(expression, expression.PrimitiveType);
      return ResolveLanguagePointerType(expression, type);
    }

    /// <summary>
    /// Resolves the this reference expression.
    /// </summary>
    /// <param name="expression">The expression.</param>
    /// <returns></returns>
    public IElement Resolve(IThisReferenceExpression expression) {
      // this resolves to the element that FindThisReference finds for the expression.
      if (expression == null)
        return null;
      return FindThisReference(expression);
    }

    /// <summary>
    /// base resolves to the element that FindBaseReference finds for the expression.
    /// </summary>
    public IElement Resolve(IBaseReferenceExpression expression) {
      if (expression == null)
        return null;
      return FindBaseReference(expression);
    }

    /// <summary>
    /// An element access resolves to the type of the indexer declaration found for it; with no
    /// declaration the result is null.
    /// </summary>
    public IElement Resolve(IIndexerExpression expression) {
      IElement indexer = FindIndexerDeclaration(expression);
      if (indexer != null)
        return ResolveElementType(indexer);
      return null;
    }
    #endregion ISourceTreeResolver implementation
  }
}
