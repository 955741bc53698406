/*
 * Maps expressions, names and member references in a parsed source model to the declarations they
 * denote. Name lookups work outward from an element: its own type, enclosing and base types, its
 * namespace and the enclosing namespaces, the project root namespace, referenced assemblies, and
 * for markup and script files the declared namespaces, page base types and included scripts. Every
 * project lookup goes through GetProject, which prefers the element's own project and falls back
 * to a weakly held active project. Full-name results are memoized per project in a table guarded
 * by its own lock. Module lists are memoized in an optional resolving cache.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Text;
	using DevExpress.SolriNex.Common.Collections;

	public partial class SourceTreeResolver : ISourceTreeResolver {
		/// <summary>
		/// Compared with the name of qualified references in GetMethodGroupReference, and used as
		/// the separator when rebuilding root namespace prefixes.
		/// </summary>
		private const string STR_Dot = ".";
		private const string STR_Char = "char";
		/// <summary>
		/// Separator used to split the project root namespace into its segments.
		/// </summary>
		private const char CHAR_Dot = '.';
		private const char CHAR_At = '@';
		/// <summary>
		/// Held weakly, so the resolver does not keep the project alive; once the target is
		/// collected, GetProject yields null for elements without their own project.
		/// </summary>
		WeakReference _ActiveProject;
		/// <summary>
		/// The three service fields are set only by the full constructor, which rejects null for
		/// each of them.
		/// </summary>
		SourceTreeResolverOptions _Options;
		ISourceModelService _SourceModelService;
		ILanguageService _LanguageService;
		Hashtable _BaseTypesCache;
		Hashtable _LocalDeclarationCaches;
		Hashtable _ImplicitElements;
		/// <summary>
		/// Keys are the project name and the full name joined by a space. A null value is stored
		/// for a failed lookup, so repeated misses are answered without searching again.
		/// </summary>
		Hashtable _FullNameCache;
		int _ResolveCounter;
		ResolverDeclarationsCache _DeclarationsCache;
		IElement _ElementBeingResolved;
		IResolvingCache _ResolvingCache;
		/// <summary>
		/// Dedicated lock for the full-name table, separate from the lock(this) taken in
		/// GetProject.
		/// </summary>
		object _FullNameCacheLock = new object();

		// Constructors
		public SourceTreeResolver()
			: this(SourceTreeResolverOptions.Default) {}

		/// <summary>
		/// Takes the model and language services from the global ParserServices.
		/// </summary>
		public SourceTreeResolver(SourceTreeResolverOptions options)
			: this(options, ParserServices.SourceModelService, ParserServices.LanguageService) {}

		public SourceTreeResolver(SourceTreeResolverOptions options, ILanguageService languageService)
			: this(options, ParserServices.SourceModelService, languageService) {}

		/// <summary>
		/// Every argument is required; a null one throws ArgumentNullException naming that
		/// parameter.
		/// </summary>
		public SourceTreeResolver(SourceTreeResolverOptions options, ISourceModelService sourceModelService, ILanguageService languageService) {
			if(options == null)
				throw new ArgumentNullException("options");
			if(sourceModelService == null)
				throw new ArgumentNullException("sourceModelService");
			if(languageService == null)
				throw new ArgumentNullException("languageService");
			_Options = options;
			_SourceModelService = sourceModelService;
			_LanguageService = languageService;
		}
		// Code
		private IElement FindIndexerDeclaration(IIndexerExpression expression) {
			if(expression == null)
				return null;
			IExpression source = expression.Source;
			if(source == null)
				return null;
			IElement result = ResolveExpression(source);
			if(result == null)
				return null;
			ITypeReferenceExpression type;
			IExpression elementType;
			if(result is ITypeReferenceExpression) {
				type = (ITypeReferenceExpression)result;
				// The result is replaced by the resolved type, so a type reference without an
				// element type continues below as that resolved type.
				result = ResolveExpression(type);
				if(type.HasElementType) {
					elementType = type.Source;
					if(elementType == null)
						return result;
					return ResolveExpression(elementType);
				}
			}
			IArrayTypeElement arrayType;
			if(result is IArrayTypeElement) {
				arrayType = (IArrayTypeElement)result;
				// For an array, indexers are looked up on the array's base type.
				result = arrayType.BaseType;
			}
			IElement indexer = FindIndexer(result as ITypeElement, expression.Arguments);
			if(indexer != null)
				return indexer;
			// No matching indexer: the caller gets the type of the indexed source instead.
			return result;
		}
		private bool IsLanguageCaseSensitive(IElement element) {
			return LanguageService.IsLanguageCaseSensitive(element);
		}
		private string GetSimpleName(IElement element) {
			return LiteModelUtils.GetSimpleName(GetProject(element), element);
		}
		/// <summary>
		/// Elements that expose a resolve point are resolved from that point; any other element is
		/// its own resolve point.
		/// </summary>
		private IElement GetResolvePoint(IElement element) {
			IHasResolvePoint withResolvePoint = element as IHasResolvePoint;
			if(withResolvePoint != null)
				return withResolvePoint.ResolvePoint;
			return element;
		}
		/// <summary>
		/// Returns the leading run of characters that the language service accepts as identifier
		/// characters and stops at the first other character. For example, if '&lt;' is rejected,
		/// "List&lt;int&gt;" gives "List". Null or empty input gives an empty string.
		/// </summary>
		private string CutFullName(IElement start, string name) {
			if(name == null || name.Length == 0)
				return String.Empty;
			StringBuilder builder = new StringBuilder();
			for(int i = 0; i < name.Length; i++) {
				char symbol = name[i];
				if(!LanguageService.IsTrailingIdentifierChar(symbol))
					break;
				builder.Append(symbol);
			}
			return builder.ToString();
		}
		/// <summary>
		/// True only for a type element that IsCoreType reports as the core "String" type;
		/// references and other elements give false.
		/// </summary>
		private bool IsSystemString(IElement type) {
			if(type == null)
				return false;
			ITypeElement typeDeclaration = type as ITypeElement;
			if(typeDeclaration == null)
				return false;
			return IsCoreType(typeDeclaration, "String");
		}
		/// <summary>
		/// Chooses the result type of a binary expression from its operand types. A missing operand
		/// type yields the other one. When both operands are primitive, the language's binary
		/// promotion decides, with the special cases noted below. A non-primitive pair prefers
		/// System.String, then a pointer result, and otherwise the first type.
		/// </summary>
		private IElement ChooseAppropriateType(IElement expression, IElement first, IElement second, IElement firstType, IElement secondType) {
			if(firstType == null && secondType == null)
				return null;
			if(firstType == null)
				return secondType;
			if(secondType == null)
				return firstType;
			if(PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName) && PrimitiveTypeUtils.IsPrimitiveType(secondType.FullName)) {
				PrimitiveType result = PrimitiveType.Object;
				PrimitiveType firstResult = PrimitiveTypeUtils.ToPrimitiveType(firstType);
				PrimitiveType secondResult = PrimitiveTypeUtils.ToPrimitiveType(secondType);
				// Two DateTime operands give System.TimeSpan, whatever the operator is.
				if(firstResult == PrimitiveType.DateTime && 
					secondResult == PrimitiveType.DateTime) {
					return ResolveType(expression, "System.TimeSpan");
				}
				// Uses the global ParserServices language service rather than the one passed to
				// the constructor. In Basic, Byte with Byte stays Byte instead of being promoted.
				if(ParserServices.LanguageService.IsBasic && 
					firstResult == PrimitiveType.Byte && 
					secondResult == PrimitiveType.Byte) { // VB type promotion exception for Bytes
					result = PrimitiveType.Byte;
				}else{
					ILanguageService languageService = ParserServices.LanguageService;
					if(languageService != null)
						result = languageService.GetBinaryOperatorType(firstResult, secondResult);
					else
						result = PrimitiveTypeUtils.PromoteTypes(firstType, secondType);
				}
				return Resolve(expression, result);
			}
			// A string operand wins, with the first operand checked first, so a string and an
			// object give the string type.
			if(IsSystemString(firstType))
				return firstType;
			if(IsSystemString(secondType))
				return secondType;
			// Two pointer operands give the primitive Pointer type; any other mix falls through to
			// the first type.
			if(IsPointer(firstType) && IsPointer(secondType))
				return Resolve(expression, PrimitiveType.Pointer);
			return firstType;
		}
		/// <summary>
		/// Only a type reference that is marked as a pointer counts; a type element or any other
		/// element gives false.
		/// </summary>
		private bool IsPointer(IElement element) {
			if(element == null)
				return false;
			ITypeReferenceExpression typeReference = element as ITypeReferenceExpression;
			if(typeReference == null)
				return false;
			return typeReference.IsPointerType;
		}
		/// <summary>
		/// Unary form: a primitive operand type is promoted by PrimitiveTypeUtils.PromoteType and
		/// resolved again; other types are returned unchanged.
		/// </summary>
		private IElement ChooseAppropriateType(IElement expression, IElement firstType) {
			if(firstType == null)
				return null;
			if(PrimitiveTypeUtils.IsPrimitiveType(firstType.FullName)) {
				PrimitiveType result = PrimitiveTypeUtils.PromoteType(firstType);
				return Resolve(expression, result);
			}
			return firstType;
		}
		/// <summary>
		/// Yields null when no assembly reference manager instance exists.
		/// </summary>
		private AssemblyReference GetAssembly(string path) {
			AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
			if(manager == null)
				return null;
			return manager.GetAssemblyReference(path);
		}
		private AssemblyReferenceCollection GetAllAssemblies() {
			AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
			if(manager == null)
				return null;
			return manager.Assemblies;
		}
		/// <summary>
		/// Locks the resolver instance. The element's own project wins; otherwise the weakly held
		/// active project is used, and that is null when it was never set or has been collected.
		/// </summary>
		private IProjectElement GetProject(IElement start) {
			lock(this) {
				if(start != null && start.Project != null)
					return start.Project;
				if(_ActiveProject == null)
					return null;
				return _ActiveProject.Target as IProjectElement;
			}
		}
		/// <summary>
		/// Returns the element's parent type. Failing that, it returns the type named by the name
		/// qualifier of the enclosing member.
		/// </summary>
		private ITypeElement GetParentTypeForElement(IElement element) {
			if(element == null)
				return null;
			ITypeElement elementType = element.ParentType;
			if(elementType != null)
				return elementType;
			IMemberElement member = element.ParentMember;
			if(member == null)
				return null;
			IExpression qualifier = member.NameQualifier;
			if(qualifier == null)
				return null;
			// When the element is the qualifier or lies inside it, null is returned, so that the
			// qualifier is not resolved in terms of itself.
			if(qualifier == element || element.IsParentedBy(qualifier))
				return null;
			return FindFirstDeclaration(member.NameQualifier) as ITypeElement;
		}
		/// <summary>
		/// Swaps the syntactic parent namespace for the declaration found by its full name, and
		/// keeps the syntactic one when that lookup fails.
		/// </summary>
		private INamespaceElement GetParentNamespace(IElement element) {
			if(element == null)
				return null;
			INamespaceElement elementNamespace = element.ParentNamespace;
			if(elementNamespace == null)
				return null;
			INamespaceElement declaration = FindElementByFullName(element, elementNamespace.FullName) as INamespaceElement;
			if(declaration == null)
				return elementNamespace;
			return declaration;
		}
		private IExpressionCollection GetArguments(IMethodReferenceExpression expression) {
			return ArgumentsHelper.GetArguments(expression);
		}
		/// <summary>
		/// Never returns null. References whose full signature is null or empty are skipped, so the
		/// result can be shorter than the input.
		/// </summary>
		private StringCollection GetReferenceFullSignatures(ITypeReferenceExpressionCollection references) {
			StringCollection result = new StringCollection();
			if(references == null || references.Count == 0)
				return result;
			int count = references.Count;
			for(int i = 0; i < count; i++) {
				string signature = references[i].FullSignature;
				if(signature == null || signature.Length <= 0)
					continue;
				result.Add(signature);
			}
			return result;
		}
		/// <summary>
		/// Runs only when Options.SearchInAssemblies is set and the element belongs to an assembly
		/// model, which then completes the element.
		/// </summary>
		private void CompleteElementIfNeeded(IElement element) {
			if(element == null)
				return;
			if(Options.SearchInAssemblies) {
				IAssemblyModel model = element.AssemblyModel;
				if(model != null) {
					model.CompleteElementIfNeeded(element);
				}
			}
		}
		private void CompleteElementsIfNeeded(IElement[] elements) {
			if(elements == null)
				return;
			for(int i = 0; i < elements.Length; i++) {
				CompleteElementIfNeeded(elements[i]);
			}
		}
		/// <summary>
		/// Without an element or a project, only Module elements pass the filter. Otherwise the
		/// project's filter for directly visible members is used.
		/// </summary>
		private IElementFilter GetModuleFilter(IElement element) {
			if(element == null)
				return new ElementTypeFilter(LanguageElementType.Module);
			IProjectElement project = GetProject(element);
			if(project == null)
				return new ElementTypeFilter(LanguageElementType.Module);
			return project.GetDirectlyVisibleMembersFilter();
		}
		/// <summary>
		/// Collects the modules that are direct children of the parent and completes each of them
		/// before returning.
		/// </summary>
		private IElementCollection GetElementModules(IElement parent) {
			if(parent == null)
				return null;
			IElementFilter filter = GetModuleFilter(parent);
			IElementCollection elements = ElementCollector.CollectDirectChildren(parent, filter);
			CompleteElementsIfNeeded((IElement[])elements.ToArray(typeof(IElement)));
			return elements;
		}
		/// <summary>
		/// With no resolving cache, the modules are collected on every call. Otherwise the first
		/// call for a parent computes and stores them and later calls return the stored collection.
		/// </summary>
		private IElementCollection GetModules(IElement parent) {
			if(parent == null)
				return null;
			IResolvingCache cache = GetResolvingCache();
			if(cache == null)
				return GetElementModules(parent);
			if(cache.ContainsElementModules(parent))
				return cache.GetElementModules(parent);
			IElementCollection result = GetElementModules(parent);
			cache.AddElementModules(parent, result);
			return result;
		}
		/// <summary>
		/// The filter comes from the first parent only and is applied to all of them. Unlike the
		/// single-parent form, the elements are not completed here.
		/// </summary>
		private IElementCollection GetModules(IElementCollection parents) {
			if(parents == null || parents.Count == 0)
				return null;
			IElementFilter filter = GetModuleFilter(parents[0]);
			return ElementCollector.CollectDirectChildren(parents, filter);
		}
		/// <summary>
		/// Appends only the instance constructors of the type; static constructors and other
		/// members are skipped. It does nothing when the list or the type is null.
		/// </summary>
		private void GetNotStaticConstructors(IElementCollection list, ITypeElement typeDeclaration) {
			if(list == null || typeDeclaration == null)
				return;
			IElementCollection typeMembers = typeDeclaration.Children;
			if(typeMembers == null)
				return;
			int membersCount = typeMembers.Count;
			for(int i = 0;  i < membersCount; i++) {
				if(typeMembers[i] is IMethodElement) {
					IMethodElement method = (typeMembers[i] as IMethodElement);
					if(method.IsConstructor && !method.IsStatic)
						list.Add(method);
				}
			}
		}
		/// <summary>
		/// Never null: the collection is empty when the type is null, when it yields no type
		/// element, or when it has no instance constructors.
		/// </summary>
		private IElementCollection GetConstructorsFromType(IElement type) {
			IElementCollection result = new IElementCollection();
			if(type == null)
				return result;
			ITypeElement typeDeclaration = GetElementType(type);
			GetNotStaticConstructors(result, typeDeclaration);
			return result;
		}
		/// <summary>
		/// A type element is returned as it is. A type reference with an element type resolves that
		/// element type. Any other element, including a plain type reference, gives null.
		/// </summary>
		private ITypeElement GetElementType(IElement type) {
			if(type == null)
				return null;
			ITypeElement result = type as ITypeElement;
			if(result != null)
				return result;
			ITypeReferenceExpression typeReference = type as ITypeReferenceExpression;
			if(typeReference != null && typeReference.HasElementType) {
				ITypeReferenceExpression elementType = typeReference.GetElementType();
				return ResolveType(elementType) as ITypeElement;
			}
			return null;
		}
		// Search
		private IElement FindElementByFullName(IProjectElement project, string fullName, bool isCaseSensitive) {
			if(project == null || fullName == null)
				return null;
			lock(_FullNameCacheLock) {
				if(_FullNameCache == null)
					return project.FindElementByFullName(fullName, true, true, isCaseSensitive);
				IElement element = null;
				string projectName = String.Empty;
				if(!String.IsNullOrEmpty(project.Name))
					projectName = project.Name;
				string cacheKey = projectName + " " + fullName;
				if(_FullNameCache.Contains(cacheKey))
					element = _FullNameCache[cacheKey] as IElement;
				else {
					element = project.FindElementByFullName(fullName, true, true, isCaseSensitive);
					_FullNameCache[cacheKey] = element;
				}
				return element;
			}
		}
		private IElement FindElementInsideNamespace(IProjectElement project, string fullName, string name, bool isCaseSensitive) {
			if(project == null)
				return null;
			return project.FindElementInsideNamespace(fullName, name, isCaseSensitive);
		}
		private IElement FindInDefaultNamespace(IProjectElement project, string name, bool isCaseSensitive) {
			if(project == null)
				return null;
			return project.FindElementInsideDefaultNamespace(name, isCaseSensitive);
		}
		/// <summary>
		/// Searches by full name through the project's assemblies. Referenced assemblies are
		/// included only when Options.CacheElementsFromAssemblies is set.
		/// </summary>
		private IElement FindInProjectByFullName(IElement start, string fullName, bool caseSensitive) {
			if(start == null || fullName == null || fullName == String.Empty)
				return null;
			IProjectElement project = GetProject(start);
			if(project == null)
				return null;
			bool searchInReferences = Options.CacheElementsFromAssemblies;
			return project.FindByFullNameInsideAssemblies(fullName, searchInReferences, caseSensitive);
		}
		/// <summary>
		/// Prefixes the name with the full name of the nearest enclosing Namespace element; without
		/// one the result is null.
		/// </summary>
		private IElement FindInProjectBySimpleName(IElement start, string name, bool caseSensitive) {
			if(start == null || name == null || name == String.Empty)
				return null;
			INamespaceElement elementNamespace = start.GetParent(LanguageElementType.Namespace) as INamespaceElement;
			if(elementNamespace == null)
				return null;
			string fullName = GetFullName(elementNamespace.FullName, name);
			return FindInProjectByFullName(start, fullName, caseSensitive);
		}
		/// <summary>
		/// Cuts the declared assembly name at its first comma and compares the rest with the
		/// element's assembly name, ignoring case. For example, "Lib, Culture=neutral" is compared
		/// as "Lib". Elements without an assembly model or assembly, such as source declarations,
		/// always pass.
		/// </summary>
		private bool CheckAssembly(NamespaceInfo info, IElement element) {
			IAssemblyModel model = element.AssemblyModel;
			if(model == null || model.Assembly == null)
				return true;
			string assemblyName = info.AssemblyName;
			int index = assemblyName.IndexOf(',');
			if(index >= 0)
				assemblyName = assemblyName.Substring(0, index);
			return String.Compare(model.Assembly.Name, assemblyName, true) == 0;
		}
		/// <summary>
		/// Tries each namespace in order as the prefix of the name, and the first found element
		/// that passes the assembly check wins. A found element from another assembly is skipped
		/// and the search goes on.
		/// </summary>
		private IElement FindDeclarationInsideNamespaces(IEnumerable<NamespaceInfo> namespaces, IElement element, string elementName) {
			if(namespaces == null || element == null || String.IsNullOrEmpty(elementName))
				return null;
			foreach(NamespaceInfo info in namespaces) {
				string fullName = info.NamespaceName + '.' + elementName;
				IElement result = FindElementByFullName(element, fullName);
				if(result == null) 
					continue;
				if(String.IsNullOrEmpty(info.AssemblyName) || CheckAssembly(info, result))
					return result;
			}
			return null;
		}
		/// <summary>
		/// Applies only to elements of a XAML file. The name loses its qualifier and is looked up
		/// in the namespaces declared for the element.
		/// </summary>
		private IElement FindIfXamlFile(IElement element) {
			if(element == null) 
				return null; 
			if(!SourceModelUtils.IsXamlFile(element.FirstFile))
				return null;
			string elementFullName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
			IEnumerable<NamespaceInfo> namespaces = XamlNamespaceHelper.GetNamespacesForElement(element);
			return FindDeclarationInsideNamespaces(namespaces, element, elementFullName);
		}
		/// <summary>
		/// The ASPX counterpart: it uses the same qualifier stripping, with the namespaces declared
		/// for the page.
		/// </summary>
		private IElement FindAspxDeclaration(IElement element) {
			if(element == null) 
				return null; 
			if(!SourceModelUtils.IsAspxFile(element.FirstFile))
				return null;
			string elementFullName = SourceModelUtils.GetXamlNameWithoutQualifier(element.Name);
			IEnumerable<NamespaceInfo> namespaces = AspxNamespaceHelper.GetNamespacesForElement(element);
			return FindDeclarationInsideNamespaces(namespaces, element, elementFullName);
		}
		/// <summary>
		/// Resolves the listed base names and returns the first interface in list order; entries
		/// that are not elements are ignored.
		/// </summary>
		private IElement FindAncestorInterface(IElement element, StringCollection names) {
			ArrayList types = ResolveBaseTypesList(element, names);
			if(types == null)
				return null;
			for(int i = 0; i < types.Count; i++) {
				if(types[i] is IElement) {
					IElement elementType = (IElement)types[i];
					if(elementType is IInterfaceElement)
						return elementType;
				}
			}
			return null;
		}
		private IElement FindAncestorInterface(IElement element, ITypeReferenceExpressionCollection bases) {
			ArrayList types = ResolveBaseTypesList(element, bases);
			if(types == null)
				return null;
			for(int i = 0; i < types.Count; i++) {
				if(types[i] is IElement) {
					IElement elementType = (IElement)types[i];
					if(elementType is IInterfaceElement)
						return elementType;
				}
			}
			return null;
		}
		/// <summary>
		/// Same scan as the interface search, but returns the first class or struct among the
		/// resolved bases.
		/// </summary>
		private IElement FindAncestorClassOrStruct(IElement element, StringCollection names) {
			ArrayList types = ResolveBaseTypesList(element, names);
			if(types == null)
				return null;
			for(int i = 0; i < types.Count; i++) {
				if(types[i] is IElement) {
					IElement elementType = (IElement)types[i];
					if(elementType is IClassElement || elementType is IStructElement)
						return elementType;
				}
			}
			return null;
		}
		private IElement FindAncestorClassOrStruct(IElement element, ITypeReferenceExpressionCollection bases) {
			ArrayList types = ResolveBaseTypesList(element, bases);
			if(types == null)
				return null;
			for(int i = 0; i < types.Count; i++) {
				if(types[i] is IElement) {
					IElement elementType = (IElement)types[i];
					if(elementType is IClassElement || elementType is IStructElement)
						return elementType;
				}
			}
			return null;
		}
		/// <summary>
		/// Narrows the type's members to those whose name matches the member's signature part, then
		/// lets FindMatchingMember pick the one that matches. It gives null when the type has no
		/// members.
		/// </summary>
		private IElement FindBaseMemberDeclaration(ITypeElement type, IMemberElement member) {
			if(type == null) 
				return null;
			string name = LiteModelUtils.GetSignaturePart(member);
			IMemberElementCollection typeMembers = type.Members;
			if(typeMembers == null || typeMembers.Count == 0)
				return null;
			IElementCollection candidates = LiteModelUtils.FindElements(typeMembers, name);
			return FindMatchingMember(candidates, member);
		}
		private IElement FindInTheCurrentType(IElement element) {
			if(element == null)
				return null;
			return FindInTheCurrentType(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// Searches only the direct parent type of the start element, with case sensitivity taken
		/// from the start element's language.
		/// </summary>
		private IElement FindInTheCurrentType(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			ITypeElement parentType = GetParentType(start);
			if(parentType == null)
				return null;
			IElement declaration = LiteModelUtils.FindTypeOrNamespace(parentType, name, true, IsLanguageCaseSensitive(start));
			if(declaration != null)
				return declaration;
			return null;
		}
		private IElement FindInTheParentTypes(IElement element) {
			if(element == null)
				return null;
			return FindInTheParentTypes(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// Returns the match from the first non-null part in collection order that contains the
		/// name.
		/// </summary>
		private IElement FindElementInParts(IElementCollection parts, string name) {
			if(parts == null || name == null || name.Length == 0)
				return null;
			int count = parts.Count;
			for(int i = 0; i < count; i++) {
				IElement part = parts[i];
				if(part != null) {
					IElement element = LiteModelUtils.FindTypeOrNamespace(part, name, false, IsLanguageCaseSensitive(part));
					if(element != null)
						return element;
				}
			}
			return null;
		}
		/// <summary>
		/// Each pass checks the current type, then steps out to the enclosing type and checks that
		/// type's base types; the next pass checks the enclosing type itself. The loop ends once
		/// the parent is no longer a type element, for example a namespace.
		/// </summary>
		private IElement FindInTheParentTypes(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			ITypeElement parentType = GetParentType(start);
			while(parentType != null) {
				IElement declaration = LiteModelUtils.FindTypeOrNamespace(parentType, name, false, IsLanguageCaseSensitive(parentType));
				if(declaration != null)
					return declaration;
				parentType = parentType.Parent as ITypeElement;
				declaration = FindInBaseTypes(parentType, name);
				if(declaration != null)
					return declaration;
			}
			return null;
		}
		/// <summary>
		/// Returns the match from the first base type, in the order ResolveAllBaseTypes gives, that
		/// declares the name.
		/// </summary>
		private IElement FindInBaseTypes(ITypeElement type, string name) {
			if(type == null)
				return null;
			ITypeElement[] baseTypes = ResolveAllBaseTypes(type);
			if(baseTypes == null)
				return null;
			foreach(ITypeElement baseType in baseTypes) {
				IElement declaration = LiteModelUtils.FindTypeOrNamespace(baseType, name, false, IsLanguageCaseSensitive(baseType));
				if(declaration != null)
					return declaration;
			}
			return null;
		}
		private IElement FindInTheCurrentNamespace(IElement element) {
			if(element == null)
				return null;
			return FindInTheCurrentNamespace(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// With a project, the project answers the lookup for the namespace's full name. Without
		/// one, only the children of the namespace element are searched.
		/// </summary>
		private IElement FindInTheCurrentNamespace(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			INamespaceElement elementNamespace = GetParentNamespace(start);
			if(elementNamespace == null)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			IProjectElement project = GetProject(start);
			if(project == null) {
				IElement declaration = LiteModelUtils.FindTypeOrNamespace(elementNamespace, name, true, isCaseSensitive);
				if(declaration != null)
					return declaration;
				return null;
			} else {
				return FindElementInsideNamespace(project, elementNamespace.FullName, name, isCaseSensitive);
			}
		}
		/// <summary>
		/// Gives null rather than an empty collection when no child has the name. Once name matches
		/// exist, the result holds only locals, fields and methods, and can be empty.
		/// </summary>
		private IElementCollection FindNamespaceGlobals(IElementCollection children, string name) {
			if(children == null)
				return null;
			IElementCollection results = FindElements(children, name);
			if(results == null || results.Count == 0)
				return null;
			IElementFilter[] filters = new IElementFilter[] { ElementFilters.Local, ElementFilters.Field, ElementFilters.Method }; // Locals are searched here, but not parameters.
			ElementFilterBase orFilter = new ComplexOrFilter(filters);
			return orFilter.Apply(results);
		}
		/// <summary>
		/// Same pattern as FindNamespaceGlobals, with MemberFilter deciding which name matches are
		/// kept.
		/// </summary>
		private IElementCollection FindMembers(IElementCollection children, string name) {
			if(children == null)
				return null;
			IElementCollection results = FindElements(children, name);
			if(results == null || results.Count == 0)
				return null;
			MemberFilter filter = new MemberFilter();
			return filter.Apply(results);
		}
		/// <summary>
		/// Case sensitivity is taken from the language of the first child.
		/// </summary>
		private IElementCollection FindElements(IElementCollection children, string name) {
			if (children == null || children.Count == 0)
				return null;
			LiteModelUtils.HasGenericNameSeparator(name);
			bool isCaseSensitive = IsLanguageCaseSensitive(children[0]); 
			return LiteModelUtils.FindElements(children, name, isCaseSensitive);
		}
		private IElementCollection FindMembersInTheCurrentNamespace(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			INamespaceElement elementNamespace = GetParentNamespace(start);
			if(elementNamespace == null)
				return null;
			return FindMembers(elementNamespace.Children, name);
		}
		/// <summary>
		/// Walks outward from the innermost namespace. The first namespace with any matching member
		/// wins, so inner declarations shadow outer ones.
		/// </summary>
		private IElementCollection FindMembersInParentNamespaces(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			INamespaceElement elementNamespace = GetParentNamespace(start);
			while(elementNamespace != null) {
				IElementCollection results = FindMembers(elementNamespace.Children, name);
				if(results != null && results.Count > 0)
					return results;
				elementNamespace = GetParentNamespace(elementNamespace);
			}
			return null;
		}
		/// <summary>
		/// Uses only the first file of the start element. Without a project, the file's own
		/// children are searched. With one, the sources are tried in this order: the file's cached
		/// elements, the ASPX page base type, the XAML base type, and then script files. The first
		/// non-empty result wins.
		/// </summary>
		private IElementCollection FindMembersInTheDefaultNamespace(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			if(start.Files == null || start.Files.Count == 0)
				return null;
			ISourceFile file = start.Files[0];
			if(file == null)
				return null;
			IElementCollection results = null;
			IProjectElement project = GetProject(start);
			if(project == null) {
				results = FindMembers(file.Children, name);
				if(results != null && results.Count > 0)
					return results;
				return null;
			}
			// The element's file is swapped for the project's disk file, because the cache tables
			// are keyed by that file.
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache cache = project.SourceModel;
			if(cache == null || cache.FileTables == null)
				return null;
			FileReferencesCache fileCache = cache.FileTables[file] as FileReferencesCache;
			if(fileCache == null)
				return null;
			results = FindMembers(fileCache.LiteElements, name);
			if(results != null && results.Count > 0)
				return results;
			results = FindMembersInAspxPageBaseType(start, file, name);
			if(results != null && results.Count > 0)
				return results;
			results = FindMembersInXamlBaseType(start, file, name);
			if(results != null && results.Count > 0)
				return results;
			results = FindMembersInScriptFiles(project, cache, file, name);
			if(results != null && results.Count > 0)
				return results;
			return null;
		}
		/// <summary>
		/// Returns the extension without dots, so "site.js" gives "js"; a path without an extension
		/// gives an empty string.
		/// </summary>
		private string GetFileExt(string path) {
			string ext = Path.GetExtension(path);
			if(ParserServices.StringService.IsNullOrEmpty(ext))
				return String.Empty;
			return ext.Trim(new char[] { '.' });
		}
		/// <summary>
		/// Compared ignoring case, so "A.JS" also counts as a script file.
		/// </summary>
		private bool IsScriptFile(string path) {
			return String.Compare(GetFileExt(path), "js", true) == 0;
		}
		private bool IsAspxFile(string path) {
			return String.Compare(GetFileExt(path), "aspx", true) == 0;
		}
		/// <summary>
		/// A non-script file is searched through its own list of included scripts. A script file
		/// instead uses every other script and ASPX file in the project.
		/// </summary>
		private IElementCollection FindMembersInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, ISourceFile fileNode, string name) {
			SourceFile file = fileNode as SourceFile;
			StringCollection scriptFiles = file.IncludedScriptFiles;
			if(IsScriptFile(fileNode.Name))
				scriptFiles = GetScriptFilesFromProject(project, fileNode.Name);
			return FindElementInScriptFiles(project, cache, scriptFiles, name);
		}
		/// <summary>
		/// Only files of a ProjectElement are gathered. The active file is excluded by an exact
		/// name comparison, so a script does not search itself.
		/// </summary>
		private StringCollection GetScriptFilesFromProject(IProjectElement project, string activeFileName) {
			StringCollection files = new StringCollection();
			ProjectElement projectEl = project as ProjectElement;
			if(projectEl == null)
				return files;
			NodeList all = projectEl.AllFiles;
			if(all == null)
				return files;
			int count = all.Count;
			for(int i = 0; i < count; i++) {
				SourceFile file = all[i] as SourceFile;
				if(file == null) 
					continue;
				string name = file.Name;
				if(name == activeFileName)
					continue;
				if(IsScriptFile(name) || IsAspxFile(name))
					files.Add(name);
			}
			return files;
		}
		/// <summary>
		/// Unlike the other searches, matches from all listed files are merged instead of stopping
		/// at the first. Files with no disk file or cache are skipped. Listed files with no match
		/// give an empty collection, not null.
		/// </summary>
		private IElementCollection FindElementInScriptFiles(IProjectElement project, ProjectSourceModelCache cache, StringCollection scriptFiles, string name) {
			if(scriptFiles == null || scriptFiles.Count == 0)
				return null;
			IElementCollection result = new IElementCollection();
			for(int i = 0; i < scriptFiles.Count; i++) {
				ISourceFile node = project.FindDiskFile(scriptFiles[i]);
				if(node != null) {
					FileReferencesCache fileCache = cache.FileTables[node] as FileReferencesCache;
					if(fileCache != null) {
						IElementCollection results = FindMembers(fileCache.LiteElements, name);
						if(results != null) {
							result.AddRange(results);
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Resolves the base type that the page declares. Its direct members are searched first and
		/// then its whole hierarchy.
		/// </summary>
		private IElementCollection FindMembersInAspxPageBaseType(IElement start, ISourceFile fileNode, string name) {
			if(fileNode == null)
				return null;
			string baseTypeName = fileNode.AspPageBaseType;
			IElement baseType = ResolveType(start, baseTypeName);
			if(baseType == null)
				return null;
			IElementCollection results = FindMembers(baseType, start as IExpression, name);
			if(results != null && results.Count > 0)
				return results;
			return FindMembersInHierarchy(baseType, start as IExpression, name);
		}
		/// <summary>
		/// Only direct members of the XAML base type are searched; its hierarchy is not.
		/// </summary>
		private IElementCollection FindMembersInXamlBaseType(IElement start, ISourceFile fileNode, string name) {
			if(fileNode == null)
				return null;
			string baseTypeName = GetXamlBaseTypeName(fileNode);
			if(String.IsNullOrEmpty(baseTypeName))
				return null;
			IElement baseType = ResolveType(start, baseTypeName);
			if(baseType == null)
				return null;
			return FindMembers(baseType, start as IExpression, name);
		}
		/// <summary>
		/// Returns the value of the first attribute anywhere in the file whose name equals the
		/// qualified class attribute name reported by SourceModelUtils. It gives an empty string
		/// for non-XAML files or when no such attribute exists.
		/// </summary>
		private string GetXamlBaseTypeName(ISourceFile fileNode) {
			if(!SourceModelUtils.IsXamlFile(fileNode))
				return String.Empty;
			SourceFile file = fileNode.ToLanguageElement() as SourceFile;
			if(file == null)
				return String.Empty;
			string xamlClassQualifiedName = SourceModelUtils.GetXamlClassQualifiedName(file);
			if(String.IsNullOrEmpty(xamlClassQualifiedName))
				return String.Empty;
			ElementEnumerable attributes = new ElementEnumerable(file, LanguageElementType.Attr, true);
			foreach(HtmlAttribute attr in attributes) {
				if(attr.Name == xamlClassQualifiedName)
					return attr.Value;
			}
			return String.Empty;
		}
		/// <summary>
		/// Returns the expression that names a method group, or null. In languages with calls that
		/// need no parentheses, only expressions in an address-of context qualify.
		/// </summary>
		private IExpression GetMethodGroupReference(IExpression expression) {
			if(expression == null)
				return null;
			ILanguageService languageService = ParserServices.LanguageService;
			if(languageService.SupportsParenslessCalls() && !(expression is IAddressOfExpression) && !(expression.Parent is IAddressOfExpression)) // Workaround for VB
				return null;
			IExpression methodGroupReference = null;
			IElementReferenceExpression reference = expression as IElementReferenceExpression;
			if(reference != null) {
				IReferenceExpression parentReference = reference.Parent as IReferenceExpression;
				if(parentReference != null) {
					// In x.Y.Z, Y is the source of a longer reference chain, so it does not name a
					// method group.
					if(parentReference.Source == reference) // x.Y.Z - Y is a part of a longer chain
						return null;
				}
			}
			if(reference != null) {
				if(!(reference is IQualifiedElementReferenceExpression)) {// VB Specific workaround
					methodGroupReference = reference;
				} else {
					// A qualified reference whose name is the bare dot is not taken as a method
					// group.
					if(reference.Name != STR_Dot)
						methodGroupReference = reference;
				}
			}
			IAddressOfExpression addressOf = expression as IAddressOfExpression;
			// An address-of expression yields its operand when the expression itself is not a
			// usable reference.
			if(methodGroupReference == null && addressOf != null)
				methodGroupReference = addressOf.Expression;
			return methodGroupReference;
		}
		/// <summary>
		/// False for a null or empty collection, and false as soon as one element is not a method.
		/// </summary>
		private bool IsMethodGroup(IElementCollection elements) {// Method group could consist of methods - not fields, properties, etc.
			if(elements == null || elements.Count == 0)
				return false;
			foreach(IElement element in elements) {
				if(!ElementFilters.IsMethod(element))
					return false;
			}
			return true;
		}
		private IElement FindInParentNamespaces(IElement element) {
			if(element == null)
				return null;
			return FindInParentNamespaces(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// Used when the element has no parent namespace; the project's root namespace supplies the
		/// candidate prefixes.
		/// </summary>
		private IElement FindInRootParentNamespaces(IElement start, string name) {
			if(start == null || name == null || name == String.Empty)
				return null;
			IProjectElement project = GetProject(start);
			if(project == null)
				return null;
			string rootNamespace = project.RootNamespace;
			if(rootNamespace == null)
				return null;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			// The root namespace and then each of its parents is tried as a prefix, for example for
			// "A.B" it tries A.B.name and then A.name.
			string[] ancestors = rootNamespace.Split(CHAR_Dot); 
			for(int i = ancestors.Length; i > 0; i--) {
				string ancestor = String.Join(STR_Dot, ancestors, 0, i);
				// An empty root namespace splits into a single empty segment, which is skipped, so
				// that case returns null.
				if(ancestor == null || ancestor.Length == 0)
					continue;
				string fullName = GetFullName(ancestor, name);
				IElement declaration = FindElementByFullName(project, fullName, isCaseSensitive);
				if(declaration != null)
					return declaration;
			}
			return null;
		}
		/// <summary>
		/// Without a parent namespace, the search falls back to the root namespace. Without a
		/// project, the namespace element is searched and then its parents in the model. With a
		/// project, the search is delegated to the lookup that also considers nested using
		/// directives.
		/// </summary>
		private IElement FindInParentNamespaces(IElement start, string name) {
			if(start == null || name == null || name == String.Empty) 
				return null;
			INamespaceElement elementNamespace = GetParentNamespace(start); 
			if(elementNamespace == null) 
				return FindInRootParentNamespaces(start, name);
			IProjectElement project = GetProject(start);
			if(project == null) {
				bool isCaseSensitive = IsLanguageCaseSensitive(start);
				IElement declaration = LiteModelUtils.FindTypeOrNamespace(elementNamespace, name, true, isCaseSensitive);
				if(declaration != null) 
					return declaration;
				declaration = LiteModelUtils.FindTypeOrNamespaceInParents(elementNamespace, name, isCaseSensitive); 
				if(declaration != null) 
					return declaration; 
				return null;
			}
			return FindInParentNamespacesAndNestedUsings(project, start, name);
		}
	}
}
