/*
 * Resolves a name used in source code to the element it denotes by searching one scope at a time:
 * enclosing namespaces, the default namespace, imported namespaces, type parameters of enclosing
 * generic declarations, and members of the current type, its base types, outer types and modules.
 * The searches return null or an empty collection when nothing matches, and several of them chain
 * others, taking the first non-empty result. Member searches share a pipeline: find candidates by
 * name, with case sensitivity taken from the language of the expression or element, activate
 * generic candidates for the expression, then narrow overloads by the call's arguments.
 * Imported-namespace searches read a file's using list before the project's imported namespaces.
 * Module member lookups go through the resolving cache when one is available.
 */
using System;
using System.Collections.Specialized;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
  public partial class SourceTreeResolver : ISourceTreeResolver {

    /// <summary>
    /// Returns null for a null start, an empty name or a missing project; the search itself is done
    /// entirely by the project's FindElementInsideParentNamespace.
    /// </summary>
    private IElement FindInParentNamespacesAndNestedUsings(IProjectElement project, IElement start, string name) {
      if (start == null || String.IsNullOrEmpty(name))
        return null;

      if (project == null)
        return null;

      return project.FindElementInsideParentNamespace(start, name);
    }

    /// <summary>
    /// Derives the name from the element's own signature part and runs the name-based overload with
    /// it; a null element gives null.
    /// </summary>
    private IElement FindInDefaultNamespace(IElement element) {
      if(element == null)
        return null;
      return FindInDefaultNamespace(element, LiteModelUtils.GetSignaturePart(element));
    }

    /// <summary>
    /// Tries the project-level default-namespace search first. Only when that finds nothing, or
    /// start has no project, does it fall back to searching types and namespaces visible from the
    /// first file of start. A null start, a null or empty name, or an element with no files all
    /// give null.
    /// </summary>
    private IElement FindInDefaultNamespace(IElement start, string name) {
      if(start == null || name == null || name == String.Empty)
        return null;

      IProjectElement project = GetProject(start);
      IElement element = null;
      // Case sensitivity follows the language of start and is passed to both searches.
      bool isCaseSensitive = IsLanguageCaseSensitive(start);

      if (project != null)
        element = FindInDefaultNamespace(project, name, isCaseSensitive);

      if (element != null)
        return element;

      if (start.Files == null || start.Files.Count == 0)
        return null;

      // Only the first file is consulted, even when the element belongs to several files.
      ISourceFile file = start.Files[0];

      element = LiteModelUtils.FindTypeOrNamespace(file, name, false, isCaseSensitive);

      if (element != null)
        return element;

      return null;
    }

    /// <summary>
    /// Same pattern as the default-namespace overload: the element's signature part becomes the
    /// name searched in its imported namespaces.
    /// </summary>
    private IElement FindInReferencedNamespaces(IElement element) {
      if (element == null)
        return null;
      return FindInReferencedNamespaces(element, LiteModelUtils.GetSignaturePart(element));
    }

    /// <summary>
    /// Walks outward from the namespace enclosing start, prefixing each enclosing namespace's full
    /// name to import and name, so an import is also tried as if it were relative to every
    /// enclosing namespace. For start in namespace A.B, import C and name D, the names built from
    /// A.B, C, D and then from A, C, D are tried in turn. The first hit wins, and null means no
    /// level matched.
    /// </summary>
    private IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive) {
      for (INamespaceElement ns = GetParentNamespace(start); ns != null; ns = ns.Parent as INamespaceElement) {
        string fullName = GetFullName(new string[]{ns.FullName, import, name});
        IElement element = FindElementByFullName(project, fullName, isCaseSensitive);
        if (element != null)
          return element;
      }
      return null;
    }

    /// <summary>
    /// For each import, searches the project for the import combined with name, and failing that
    /// the same import relative to enclosing namespaces. A hit is accepted only if it is not a
    /// namespace while skipNamespace is set, is visible from imports and supports nested search; it
    /// is then completed before use.
    /// </summary>
    private IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive,
      bool skipNamespace, bool checkTypesFirst) {
      List<IElement> namespaces = new List<IElement>();
      IElement element = null;

      // Imports are scanned from last to first, so when two imports both lead to the name, the
      // later one in the collection wins.
      for (int i = imports.Count - 1; i >= 0; i--) {
        string import = imports[i];
        string fullName = GetFullName(new string[]{import, name});

        element = FindElementByFullName(project, fullName, isCaseSensitive);

        if (element == null)
          element = FindInParentReferencedNamespaces(project, start, import, name, isCaseSensitive);

        if (element != null)
          if (!(element is INamespaceElement) || !skipNamespace)
            if (IsVisibleFromImports(project, element))
              if (SupportsNestedSearch(element)) {
                CompleteElementIfNeeded(element);
                // With checkTypesFirst, namespace hits are only remembered and the scan goes on,
                // so a type found under any import beats a namespace. If no type turns up, the
                // namespace found first in the backward scan, which comes from the last matching
                // import, is returned.
                if (element is INamespaceElement && checkTypesFirst != false)
                  // Giving priority to class
                  namespaces.Add(element);
                else
                  return element;
              }
      }

      // Without checkTypesFirst the namespaces list stays empty, so reaching this point means
      // nothing acceptable was found.
      if (checkTypesFirst && namespaces.Count > 0)
        return namespaces[0];

      return null;
    }

    /// <summary>
    /// Looks only inside assemblies used by the project for the given file, trying each import
    /// combined with name from the last import back to the first. Unlike the project overload, it
    /// does no namespace-relative retry and no namespace or nested-search checks: the first hit
    /// visible from imports is completed and returned.
    /// </summary>
    private IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name) {
      IElement element = null;

      for (int i = imports.Count - 1; i >= 0; i--) {
        string import = imports[i];
        element = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(new string[]{import, name}));
        if (element != null && IsVisibleFromImports(project, element)) {
          CompleteElementIfNeeded(element);
          return element;
        }
      }

      return null;
    }

    /// <summary>
    /// Appends every string of collection to target, duplicates included; a null on either side or
    /// an empty source leaves target unchanged.
    /// </summary>
    private void AddStrings(StringCollection target, StringCollection collection) {
      if (target == null || collection == null || collection.Count == 0)
        return;

      foreach (string str in collection)
        target.Add(str);
    }

    /// <summary>
    /// Gathers the namespaces imported for a file at project level, as opposed to the file's own
    /// using list: the project's list for the file, plus the ASP imported namespaces when the
    /// project allows them. Returns null only when project is null; otherwise a new collection,
    /// possibly empty.
    /// </summary>
    private StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode) {
      if (project == null)
        return null;

      StringCollection namespaces = new StringCollection();
      StringCollection imported = project.GetFileImportedNamespaces(fileNode);

      AddStrings(namespaces, imported);

      if (project.CanUseAspImportedNamespaces) {
        ISourceModelService sourceModelService = ParserServices.SourceModelService;

        // The project is passed through an as-cast to ProjectElement, so any other implementation
        // reaches the service as null.
        StringCollection aspImports = sourceModelService.GetAspImportedNamespaces(project as DevExpress.SolriNex.StructuralParser.ProjectElement);

        AddStrings(namespaces, aspImports);
      }

      string microsoftVBname = "Microsoft.VisualBasic";

      // Web-site projects get the Visual Basic namespace named in microsoftVBname for files whose
      // extension is .vb, compared case-insensitively, so a file ending in .VB qualifies too. The
      // Contains check keeps it from being added twice.
      if (!namespaces.Contains(microsoftVBname) && project is ProjectElement && (project as ProjectElement).IsWebSite) {
        string fileName = fileNode.Name;
        string extension = System.IO.Path.GetExtension(fileName);

        if (!String.IsNullOrEmpty(extension) && String.Compare(extension, ".vb", true) == 0)
          namespaces.Add(microsoftVBname);
      }

      return namespaces;
    }

    /// <summary>
    /// Main imported-namespace search for a start element. Two sets of imports are tried in order:
    /// the using list of the first file of start, read only when that file is a SourceFile, then
    /// the project-level imported namespaces for that file. Within each set, used assemblies are
    /// searched before the project, and the first hit of the four searches is returned.
    /// </summary>
    private IElement FindInReferencedNamespaces(IElement start, string name) {
      if(start == null || String.IsNullOrEmpty(name))
        return null;

      if(start.Files == null || start.Files.Count == 0)
        return null;

      ISourceFile file = start.Files[0];

      IProjectElement project = GetProject(start);

      if(project == null)
        return null;

      bool skipNamespace = CheckSkipNamespaces(start);

      bool isCaseSensitive = IsLanguageCaseSensitive(start);

      bool checkTypesFirst = CheckTypesFirst(start);

      IElement element = null;

      SourceFile fileNode = file as SourceFile;

      if (fileNode != null) {
        StringCollection imports = new StringCollection();

        // The using list is a SortedList whose values are the imported names; copying them by
        // index keeps the list's sorted order, which the backward scans then read from the end.
        SortedList list = fileNode.UsingList;
        if (list != null)
          for (int i = 0 ; i < list.Count; i++)
            imports.Add((string)list.GetByIndex(i));

        // imports was just created, so only the count matters; an empty using list skips straight
        // to the project-level imports.
        if (imports != null && imports.Count > 0) {
          element = FindInReferencedNamespaces(project, file, imports, name);
          if (element != null)
            return element;

          // The project-wide pass runs only when no used assembly has the name under these
          // imports.
          element = FindInReferencedNamespaces(project, start, imports, name, isCaseSensitive, skipNamespace, checkTypesFirst);
          if (element != null)
            return element;
        }
      }

      // Also reached when the first file is not a SourceFile; the project-level imports are then
      // the only ones consulted.
      StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
      if (importedNamespaces != null && importedNamespaces.Count > 0) {
        element = FindInReferencedNamespaces(project, file, importedNamespaces, name);
        if (element != null)
          return element;

        element = FindInReferencedNamespaces(project, start, importedNamespaces, name, isCaseSensitive, skipNamespace, checkTypesFirst);
        if (element != null)
          return element;
      }

      return null;
    }

    private IElement FindThisClass(IElement start) {
      return FindThisClass(start, null);
    }

    /// <summary>
    /// The keyword set depends on the language ID of start, so the same text can be a keyword in
    /// one language and an ordinary name in another.
    /// </summary>
    private bool IsClassInstanceKeyword(IElement start, string name) {
      string languageID = LanguageService.GetLanguageID(start);
      return LanguageService.IsClassInstanceKeyword(languageID, name);
    }

    /// <summary>
    /// Returns the type enclosing start. A null name skips the keyword check, as the one-argument
    /// overload does; otherwise the name must be the class-instance keyword of start's language, or
    /// the result is null.
    /// </summary>
    private IElement FindThisClass(IElement start, string name) {
      if(start != null)
        if(name == null || IsClassInstanceKeyword(start, name))
          return GetParentType(start);
      return null;
    }

    private IElement FindBaseClass(IElement start) {
      return FindBaseClass(start, null);
    }

    /// <summary>
    /// Same language-dependent check as IsClassInstanceKeyword, for the base-instance keyword.
    /// </summary>
    private bool IsBaseInstanceKeyword(IElement start, string name) {
      string languageID = LanguageService.GetLanguageID(start);
      return LanguageService.IsBaseInstanceKeyword(languageID, name);
    }

    /// <summary>
    /// Counterpart of FindThisClass for the base-instance keyword: with a null or matching name,
    /// resolves the ancestor of the enclosing type through ResolveTypeAncestor. Null when start is
    /// null, the name is not the keyword, or no enclosing ITypeElement exists.
    /// </summary>
    private IElement FindBaseClass(IElement start, string name) {
      if(start == null || (name != null && !IsBaseInstanceKeyword(start, name)))
        return null;

      IElement current = GetParentType(start);
      if(!(current is ITypeElement))
        return null;

      ITypeElement typeElement = (ITypeElement) current;
      return ResolveTypeAncestor(typeElement);
    }

    /// <summary>
    /// For a this-reference expression, the element referred to is the type enclosing the
    /// expression.
    /// </summary>
    private IElement FindThisReference(IThisReferenceExpression element) {
      if(element == null)
        return null;
      return GetParentType(element);
    }

    /// <summary>
    /// For a base-reference expression, resolves the ancestor of the enclosing type; null when the
    /// expression lies outside any ITypeElement.
    /// </summary>
    private IElement FindBaseReference(IBaseReferenceExpression element) {
      if(element == null)
        return null;
      IElement current = GetParentType(element);
      if(!(current is ITypeElement))
        return null;
      ITypeElement typeElement = (ITypeElement) current;
      return ResolveTypeAncestor(typeElement);
    }

    /// <summary>
    /// Dispatches on the expression kind; an element that is neither a this nor a base reference
    /// yields null.
    /// </summary>
    private IElement FindThisOrBaseReference(IElement element) {
      IElement result = null;

      if(element is IThisReferenceExpression) {
        result = FindThisReference((IThisReferenceExpression) element);
        if(result != null)
          return result;
      }

      if(element is IBaseReferenceExpression) {
        result = FindBaseReference((IBaseReferenceExpression) element);
        if(result != null)
          return result;
      }

      return result;
    }

    /// <summary>
    /// Both overloads are thin aliases: local variables are found through FindLocalDeclaration.
    /// </summary>
    private IElement FindLocalVariable(IElement element) {
      return FindLocalDeclaration(element);
    }

    private IElement FindLocalVariable(IElement element, string name) {
      return FindLocalDeclaration(element, name);
    }

    /// <summary>
    /// Picks the nearest element that can carry an access specifier, in fixed priority: start
    /// itself when it is a member, then its parent method, parent property, parent event, and
    /// lastly the enclosing type. Null when none of these exists.
    /// </summary>
    private IMemberElement GetAccessSpecifiedElement(IElement start) {
      if(start == null)
        return null;

      if(start is IMemberElement)
        return (IMemberElement) start;

      IMethodElement methodElement = start.ParentMethod;
      if(methodElement != null)
        return methodElement;

      IPropertyElement propertyElement = start.ParentProperty;
      if(propertyElement != null)
        return propertyElement;

      IEventElement eventElement = start.ParentEvent;
      if(eventElement != null)
        return eventElement;

      ITypeElement typeElement = GetParentType(start);
      if(typeElement != null)
        return typeElement;

      return null;
    }

    /// <summary>
    /// Finds the nearest enclosing declaration that is generic. Starting from the access-specified
    /// element of start, each step moves to that element's Parent and resolves the access-specified
    /// element again, stopping at the first IGenericElement; null when the chain runs out.
    /// </summary>
    private IGenericElement GetClosestGenericElement(IElement start) {
      if(start == null)
        return null;

      IGenericElement result;
      IElement element = start;
      IMemberElement memberElement = GetAccessSpecifiedElement(element);
      result = memberElement as IGenericElement;
      if (result != null) return result;
      while (memberElement != null) {
        element = memberElement.Parent;
        memberElement = GetAccessSpecifiedElement(element);
        result = memberElement as IGenericElement;
        if (result != null)
          return result;
      }
      return null;
    }

    /// <summary>
    /// Matches name against the parameters in declaration order and returns the first match. Case
    /// sensitivity comes from the language of the first parameter, which is why an empty collection
    /// returns null before that parameter is read.
    /// </summary>
    private ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name) {
      if(parameters == null || name == null || name.Length == 0)
        return null;
      int typeParametersCount = parameters.Count;
      if(typeParametersCount == 0)
        return null;

      bool caseSensitive = IsLanguageCaseSensitive(parameters[0]);

      for (int i = 0; i < typeParametersCount; i++) {
        ITypeParameter parameter = parameters[i];
        if (LiteModelUtils.NamesMatch(parameter.Name, name, caseSensitive))
          return parameter;
      }
      return null;
    }

    /// <summary>
    /// Resolves a type parameter name by checking enclosing generic declarations from the innermost
    /// outward. After a generic element is examined, current is set to it, so the loop's
    /// current.Parent step starts the next search just outside it. For a method M&lt;T&gt; inside
    /// class C&lt;T&gt;, T resolves to the method's parameter, which therefore shadows the class's.
    /// </summary>
    private IElement FindTypeParameter(IElement start, string name) {
      if (start == null || name == null || name.Length == 0)
        return null;

      ITypeParameter typeParameter = null;

      for (IElement current = start; current != null; current = current.Parent) {
        IGenericElement genericElement = GetClosestGenericElement(current);
        if (genericElement == null)
          break;
        current = genericElement;
        ITypeParameterCollection typeParameters = genericElement.TypeParameters;
        // A generic element without a type parameter collection ends the whole search instead of
        // moving outward.
        if (typeParameters == null)
          break;
        typeParameter = FindTypeParameter(typeParameters, name);
        if (typeParameter != null)
          return typeParameter;
      }
      return null;
    }

    /// <summary>
    /// Collects only the get and set accessor methods of indexed properties whose own names match
    /// name; properties without an index and all other members are skipped. Each element of members
    /// must be an IMemberElement, since the foreach casts it. Returns an empty collection, not
    /// null, when nothing matches.
    /// </summary>
    private IElementCollection FindGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments) {
      if(members == null)
        return null;
      
      IElementCollection result = new IElementCollection();

      foreach (IMemberElement member in members) {
        IPropertyElement propertyElement = member as IPropertyElement;
        if (propertyElement != null) {
          if(propertyElement.IsIndexed) {
            IMethodElement getMethod = propertyElement.GetMethod;
            if(getMethod != null && LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
              result.Add(getMethod);

            IMethodElement setMethod = propertyElement.SetMethod;
            if(setMethod != null && LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
              result.Add(setMethod);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Like FindGetSetMethods, but a member whose own name matches is taken directly. The accessors
    /// of an indexed property are examined only when the property's name did not match, so a
    /// property and its accessors are never both added.
    /// </summary>
    private IElementCollection FindMembersOrGetSetMethods(IEnumerable<IElement> members, string name, bool caseSensitive, bool useTypeArguments) {
      if(members == null)
        return null;

      IElementCollection result = new IElementCollection();

      foreach(IMemberElement member in members) {
        if(LiteModelUtils.NamesMatch(member, name, caseSensitive, useTypeArguments))
          result.Add(member);
        else {
          IPropertyElement propertyElement = member as IPropertyElement;
          if(propertyElement != null) {
            if(propertyElement.IsIndexed) {
              IMethodElement getMethod = propertyElement.GetMethod;
              if(getMethod != null && LiteModelUtils.NamesMatch(getMethod, name, caseSensitive, useTypeArguments))
                result.Add(getMethod);

              IMethodElement setMethod = propertyElement.SetMethod;
              if(setMethod != null && LiteModelUtils.NamesMatch(setMethod, name, caseSensitive, useTypeArguments))
                result.Add(setMethod);
            }
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Null for a missing type or a type with no members; a type with members but no match gives an
    /// empty collection.
    /// </summary>
    private IElementCollection FindMembersOrGetSetMethods(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments) {
      if(element == null)
        return null;

      IMemberElementCollection members = element.Members;
      if(members == null || members.Count == 0)
        return null;

      return FindMembersOrGetSetMethods(members.GetEnumerable(), name, caseSensitive, useTypeArguments);
    }

    /// <summary>
    /// Finds members and indexed-property accessors by name, binds generic ones to the expression,
    /// then narrows overloads by the call's arguments. A name containing the generic name separator
    /// also compares type arguments. Case sensitivity follows the language of expr, or of element
    /// when expr is null. An element that is not a type passes null to the later steps.
    /// </summary>
    private IElementCollection FindMembers(IElement element, IExpression expr, string name) {
      ITypeElement typeElement = element as ITypeElement;
      bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
      bool isCaseSensitive = IsLanguageCaseSensitive(expr ?? element);
      IElementCollection members = FindMembersOrGetSetMethods(typeElement, name, isCaseSensitive, useTypeArguments);
      members = GenericElementActivator.ActivateGenericElements(this, members, expr);
      return FilterMembersByParameters(members, expr);
    }

    /// <summary>
    /// Narrows a set of same-named members to those usable at expr. Null or empty input, or a null
    /// expr, returns members unchanged. The call's arguments are read only when expr's parent is a
    /// method call expression or statement; otherwise expressions stays null.
    /// </summary>
    private IElementCollection FilterMembersByParameters(IElementCollection members, IExpression expr) {
      if (members == null || members.Count == 0 || expr == null)
        return members;

      bool isInvocation = expr.Parent is IMethodCallExpression || expr.Parent is IMethodCallStatement;

      IExpressionCollection expressions = null;
      IWithArguments withArguments;

      if (isInvocation) {
	      withArguments = expr.Parent as IWithArguments;
	      if (withArguments != null)
	        expressions = withArguments.Args;
      }      

      // 1) Check for method references       
      IMethodReferenceExpression methodReference = expr as IMethodReferenceExpression;
      // A method reference being invoked: every candidate is judged on its own, and results,
      // possibly empty, is returned without reaching the method-group step below.
      if (methodReference != null && isInvocation) {
        // Differentiate method parameters by parent invocation args count
        IElementCollection results = new IElementCollection();
        // The filter compares each candidate's parameters with the invocation's argument
        // expressions.
        MemberWithParametersFilter filter = new MemberWithParametersFilter(this, expressions, true);
        for (int i = 0; i < members.Count; i++) {
          IElement element = members[i];
          IHasType hasType = element as IHasType;
          // Members without a declared type are judged purely by their parameters.
          if (hasType == null || hasType.Type == null) {
            if (filter.Apply(element))
              results.Add(element);
          }
          else {
            // The member's declared type is resolved to see whether the call could mean invoking a
            // delegate or indexing a value.
            ITypeElement type = ResolveType(hasType.Type) as ITypeElement;
            // A member whose type cannot be resolved, or whose type is a delegate, is kept without
            // a parameter check, because the arguments may belong to a call through that value.
            if (type == null || type is IDelegateElement)
              results.Add(element);
            else {
              // In Basic, a call on a member whose type has a fitting indexer is kept, because the
              // arguments may index the result; the parameter filter is then not asked again.
              if (ParserServices.LanguageService.IsBasic) { // check for indexed properties
                IElement indexer = FindIndexer(type, expressions);
                if (indexer != null) {
                  results.Add(element);
                  continue;
                }
              }
              if (filter.Apply(element))
                results.Add(element);
            }
          }
        }
        return results;
      }

      // 2) Differentiate generic methods by parameters       
      IElement methodRef = GetMethodGroupReference(expr);
      // Outside the invoked-reference case, overloads are narrowed by context only when expr
      // yields a method-group reference and the members form a method group; anything else is
      // returned as is.
      if (methodRef == null)
        return members;

      if (!IsMethodGroup(members))
        return members;

      return MemberWithParametersSearcher.FilterByContext(this, expr, members);
    }

    /// <summary>
    /// True only for a field declared const; other members and null give false.
    /// </summary>
    private bool IsConstField(IMemberElement member) {
      if (member == null)
        return false;
      IFieldElement field = member as IFieldElement;
      if (field == null)
        return false;
      return field.IsConst;
    }

    /// <summary>
    /// Keeps static members, const fields and nested types. Elements that are not IMemberElement
    /// are dropped, and null input gives an empty collection.
    /// </summary>
    private IElementCollection FilterConstStaticMembersOrTypes(IElementCollection elements) {
      IElementCollection result = new IElementCollection();

      if (elements == null)
        return result;

      for (int i = 0, count = elements.Count; i < count; i++) {
        IMemberElement member = elements[i] as IMemberElement;
        if (member != null) {
          if(member.IsStatic || IsConstField(member) || member is ITypeElement)
            result.Add(member);
        }
      }

      return result;
    }

    /// <summary>
    /// Finds members of type matching name through ConstStaticMembersOrTypesFilter. When the first
    /// FindMembers call returns nothing, the filter's NonPrivate flag is set and the search is
    /// repeated with true as the last argument. The hits are copied into an IElementCollection and
    /// activated for the expression's generic arguments. Null for a missing type, expr or name.
    /// </summary>
    private IElementCollection FindConstStaticMembersOrTypes(ITypeElement type, IExpression expr, string name) {
      if (type == null || expr == null || string.IsNullOrEmpty(name))
        return null;

      bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);

      ConstStaticMembersOrTypesFilter filter = new ConstStaticMembersOrTypesFilter();
      IMemberElementCollection members = LiteModelUtils.FindMembers(this, type, name, filter, false);
      if (members == null || members.Count == 0) {
        filter.NonPrivate = true;
        members = LiteModelUtils.FindMembers(this, type, name, filter, true);
      }

      IElementCollection result = new IElementCollection();
      foreach (IElement element in members)
        result.Add(element);
      return GenericElementActivator.ActivateGenericElements(this, result, expr);
    }

    /// <summary>
    /// Case-insensitive comparison of the project's assembly name with each friend assembly name; a
    /// project without an assembly name is never a friend.
    /// </summary>
    private static bool IsFriendProject(string[] friendAssemblies, IProjectElement project) {
      if (friendAssemblies == null || project == null)
        return false;
      string assemblyName = project.AssemblyName;
      if (string.IsNullOrEmpty(assemblyName))
        return false;
      for (int i = 0; i < friendAssemblies.Length; i++) {
        if (String.Compare(assemblyName, friendAssemblies[i], true) == 0)
          return true;
      }
      return false;
    }

    /// <summary>
    /// A project always sees its own internals; another project sees them only when its assembly
    /// name is among the friend assemblies of active.
    /// </summary>
    private static bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project) {
      if (active == null || project == null)
        return false;
      if (active == project)
        return true;

      string[] friendAssemblyNames = active.FriendAssemblyNames;
      return IsFriendProject(friendAssemblyNames, project);
    }

    /// <summary>
    /// Decides by where element is declared: an element in source uses its own project's friend
    /// list, while an element from a referenced assembly uses the friend names recorded in that
    /// assembly's model, and no model means no visibility.
    /// </summary>
    private static bool InternalsAreVisibleToProject(IElement element, IProjectElement project) {
      if (element == null || project == null)
        return false;
      if(!element.InReferencedAssembly)
        return InternalsAreVisibleToProject(element.Project, project);

      IAssemblyModel assembly = element.AssemblyModel;
      if (assembly == null)
        return false;

      string[] friendAssemblyNames = assembly.FriendAssemblyNames;
      return IsFriendProject(friendAssemblyNames, project);
    }

    /// <summary>
    /// Builds the visibility filter for members of a type seen from outside. Public is always
    /// listed, and Internal joins it when expr is null or the internals of element are not visible
    /// to the expression's project. The MemberVisibilityFilter over that list is wrapped in an
    /// InversionFilter, so the same type yields a different filter depending on the project the
    /// expression is in.
    /// </summary>
    private IElementFilter GetMemberVisibilityFilter(IElement element, IExpression expr) {
      List<MemberVisibility> visibilities = new List<MemberVisibility>();
      visibilities.Add(MemberVisibility.Public);
      if (expr == null || !InternalsAreVisibleToProject(element, expr.Project))
        visibilities.Add(MemberVisibility.Internal);
      MemberVisibilityFilter visibilityFilter = new MemberVisibilityFilter(visibilities);
      return new InversionFilter(visibilityFilter);
    }

    /// <summary>
    /// Null for a non-type; otherwise the type's members as ElementCollector filters them with the
    /// given filter.
    /// </summary>
    private IElementCollection GetVisibleMembers(IElement element, IElementFilter filter) {
      ITypeElement typeElement = element as ITypeElement;
      if (typeElement == null)
        return null;

      IMemberElementCollection members = typeElement.Members;
      return ElementCollector.Filter(members, filter);
    }


    /// <summary>
    /// Maps each member name to the first member with that name; later overloads with the same name
    /// are skipped. The Hashtable has no comparer, so string keys compare ordinally and
    /// case-sensitively; a non-type gives an empty table.
    /// </summary>
    private Hashtable DumpMembers(IElement element) {
      Hashtable members = new Hashtable();

      ITypeElement typeElement = element as ITypeElement;
      if (typeElement == null)
        return members;

      IMemberElementCollection memberCollection = typeElement.Members;
      foreach (IMemberElement member in memberCollection) {
        if (!members.ContainsKey(member.Name))
          members.Add(member.Name, member);
      }

      return members;
    }

    /// <summary>
    /// Searches a type seen from outside, applying the visibility filter. A direct name hit ends
    /// the search: hits are activated for generics, constructors whose generic form differs from
    /// the reference are dropped, and the rest is narrowed by parameters, and the result is
    /// returned even if that filtering emptied it. Without a direct hit, indexed-property accessors
    /// among the visible members are tried.
    /// </summary>
    private IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name) {
      if (element == null || name == null || name == String.Empty)
        return null;

      // GetElementDeclarations holds at most one type, so the loop below runs once or not at all.
      IElementCollection typeElements = GetElementDeclarations(element);
      if (typeElements == null)
        return null;

      bool isCaseSensitive = IsLanguageCaseSensitive(expr ?? element);
      IElementFilter filter = GetMemberVisibilityFilter(element, expr);

      for (int i = 0; i < typeElements.Count; i++) {
        IElement typeElement = typeElements[i];

        bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
        IElementCollection members = GetVisibleMembers(typeElement, filter);

        IElementCollection result = LiteModelUtils.FindElements(members, name, isCaseSensitive, useTypeArguments);
        if (result != null && result.Count > 0) {
          result = GenericElementActivator.ActivateGenericElements(this, result, expr);
          result = FilterGenericConstructors(result, expr);
          if(result != null && result.Count > 0)
            return FilterMembersByParameters(result, expr);
          return result;
        }

        if (members != null && members.Count > 0) {
          result = FindGetSetMethods(members.GetEnumerable(), name, isCaseSensitive, useTypeArguments);
          if (result != null && result.Count > 0)
            return GenericElementActivator.ActivateGenericElements(this, result, expr);
        }
      }

      return null;
    }

    /// <summary>
    /// Applies only to element-reference expressions: a constructor is dropped when its parent
    /// type's IsGeneric differs from the reference's, so a non-generic reference to a generic type
    /// loses that type's constructors while other members stay.
    /// </summary>
    private IElementCollection FilterGenericConstructors(IElementCollection members, IExpression expr) {
      IElementReferenceExpression elementReferenceExpression = expr as IElementReferenceExpression;
      if (members == null || elementReferenceExpression == null)
        return members;

      IElementCollection results = new IElementCollection();
      foreach (IElement member in members) {
        IMethodElement ctor = member as IMethodElement;
        if (ctor != null && ctor.IsConstructor) {
          ITypeElement parent = ctor.ParentType;
          if (parent != null && parent.IsGeneric != elementReferenceExpression.IsGeneric)
            continue;
        }
        results.Add(member);
      }

      return results;
    }

    /// <summary>
    /// Returns the type as given when it is an activated generic, comes from an assembly model or
    /// is a LiteElement. Otherwise it is looked up again by full name, which gives null when that
    /// lookup does not return an ITypeElement.
    /// </summary>
    private ITypeElement GetTypeElementDeclaration(ITypeElement type) {
      if(type == null)
        return null;

      if(type.IsActivatedGeneric)
        return type;

      if(type.AssemblyModel != null) // Optimization: Avoid search for reference assembly types
        return type;

      if (type is LiteElement)
        return type;

      return FindElementByFullName(type, type.FullName) as ITypeElement;
    }

    /// <summary>
    /// A type resolves to its declaration, any other element to its enclosing type.
    /// </summary>
    private ITypeElement GetParentOrCurrentType(IElement element) {
      if(element == null)
        return null;

      if(element is ITypeElement)
        return GetTypeElementDeclaration((ITypeElement) element);

      return GetParentType(element);
    }

    /// <summary>
    /// Wraps the single resolved type in a collection; empty when there is none, never null.
    /// </summary>
    private IElementCollection GetElementDeclarations(IElement element) {
      IElementCollection declarations = new IElementCollection();
      ITypeElement typeElement = GetParentOrCurrentType(element);
      if(typeElement != null)
        declarations.Add(typeElement);
      return declarations;
    }

    /// <summary>
    /// True only for a type member with a null or empty name; a named type or a non-type member
    /// gives false.
    /// </summary>
    private bool IsNamelessType(IMemberElement member) {
      ITypeElement memberType = member as ITypeElement;
      if (memberType == null)
        return false;

      string name = memberType.Name;

      if (name == null || name.Length == 0)
        return true;

      return false;
    }

    /// <summary>
    /// Looks through nested types that have no name, depth first in member order. Fields of a
    /// nameless type are matched before its own nameless nested types are entered, and the first
    /// non-empty set is returned, already activated for generics. Case sensitivity follows the
    /// language of expr.
    /// </summary>
    private IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, string name) {
      ITypeElement typeElement = element as ITypeElement;
      if (typeElement == null)
        return null;

      bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
      bool isCaseSensitive = IsLanguageCaseSensitive(expr);

      IMemberElementCollection members = typeElement.Members;

      foreach (IMemberElement member in members) {
        if (IsNamelessType(member)) {
          ITypeElement typeMember = member as ITypeElement;

          IElementCollection fields = LiteModelUtils.FindFields(typeMember, name, isCaseSensitive, useTypeArguments);
          if (fields != null && fields.Count > 0) {
            return GenericElementActivator.ActivateGenericElements(this, fields, expr);
          }

          fields = FindFieldsInNestedTypes(typeMember, expr, name);
          if (fields != null && fields.Count > 0)
            return fields;
        }
      }

      return null;
    }

    /// <summary>
    /// Searches the delegate's DelegateMethods by name and activates the hits for the delegate when
    /// needed; null when the delegate or its method list is null.
    /// </summary>
    private IElementCollection FindDelegateMembers(IDelegateElement delegateElement, IExpression expr, string name) {
      if (delegateElement == null)
        return null;

      IElementCollection methods = delegateElement.DelegateMethods;
      if (methods == null)
        return null;

      IElementCollection result = LiteModelUtils.FindElements(methods, name);
      if (result == null)
        return null;

      return GenericElementActivator.ActivateDelegateMembersIfNeeded(delegateElement, result);
    }

    /// <summary>
    /// Searches the given or enclosing type in a fixed order and returns the first non-empty
    /// result. The order is: members and indexed accessors, then the delegate methods for a
    /// delegate, then fields of nameless nested types when the language allows root members, and
    /// finally module members. Null when nothing matches or the input is missing.
    /// </summary>
    private IElementCollection FindMembersInTheCurrentType(IElement start, IExpression expr, string name) {
      if(start == null || name == null || name == String.Empty)
        return null;

      ILanguageService service = ParserServices.LanguageService;

      IElementCollection typeElements = GetElementDeclarations(start);
      for (int i = 0; i < typeElements.Count; i++) {
        IElement typeElement = typeElements[i];

        IElementCollection members = FindMembers(typeElement, expr, name);
        if (members != null && members.Count > 0)
          return members;

        IDelegateElement delegateElement = typeElement as IDelegateElement;
        if (delegateElement != null) {
          members = FindDelegateMembers(delegateElement, expr, name);
          if(members != null && members.Count > 0)
            return members;
        }

        // Root members are allowed
        if (service.SupportsRootMembers()) {
          members = FindFieldsInNestedTypes(typeElement, expr, name);
          if(members != null && members.Count > 0)
            return members;
        }
        bool isCaseSensitive = IsLanguageCaseSensitive(expr);
        members = FindModuleMembers(typeElement, name, isCaseSensitive);
        if(members != null && members.Count > 0)
          return members;
      }
      return null;
    }

    /// <summary>
    /// Interface members are searched only from an interface or a type parameter; the answer is
    /// fixed once per hierarchy search.
    /// </summary>
    private bool CanCheckInterfaces(IElement current) {
      if(current is IInterfaceElement)
        return true;

      return current is ITypeElement && ((ITypeElement) current).IsTypeParameter;
    }

    /// <summary>
    /// True when element is a descendant of scope, or when the range of element's first name lies
    /// inside any text range of scope. The range test covers a scope declared in several parts,
    /// where element may sit in one part without being its child.
    /// </summary>
    private bool IsLocatedInside(IElement element, IElement scope) {
      if (element == null || scope == null)
        return false;

      if (element.IsParentedBy(scope))
        return true;

      TextRange range = element.FirstNameRange;
      SourceRange sourceRange = range.ToSourceRange();
      ITextRangeCollection ranges = scope.Ranges;
      if (ranges == null || ranges.Count == 0)
        return false;

      for (int i = ranges.Count, j = 0; j < i; j++)
        if(ranges[j].ToSourceRange().Contains(sourceRange))
          return true;

      return false;
    }

    /// <summary>
    /// Entry point for the base type search. A fresh visited-type table is shared by the whole
    /// recursion, and whether interfaces are searched is decided from the type at or around start.
    /// </summary>
    private IElementCollection FindMembersInHierarchy(IElement start, IExpression expr, string name) {
      Hashtable types = new Hashtable();
      IElement element = GetParentOrCurrentType(start);
      bool check = CanCheckInterfaces(element);
      return FindMembersInHierarchy(types, start, expr, name, check);
    }

    /// <summary>
    /// Depth first over the base types of the type at or around start: for each base, its own
    /// members are searched and then its ancestors, before moving to the next base. Returns
    /// IElementCollection.Empty when nothing is found, but null for a missing start or name.
    /// </summary>
    private IElementCollection FindMembersInHierarchy(Hashtable types, IElement start, IExpression expr, string name, bool canCheckInterfaces) {
      if(start == null || name == null || name == String.Empty)
        return null;

      IElementCollection result;
      IElement current = GetParentOrCurrentType(start);
      ITypeElement[] baseTypes = ResolveBaseTypes(current as ITypeElement);

      for (int i = 0, count = baseTypes.Length; i < count ; i++) {
        ITypeElement baseType = baseTypes[i];
        // Base types that did not resolve are skipped.
        if (baseType == null)
          continue;

        if(!canCheckInterfaces && baseType is IInterfaceElement) // Optimization: Search for interface members only if initial element is located in a class or an interface
          continue;

        // Don't visit a type more than once - protect from infinite loop on a circular inheritance chain
        if(types.ContainsKey(baseType))
          continue;

        types.Add(baseType, baseType);

        // Handle the case if current element is declared inside a part of a partial base type
        if(current.IsParentedBy(baseType) || IsLocatedInside(expr, baseType))
          result = FindMembers(baseType, expr, name);
        else {
          result = FindNonPrivateMembers(baseType, expr, name);
        }

        if (result != null && result.Count > 0)
          return result;

        // If no members were found in the base type,
        // then continue the search in base's base
        result = FindMembersInHierarchy(types, baseType, expr, name, canCheckInterfaces);

        if (result != null && result.Count > 0)
          return result;
      }

      return IElementCollection.Empty;
    }

    /// <summary>
    /// Searches enclosing types from the innermost outward. At each level it tries
    /// FindConstStaticMembersOrTypes, then module members, returning the first non-empty set; null
    /// when every level fails or input is missing.
    /// </summary>
    private IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, string name) {
      if (start == null || expr == null || string.IsNullOrEmpty(name))
        return null;

      bool isCaseSensitive = IsLanguageCaseSensitive(start);

      for (ITypeElement parentType = GetParentType(start); parentType != null; parentType = GetParentType(parentType)) {
        IElementCollection result = FindConstStaticMembersOrTypes(parentType, expr, name); // outer consts or/and static members or/and static inners
        if (result != null && result.Count > 0)
          return result;

        result = FindModuleMembers(parentType, name, isCaseSensitive);
        if (result != null && result.Count > 0)
          return result;
      }

      return null;
    }

    /// <summary>
    /// Uncached form: collects matching members from every module that GetModules returns for
    /// parent.
    /// </summary>
    private IElementCollection FindModuleMembersInternal(IElement parent, string name, bool caseSensitive) {
      if(name == null || name.Length == 0)
        return null;
      IElementCollection modules = GetModules(parent);
      return FindMembersInModules(modules, name, caseSensitive);
    }

    /// <summary>
    /// Cached wrapper. With a resolving cache, a stored answer is reused, and a newly computed one,
    /// even null or empty, is added so the next identical lookup skips the search. Without a cache
    /// the search runs every time.
    /// </summary>
    private IElementCollection FindModuleMembers(IElement parent, string name, bool caseSensitive) {
      if (name == null || name.Length == 0)
        return null;

      IResolvingCache cache = GetResolvingCache();
      if (cache == null)
        return FindModuleMembersInternal(parent, name, caseSensitive);

      if (cache.ContainsModuleMembers(parent, name, caseSensitive))
        return cache.GetModuleMembers(parent, name, caseSensitive);

      IElementCollection members = FindModuleMembersInternal(parent, name, caseSensitive);

      cache.AddModuleMembers(parent, name, members);

      return members;
    }

    /// <summary>
    /// Collects matches from every module, not just the first, into one collection, completing each
    /// module before its members are read. Case sensitivity comes from the language of the first
    /// module. Returns an empty collection when modules exist but none match.
    /// </summary>
    private IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive) {
      if(modules == null || name == null || name.Length == 0)
        return null;

      bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);

      int modulesCount = modules.Count;
      if(modulesCount == 0)
        return null;

      bool isCaseSensitive = IsLanguageCaseSensitive(modules[0]);

      IElementCollection result = new IElementCollection();

      for (int i = 0; i < modulesCount ; i++) {
        ITypeElement typeElement = modules[i] as ITypeElement;
        CompleteElementIfNeeded(typeElement);

        IElementCollection members = LiteModelUtils.FindMembers(typeElement, name, isCaseSensitive, useTypeArguments);
        if (members != null && members.Count > 0)
          result.AddRange(members);
      }

      return result;
    }

    /// <summary>
    /// An element counts as in the default namespace when no enclosing namespace is found for it.
    /// </summary>
    private bool IsInDefaultNamespace(IElement element) {
      return element != null && GetParentNamespace(element) == null;
    }

    /// <summary>
    /// Finds project module members with the given name, preferring those closest to the namespaces
    /// of start. Each pass moves to GetParentNamespace of the current element and keeps candidates
    /// whose full name begins with that namespace's full name followed by STR_Dot; once no
    /// namespace is left, candidates in the default namespace are kept. The first pass that keeps
    /// anything ends the search, and the result is never null.
    /// </summary>
    private IElementCollection FindModuleMembersInParentNamespaces(IElement start, string name) {
      IElementCollection result = new IElementCollection();

      if (start == null || name == null || name.Length == 0)
        return result;

      IProjectElement project = GetProject(start);
      if (project == null)
        return result;

      IElementCollection elements = project.GetModuleMembers(name);
      if (elements == null || elements.Count == 0)
        return result;

      IElement parent = start;

      while(parent != null) {
        bool parentIsNull = false;

        IElement newParent = GetParentNamespace(parent);

        if (newParent == null)
          parentIsNull = true;

        // An element that is its own parent namespace would repeat the same pass forever, so the
        // search stops here; nothing has been kept yet, because any earlier pass with hits already
        // broke out.
        if (newParent == parent)
          return result;

        parent = newParent;

        string scope = String.Empty;
        if(!parentIsNull)
          scope = parent.FullName;

        for (int i = 0; i < elements.Count; i++) {
          IElement element = elements[i];

          if (element != null) {

            // Skipping search for module element which are located in non-default namespaces if start is located in the default namespace
            if (parentIsNull && IsInDefaultNamespace(element))
              result.Add(element);
            else if (!parentIsNull && element.FullName.StartsWith(scope + STR_Dot))
              result.Add(element);
          }
        }

        // After the default-namespace pass parent is null, so the while loop also ends without a
        // hit.
        if (result.Count > 0)
          break;
      }

      return result;
    }

    /// <summary>
    /// Resolves an expression that IsAttributeMemberAssignment accepts to a member of the
    /// attribute's type. The expression must sit inside an IAttributeElement whose type resolves;
    /// the member is then searched for in that type, and failing that in its base types.
    /// </summary>
    private IElementCollection FindAttributeMemberDeclaration(IElement element) {
      if (element == null)
        return null;
      if (!(element is IExpression))
        return null;

      IExpression expression = (IExpression) element;

      if(!IsAttributeMemberAssignment(expression))
        return null;

      IAttributeElement attribute = expression.GetParent(LanguageElementType.Attribute) as IAttributeElement;

      if (attribute == null)
        return null;

      IElement attributeType = FindAttributeDeclaration(attribute);

      if (attributeType == null)
        return null;

      string name = LiteModelUtils.GetSignaturePart(element);

      if(name == null || name.Length == 0)
        return null;

      IElementCollection members = FindMembersInTheCurrentType(attributeType, expression, name);
      if (members != null && members.Count != 0)
        return members;

      // FindMembersInHierarchy returns an empty collection rather than null when nothing is found,
      // hence the count check.
      members = FindMembersInHierarchy(attributeType, expression, name);
      if (members != null && members.Count!=0)
        return members;

      return null;
    }
  }
}
