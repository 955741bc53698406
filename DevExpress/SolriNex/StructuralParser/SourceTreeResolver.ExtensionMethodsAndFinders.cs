/*
 * Resolves what an expression refers to: methods (including extension methods), prototypes,
 * locals, operator result types and implicit variable references. Method lookup tries ordinary
 * members first and falls back to extension methods. Extension methods are looked up in the
 * namespaces the source file imports, kept only in static or module types, and filtered against
 * the receiver plus the call arguments. Binary operators try a literal-only path, then
 * OperatorResolver, then fixed rules. BeginResolve and EndResolve keep a nesting counter: only the
 * outermost BeginResolve creates the shared caches, and only the last EndResolve clears them, so
 * every BeginResolve needs a matching EndResolve.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Specialized;
using DevExpress.SolriNex.Common;
using DevExpress.DXCore.LiteParser;

namespace DevExpress.SolriNex.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {
        /// <summary>
        /// Walks the namespaces imported by the element's first file, in their stored order, and
        /// asks the project for extension methods matching the signature part. Each batch is then
        /// filtered, and the first namespace that still has a match wins. Example: imports A and B,
        /// where A's candidates all fail the filter and B has one match, returns B's match. Returns
        /// null if the element, project or file is missing, if there are no imports, or if nothing
        /// survives.
        /// </summary>
        private IElementCollection FindExtensionMethodsInReferencedNamespaces(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
            if (element == null)
                return null;
            if (activeProject == null)
                return null;
            ISourceFile sourceFile = element.FirstFile;
            if (activeProject == null || sourceFile == null)
                return null;
            StringCollection namespaces = GetFileImportedNamespaces(activeProject, sourceFile);
            if (namespaces == null || namespaces.Count == 0)
                return null;
            IElementCollection foundMembers = null;
            // The signature is computed once, outside the loop, because it is the same for every
            // namespace.
            string signature = LiteModelUtils.GetSignaturePart(element, false);
            foreach (string importedNamespace in namespaces) {
                foundMembers = activeProject.FindExtensionMethods(importedNamespace, signature, isCaseSensitive);
                if (foundMembers != null && foundMembers.Count > 0) {
                    foundMembers = FilterExtensionMethods(foundMembers, element, arguments);
                    if (foundMembers != null && foundMembers.Count > 0)
                        return foundMembers;
                }
            }
            return null;
        }
        /// <summary>
        /// Always returns a collection, possibly empty, never null. Entries that are not
        /// ITypeElement are skipped. Each type is first mapped to its declaration, and only
        /// declarations that pass CanContainExtensionMethods are searched. Matches from all
        /// qualifying types are concatenated in the input order.
        /// </summary>
        private IElementCollection GetExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
            int count = types.Count;
            IElementCollection result = new IElementCollection();
            for (int i = 0; i < count; i++) {
                ITypeElement type = types[i] as ITypeElement;
                if (type != null) {
                    ITypeElement declaration = GetTypeElementDeclaration(type);
                    if (CanContainExtensionMethods(declaration)) {
                        // The declaration goes through CompleteElementIfNeeded before its members
                        // are searched; keep this call ahead of FindExtensionMethods.
                        CompleteElementIfNeeded(declaration);
                        IElementCollection retrieved = FindExtensionMethods(declaration, element, isCaseSensitive);
                        if (retrieved != null)
                            result.AddRange(retrieved);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the argument list as an extension method sees it: the receiver (the element's
        /// Source) first, then the call arguments. Example: for x.Foo(1, 2), where the element's
        /// Source is x, the result is [x, 1, 2]. Returns null when the element is null or does not
        /// implement IWithSource. A null Source gives only the arguments.
        /// </summary>
        private IExpressionCollection GetExtensionMethodArguments(IElement element, IExpressionCollection arguments) {
            if (element == null)
                return null;
            IWithSource withSource = element as IWithSource;
            if (withSource == null)
                return null;
            IExpression source = withSource.Source;
            LiteExpressionCollection result = new LiteExpressionCollection();
            if (source != null)
                result.Add(source);
            if (arguments != null)
                result.AddRange(arguments);
            return result;
        }
        /// <summary>
        /// Asks the current language service for the element's language ID.
        /// </summary>
        private string GetLanguageID(IElement element) {
            ILanguageService service = ParserServices.LanguageService;
            return service.GetLanguageID(element);
        }
        /// <summary>
        /// Finds the type's members by signature part. If the signature contains a generic name
        /// separator, FindMembers is told it has type arguments. Only IMethodElement members that
        /// report IsExtensionMethod are kept. Returns null when FindMembers returns null, and an
        /// empty collection when members exist but none qualify.
        /// </summary>
        private IElementCollection FindExtensionMethods(ITypeElement type, IElement element, bool isCaseSensitive) {
            if (type == null || element == null)
                return null;
            string signature = LiteModelUtils.GetSignaturePart(element);
            bool hasTypeArguments = LiteModelUtils.HasGenericNameSeparator(signature);
            IElementCollection members = LiteModelUtils.FindMembers(type, signature, isCaseSensitive, hasTypeArguments);
            if (members == null)
                return null;
            IElementCollection result = new IElementCollection();
            // The count is cached in i and j is the index, so the loop bound is read once.
            for (int i = members.Count, j = 0; j < i; j++) {
                IMethodElement method = members[j] as IMethodElement;
                if (method != null && method.IsExtensionMethod())
                    result.Add(method);
            }
            return result;
        }
        /// <summary>
        /// First activates generic candidates against the expression and the receiver-first
        /// argument list. The same receiver-first list is then used by FilterMembers, so the
        /// receiver lines up with the method's first parameter. Returns null for empty input, a
        /// null element, or when nothing remains after either step.
        /// </summary>
        private IElementCollection FilterExtensionMethods(IElementCollection methods, IElement element, IExpressionCollection arguments) {
            if (methods == null || methods.Count == 0 || element == null)
                return null;
            IExpression expression = element as IExpression;
            IExpressionCollection extensionMethodArgs = GetExtensionMethodArguments(element, arguments);
            if (methods != null && methods.Count > 0)
                methods = GenericElementActivator.ActivateGenericElements(this, methods, expression, extensionMethodArgs);
            if (methods != null && methods.Count > 0)
                return FilterMembers(methods, extensionMethodArgs, true, false, true);
            return null;
        }
        /// <summary>
        /// Copies the namespace's types into an element collection, so the collection overload does
        /// the actual search.
        /// </summary>
        private IElementCollection FindExtensionMethods(INamespaceElement nameSpace, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
            if (nameSpace == null)
                return null;
            ITypeElementCollection types = nameSpace.Types;
            IElementCollection result = new IElementCollection();
            result.AddRange(types);
            return FindExtensionMethods(result, element, arguments, isCaseSensitive);
        }
        /// <summary>
        /// Turns an empty result from GetExtensionMethods into null, so callers only need to test
        /// for null or count.
        /// </summary>
        private IElementCollection FindExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
            if (types == null)
                return null;
            IElementCollection retrieved = GetExtensionMethods(types, element, arguments, isCaseSensitive);
            if (retrieved != null && retrieved.Count > 0)
                return retrieved;
            return null;
        }
        /// <summary>
        /// Module elements qualify whatever their modifiers; any other type qualifies only when it
        /// is static. A null type never qualifies.
        /// </summary>
        private bool CanContainExtensionMethods(ITypeElement type) {
            return type != null && (type is IModuleElement || type.IsStatic);
        }
        private IElementCollection FindMethodDeclarationsInBaseTypes(Hashtable types, IExpression element, ITypeElement type, string name, IExpressionCollection arguments, bool filterByArguments, bool canCheckInterfaces) {
            if (type == null || name == null)
                return null;
            ITypeElement[] baseTypes = ResolveBaseTypes(type);
            if (baseTypes == null)
                return null;
            for (int i = baseTypes.Length, j = 0; j < i; j++) {
                ITypeElement baseType = baseTypes[j];
                if (!canCheckInterfaces && baseType is IInterfaceElement)
                    continue;
                // The type is marked visited before its members and bases are searched, so a
                // recursive call that reaches it again skips it.
                if (types.ContainsKey(baseType))
                    continue;
                types.Add(baseType, baseType);
                IElementCollection foundByName = FindMembers(baseType, element, name);
                if (foundByName != null && foundByName.Count > 0) {
                    // Found members are narrowed to declarations before argument filtering, so
                    // FilterMembers sees only implicit-variable members and elements with
                    // parameters.
                    IElementCollection memberElements = GetMemberDeclarationsList(foundByName);
                    IElementCollection filtered = FilterMembers(memberElements, arguments, filterByArguments);
                    if (filtered != null && filtered.Count > 0)
                        return filtered;
                }
                IElementCollection result = FindMethodDeclarationsInBaseTypes(types, element, baseType, name, arguments, filterByArguments, canCheckInterfaces);
                if (result != null && result.Count > 0)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Members found through implicit variables come first, then elements implementing
        /// IWithParameters. The shared added table removes any element already present, so each
        /// declaration appears once and the first occurrence keeps its place.
        /// </summary>
        private IElementCollection GetMemberDeclarationsList(IElementCollection elements) {
            IElementCollection declarations = new IElementCollection();
            Hashtable added = new Hashtable();
            IElementCollection variables = GetMembersFromImplicitVariables(elements);
            if (variables != null)
                AddRange(declarations, added, variables);
            ElementTypeFilter filter = new ElementTypeFilter(typeof(IWithParameters));
            IElementCollection retrieved = filter.Apply(elements);
            AddRange(declarations, added, retrieved);
            return declarations;
        }
        /// <summary>
        /// Runs a new lambda inference for the expression and resolves the inferred lambda type to
        /// an element. ResolveLambdaExpression below returns the raw inference result instead.
        /// </summary>
        private IElement ResolveLambdaType(IAnonymousMethodExpression expression) {
            LambdaExpressionInference result = new LambdaExpressionInference(this);
            LambdaInferenceResult inferenceResult = result.Resolve(expression);
            return ResolveType(inferenceResult.LambdaType);
        }
        private LambdaInferenceResult ResolveLambdaExpression(IAnonymousMethodExpression expression) {
            LambdaExpressionInference inference = new LambdaExpressionInference(this);
            return inference.Resolve(expression);
        }
        /// <summary>
        /// Bitwise AND and OR are excluded first, so they never count as boolean even if their
        /// nodes are relational or logical operation expressions. Otherwise the answer depends only
        /// on the node being a relational or logical operation expression.
        /// </summary>
        private bool IsBooleanBinaryOperatorExpression(IBinaryOperatorExpression expression) {
            if (expression.BinaryOperator == BinaryOperatorType.BitwiseAnd)
                return false;
            if (expression.BinaryOperator == BinaryOperatorType.BitwiseOr)
                return false;
            return expression is IRelationalOperationExpression || expression is ILogicalOperationExpression;
        }
        private bool IsPrimitiveExpression(IExpression expr) {
            return (expr as IPrimitiveExpression != null);
        }
        /// <summary>
        /// Both operands must be IPrimitiveExpression, because they are cast without a check. The
        /// checks run in order: a boolean operator gives Boolean; a string on either side gives
        /// String (so "a" + 1 is String); a char on either side gives Char. Two integer types take
        /// their result type from the language service, or Object if there is no service, and SByte
        /// is reported as Byte. Any other pair returns null so the caller takes its general path.
        /// </summary>
        private IElement ResolvePrimitivesBinaryOperator(IBinaryOperatorExpression expression, IExpression left, IExpression right) {
            if (IsBooleanBinaryOperatorExpression(expression))
                return Resolve(expression, PrimitiveType.Boolean);
            IPrimitiveExpression leftExpr = (IPrimitiveExpression)left;
            IPrimitiveExpression rightExpr = (IPrimitiveExpression)right;
            if (leftExpr.Value is string || rightExpr.Value is string)
                return Resolve(expression, PrimitiveType.String);
            if (leftExpr.Value is char || rightExpr.Value is char)
                return Resolve(expression, PrimitiveType.Char);
            if (PrimitiveTypeUtils.IsIntegerType(leftExpr.PrimitiveType) && PrimitiveTypeUtils.IsIntegerType(rightExpr.PrimitiveType)) {
                PrimitiveType type = PrimitiveType.Object;
                ILanguageService service = ParserServices.LanguageService;
                if (service != null)
                    type = service.GetBinaryOperatorType(leftExpr.PrimitiveType, rightExpr.PrimitiveType);
                if (type == PrimitiveType.SByte)
                    type = PrimitiveType.Byte;
                return Resolve(expression, type);
            }
            return null;
        }
        /// <summary>
        /// The order of the checks matters. Two literals try the primitive path first. Otherwise
        /// both operand types are resolved, and OperatorResolver gets the first chance, so operator
        /// results take priority over the fixed rules below. The fixed rules then handle a nullable
        /// null-coalescing case, boolean operators, enum pairs, and an integer literal mixed with a
        /// non-literal. ChooseAppropriateType handles the rest.
        /// </summary>
        private IElement ResolveBinaryOperatorExpression(IBinaryOperatorExpression expression) {
            if (expression == null)
                return null;
            IExpression left = expression.LeftSide;
            IExpression right = expression.RightSide;
            bool isLeftPrimitive = IsPrimitiveExpression(left);
            bool isRightPrimitive = IsPrimitiveExpression(right);
            if (isLeftPrimitive && isRightPrimitive) {
                IElement primitiveOperatorResult = ResolvePrimitivesBinaryOperator(expression, left, right);
                if (primitiveOperatorResult != null)
                    return primitiveOperatorResult;
            }
            // Each side is resolved through its own Resolve with this resolver, then turned into a
            // type. A missing side gives a null type.
            IElement leftType = left != null ? ResolveElementType(left.Resolve(this)) : null;
            IElement rightType = right != null ? ResolveElementType(right.Resolve(this)) : null;
            // +operator priority
            OperatorResolver operatorResolver = new OperatorResolver(this);
            IElement operatorResult = operatorResolver.ResolveBinaryOperator(expression, leftType, rightType);
            if (operatorResult != null)
                return operatorResult;
            // -operator priority
            ITypeReferenceExpression leftTypeRef = leftType as ITypeReferenceExpression;
            ITypeReferenceExpression rightTypeRef = rightType as ITypeReferenceExpression;
            // For a ?? b where a's type reference is nullable and b's type is not a type
            // reference: if the declaration behind a's type reference is the same element as b's
            // type, that declaration is the result. Example: n ?? 0 with n of a nullable type
            // returns the underlying type when 0 resolves to that same declaration.
            if (leftTypeRef != null && leftTypeRef.IsNullable && expression is INullCoalescingExpression && rightTypeRef == null) {
                IElement firstDeclaration = FindFirstDeclaration(leftTypeRef.Source);
                if (firstDeclaration == rightType)
                    return firstDeclaration;
            }
            if (IsBooleanBinaryOperatorExpression(expression))
                return Resolve(expression, PrimitiveType.Boolean);
            // Two enumeration operands keep the left enum's type.
            if (leftType is IEnumerationElement && rightType is IEnumerationElement)
                return leftType;
            // An integer literal paired with a non-literal takes the other side's type. Example:
            // count + 1 resolves to count's type rather than to the literal's type.
            if (isLeftPrimitive && !isRightPrimitive && rightType != null && PrimitiveTypeUtils.IsIntegerType(((IPrimitiveExpression)left).PrimitiveType)) {
                return rightType;
            }
            if (isRightPrimitive && !isLeftPrimitive && leftType != null && PrimitiveTypeUtils.IsIntegerType(((IPrimitiveExpression)right).PrimitiveType)) {
                return leftType;
            }
            return ChooseAppropriateType(expression, left, right, leftType, rightType);
        }
        /// <summary>
        /// Resolves the whole unary expression, takes that element's type, and hands the type to
        /// OperatorResolver through the overload below.
        /// </summary>
        private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression) {
            IElement resolved = ResolveExpression(expression);
            IElement type = ResolveElementType(resolved);
            return ResolveUnaryOperatorExpression(expression, type);
        }
        private IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression, IElement type) {
            OperatorResolver resolver = new OperatorResolver(this);
            return resolver.ResolveUnaryOperator(expression, type);
        }
        /// <summary>
        /// Changes the result only when the language does not support implicit pointers and the
        /// resolved element is System.String. Projects with native compile options then get a type
        /// reference built from the Char name at the expression. Others get a type reference built
        /// from the resolved string type itself. In every other case, resolved is returned
        /// unchanged.
        /// </summary>
        private IElement ResolveLanguagePointerType(IExpression expression, IElement resolved) {
            IProjectElement project = GetProject(expression);
            ILanguageService service = ParserServices.LanguageService;
            if (!service.SupportsImplicitPointers() && IsSystemString(resolved)) {
                if (project != null && project.HasNativeCompileOptions)
                    return LiteModelUtils.CreateTypeReferenceExpression(expression, STR_Char, true, false);
                else
                    return LiteModelUtils.CreateTypeReferenceExpression(resolved, true);
            }
            return resolved;
        }
        /// <summary>
        /// True only for a local declaration that is both implicit and a returned value. Null and
        /// non-local elements give false.
        /// </summary>
        private bool IsImplicitVariable(IElement element) {
            if (element == null)
                return false;
            ILocalDeclaration local = element as ILocalDeclaration;
            if (local == null)
                return false;
            return local.IsImplicit && local.IsReturnedValue;
        }
        /// <summary>
        /// True only when the language service asks for the check and the target is virtual. target
        /// must not be null.
        /// </summary>
        private bool CheckBaseMemberVirtualModifier(IMemberElement target) {
            ILanguageService service = ParserServices.LanguageService;
            bool checkVirtual = service.CheckBaseMemberVirtualModifier();
            return checkVirtual && target.IsVirtual;
        }
        /// <summary>
        /// Locking on this serializes the counter. Only the step from 0 to 1 builds fresh caches
        /// and resets the active project, so nested BeginResolve calls share one set of caches.
        /// </summary>
        public void BeginResolve() {
            lock (this) {
                _ResolveCounter++;
                if (_ResolveCounter == 1) {
                    _BaseTypesCache = new Hashtable();
                    _ImplicitElements = new Hashtable();
                    _LocalDeclarationCaches = new Hashtable();
                    _DeclarationsCache = new ResolverDeclarationsCache();
                    _ActiveProject = null;
                    // The full-name cache is also replaced inside its own lock,
                    // _FullNameCacheLock, besides the outer lock.
                    lock (_FullNameCacheLock) {
                        _FullNameCache = new Hashtable();
                    }
                }
            }
        }
        /// <summary>
        /// Each call undoes one BeginResolve. Caches are cleared and dropped only when the count
        /// reaches zero. The count is clamped at zero, so an extra EndResolve cannot leave it
        /// negative and make a later BeginResolve skip building the caches. Example: Begin, Begin,
        /// End leaves the count at 1 with caches kept; the next End drops them.
        /// </summary>
        public void EndResolve() {
            lock (this) {
                _ResolveCounter--;
                if (_ResolveCounter <= 0) {
                    _ResolveCounter = 0;
                    _ActiveProject = null;
                    if (_BaseTypesCache != null)
                        _BaseTypesCache.Clear();
                    _BaseTypesCache = null;
                    if (_LocalDeclarationCaches != null)
                        _LocalDeclarationCaches.Clear();
                    _LocalDeclarationCaches = null;
                    if (_DeclarationsCache != null)
                        _DeclarationsCache.Clear();
                    _DeclarationsCache = null;
                    if (_ImplicitElements != null)
                        _ImplicitElements.Clear();
                    _ImplicitElements = null;
                    lock (_FullNameCacheLock) {
                        if (_FullNameCache != null)
                            _FullNameCache.Clear();
                        _FullNameCache = null;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the element's signature part as the name to look up.
        /// </summary>
        public IElement FindTypeOrNamespace(IElement element) {
            if (element == null)
                return null;
            return FindTypeOrNamespace(element, LiteModelUtils.GetSignaturePart(element));
        }
        /// <summary>
        /// A parent type that is a LiteElement or an activated generic is returned as it is.
        /// Otherwise the parent's full name is looked up from the element's position, and the found
        /// type replaces it. If the lookup fails or gives a non-type, the original parent is
        /// returned.
        /// </summary>
        public ITypeElement FindParentType(IElement element) {
            if (element == null)
                return null;
            ITypeElement parentType = GetParentTypeForElement(element);
            if (parentType == null)
                return null;
            if (parentType is LiteElement || parentType.IsActivatedGeneric)
                return parentType;
            ITypeElement result = FindElementByFullName(element, parentType.FullName) as ITypeElement;
            if (result == null)
                return parentType;
            return result;
        }
        /// <summary>
        /// Takes the first entry of FindPrototypes. The result is null when there is none, or when
        /// that entry is not a field.
        /// </summary>
        public IFieldElement FindPrototype(IBaseVariable variable) {
            if (variable == null)
                return null;
            IBaseVariable[] prototypes = FindPrototypes(variable);
            if (prototypes == null || prototypes.Length == 0)
                return null;
            return prototypes[0] as IFieldElement;
        }
        /// <summary>
        /// With a name qualifier, the qualifier is resolved and its children are searched by the
        /// variable's signature part, and every match is returned as a field. Without a qualifier,
        /// only field variables are handled: the namespace chain is searched through
        /// FindMemberPrototypesInProject. In that converted array, members that are not fields
        /// become null entries.
        /// </summary>
        public IFieldElement[] FindPrototypes(IBaseVariable variable) {
            if (variable == null)
                return null;
            if (variable.NameQualifier != null) {
                IElement type = FindFirstDeclaration(variable.NameQualifier);
                if (type == null)
                    return null;
                string signature = LiteModelUtils.GetSignaturePart(variable, true, false);
                IElementCollection found = LiteModelUtils.FindElements(type.Children, signature);
                if (found == null || found.Count == 0)
                    return null;
                return (IFieldElement[])found.ToArray(typeof(IFieldElement));
            }
            IFieldElement element = variable as IFieldElement;
            if (element == null)
                return null;
            IMemberElement[] prototypes = FindMemberPrototypesInProject(element);
            if (prototypes != null)
                return Array.ConvertAll(prototypes, new Converter<IMemberElement, IFieldElement>(delegate(IMemberElement input) {
                    return input as IFieldElement;
                }));
            return null;
        }
        /// <summary>
        /// Property accessors are already their own prototypes and are returned directly. Otherwise
        /// the name qualifier must resolve to a property. The name is compared to "get"
        /// case-sensitively, so only exactly "get" yields GetMethod; any other name yields
        /// SetMethod.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IElement FindAccessorPrototype(IMethodElement method) {
            if (method == null)
                return null;
            if (method.ElementType == LanguageElementType.PropertyAccessorGet || method.ElementType == LanguageElementType.PropertyAccessorSet)
                return (IMethodPrototypeElement)method;
            if (method.NameQualifier == null)
                return null;
            IElement parent = FindFirstDeclaration(method.NameQualifier);
            if (parent == null || !(parent is IPropertyElement))
                return null;
            IPropertyElement property = (IPropertyElement)parent;
            if (string.Compare(method.Name, "get", false) == 0)
                return property.GetMethod;
            else
                return property.SetMethod;
        }
        /// <summary>
        /// Out of all prototypes found for the method, returns the one picked by
        /// FindMostCompletePrototype.
        /// </summary>
        public IMethodPrototypeElement FindPrototype(IMethodElement method) {
            IMethodPrototypeElement[] prototypes = FindPrototypes(method);
            return FindMostCompletePrototype(prototypes);
        }
        /// <summary>
        /// Sorts the caller's array in place with OptionalParametersCountComparer.Default and
        /// returns the last entry, which is the greatest under that comparer. Null or empty input
        /// gives null.
        /// </summary>
        private IMethodPrototypeElement FindMostCompletePrototype(IMethodPrototypeElement[] prototypes) {
            if (prototypes == null || prototypes.Length == 0)
                return null;
            int prototypesCount = prototypes.Length;
            Array.Sort(prototypes, OptionalParametersCountComparer.Default);
            return prototypes[prototypesCount - 1];
        }
        /// <summary>
        /// A null method gives an empty array, while the other failures give null. With a
        /// qualifier, the qualifier's children are matched by signature, narrowed to methods, and
        /// the best one is chosen by FindMatchingMember. The result is a one-element array whose
        /// entry may be null. A method declared directly in a type is its own prototype only if it
        /// is an IMethodPrototypeElement. Anything else is searched for through the namespace
        /// chain.
        /// </summary>
        public IMethodPrototypeElement[] FindPrototypes(IMethodElement method) {
            if (method == null)
                return new IMethodPrototypeElement[0];
            if (method.NameQualifier != null) {
                IElement parent = FindFirstDeclaration(method.NameQualifier);
                if (parent == null)
                    return null;
                IElementCollection children = LiteModelUtils.FindElements(parent.Children, LiteModelUtils.GetSignaturePart(method, true, false));
                if (children == null || children.Count == 0)
                    return null;
                ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Method);
                children = filter.Apply(children);
                IMethodPrototypeElement result = FindMatchingMember(children, method) as IMethodPrototypeElement;
                return new IMethodPrototypeElement[] { result };
            }
            if (method.Parent is ITypeElement) {
                if (method is IMethodPrototypeElement)
                    return new IMethodPrototypeElement[] { (IMethodPrototypeElement)method };
                return null;
            }
            IMemberElement[] prototypes = FindMemberPrototypesInProject(method);
            if (prototypes != null)
                return Array.ConvertAll(prototypes, new Converter<IMemberElement, IMethodPrototypeElement>(delegate(IMemberElement input) {
                    return input as IMethodPrototypeElement;
                }));
            return null;
        }
        /// <summary>
        /// Searches outward in three steps: the current namespace, then the parent namespaces, then
        /// the default namespace. The first step that finds anything wins, and null means none did.
        /// </summary>
        private IMemberElement[] FindMemberPrototypesInProject(IMemberElement member) {
            IMemberElement[] result = FindPrototypesInCurrentNamespace(member);
            if (result != null && result.Length > 0)
                return result;
            result = FindPrototypesInParentNamespaces(member);
            if (result != null && result.Length > 0)
                return result;
            result = FindPrototypesInDefaultNamespace(member);
            if (result != null && result.Length > 0)
                return result;
            return null;
        }
        /// <summary>
        /// The reference must resolve, by its signature part, to a variable declaration statement.
        /// That declaration must be valid at the reference's position and be both implicit and a
        /// returned value.
        /// </summary>
        public bool IsImplicitVariableReference(IElement reference) {
            if (reference == null)
                return false;
            IElement local = FindLocalDeclaration(reference, LiteModelUtils.GetSignaturePart(reference));
            if (local == null)
                return false;
            if (!(local is IVariableDeclarationStatement))
                return false;
            IVariableDeclarationStatement variableDeclaration = (IVariableDeclarationStatement)local;
            if (!DeclarationTester.IsSuitableForLocalReference(variableDeclaration, reference))
                return false;
            return variableDeclaration.IsImplicit && variableDeclaration.IsReturnedValue;
        }
        /// <summary>
        /// True if the expression is the left side of either an attribute assignment or an
        /// attribute initializer.
        /// </summary>
        public bool IsAttributeMemberAssignment(IExpression expression) {
            return IsAttributeAssignmentLeft(expression) || IsAttributeInitializerLeft(expression);
        }
        /// <summary>
        /// A null collection gives Empty, and a null method returns the input unfiltered. The
        /// method is mapped to its snapshot-structure element before being compared with each
        /// element's ParentMethod. Only references inside that method that point at implicit
        /// variables are kept, and null entries are dropped.
        /// </summary>
        public IElementCollection GetImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
            if (elements == null)
                return IElementCollection.Empty;
            if (method == null)
                return elements;
            IElement snapshotMethod = LiteModelUtils.FindElementInSnapshotStructure(method);
            IElementCollection result = new IElementCollection();
            for (int i = elements.Count, j = 0; j < i; j++) {
                IElement element = elements[j];
                if (element != null && LiteModelUtils.DeclarationsMatch(this, element.ParentMethod, snapshotMethod) && IsImplicitVariableReference(element))
                    result.Add(element);
            }
            return result;
        }
        /// <summary>
        /// The complement of GetImplicitVariableReferences. It keeps non-null elements that are
        /// outside the method or do not point at implicit variables. Here the method is compared as
        /// given, without a snapshot lookup.
        /// </summary>
        public IElementCollection GetNotImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
            if (elements == null)
                return IElementCollection.Empty;
            if (method == null)
                return elements;
            IElementCollection result = new IElementCollection();
            for (int i = elements.Count, j = 0; j < i; j++) {
                IElement element = elements[j];
                if (element != null) {
                    if (!LiteModelUtils.DeclarationsMatch(this, element.ParentMethod, method) || !IsImplicitVariableReference(element))
                        result.Add(element);
                }
            }
            return result;
        }
        /// <summary>
        /// _ElementBeingResolved guards against re-entry. If resolving an element leads back here
        /// for the same element, the inner call returns null instead of recursing again. The
        /// finally block clears the field even if resolution throws.
        /// </summary>
        public IElement FindFirstElementDeclaration(IElement element) {
            if (_ElementBeingResolved == element)
                return null;
            _ElementBeingResolved = element;
            try {
                IElementCollection declarations = FindElementDeclarations(element);
                if (declarations == null || declarations.Count == 0)
                    return null;
                return declarations[0];
            } finally {
                _ElementBeingResolved = null;
            }
        }
        /// <summary>
        /// Dispatches on the element's kind. Call statements go through their method reference; if
        /// there is none, they go through the delegate being invoked. Object creations try
        /// constructors and fall back to the created type's declaration. Other expressions use
        /// FindDeclarationForExpression, and attributes use FindDeclaration. Any other element is
        /// returned as itself if it is a valid declaration, otherwise an empty collection.
        /// </summary>
        public IElementCollection FindElementDeclarations(IElement element) {
            if (element is IMethodCallStatement) {
                IMethodCallStatement call = element as IMethodCallStatement;
                if (call.Source is IMethodReferenceExpression) {
                    IExpressionCollection arguments = call.Arguments;
                    return FindMethodDeclarations((IMethodReferenceExpression)call.Source, arguments);
                } else {
                    if (call.Source != null) {
                        IElement delegateResult = ResolveDelegateMethodCallType(call.Source);
                        if (delegateResult != null)
                            return new IElementCollection() { delegateResult };
                    }
                }
            }
            // A method reference first tries method declarations, with arguments from
            // GetArguments. The general expression lookup is used only when it gives exactly one
            // type, constructor, property or event. Anything else is null, so no other member
            // kinds get through.
            if (element is IMethodReferenceExpression) {
                IExpressionCollection arguments = GetArguments((IMethodReferenceExpression)element);
                IElementCollection result = FindMethodDeclarations((IMethodReferenceExpression)element, arguments);
                if (result != null && result.Count > 0)
                    return result;
                result = FindDeclarationForExpression((IExpression)element);
                if (result != null && result.Count == 1) {
                    IElement single = result[0];
                    if (single is ITypeElement || ElementFilters.IsConstructor(single))
                        return result;
                    if (single is IPropertyElement)
                        return result;
                    if (single is IEventElement)
                        return result;
                }
                return null;
            }
            if (element is IConstructorInitializerElement) {
                IConstructorInitializerElement initializer = (IConstructorInitializerElement)element;
                return FindConstructors(initializer, initializer.Arguments);
            }
            if (element is IObjectCreationExpression) {
                IObjectCreationExpression initializer = (IObjectCreationExpression)element;
                IElementCollection result = FindConstructors(initializer, initializer.Arguments);
                if (result != null && result.Count > 0)
                    return result;
                return FindDeclaration(initializer.ObjectType);
            }
            if (element is IExpression) {
                IExpression expression = (IExpression)element;
                return FindDeclarationForExpression(expression);
            }
            if (element is IAttributeElement) {
                return FindDeclaration(element);
            }
            IElementCollection retrieved = new IElementCollection();
            if (DeclarationTester.DeclarationIsValid(element))
                retrieved.Add(element);
            return retrieved;
        }
        /// <summary>
        /// The match must be an ILocalDeclaration that is valid at the referencing position;
        /// otherwise the result is null.
        /// </summary>
        public IElement FindLocalDeclaration(IElement element) {
            if (element == null)
                return null;
            IElement result = FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
            if (!(result is ILocalDeclaration))
                return null;
            ILocalDeclaration resultLocaldeclaration = (ILocalDeclaration)result;
            if (!DeclarationTester.IsSuitableForLocalReference(resultLocaldeclaration, element))
                return null;
            return resultLocaldeclaration;
        }
        /// <summary>
        /// True when start lies inside the translated expression of its enclosing query expression.
        /// False when there is no query or the query has no translation.
        /// </summary>
        private bool IsInsideQueryTranslation(IElement start) {
            IQueryExpression queryExpression = start.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
            if (queryExpression == null)
                return false;
            IExpression translation = queryExpression.Translation;
            if (translation == null)
                return false;
            return start.IsParentedBy(translation);
        }
        private bool IsInsideLambdaExpression(IElement start) {
            ILambdaExpression lambdaExpression = start.GetParent(LanguageElementType.LambdaExpression) as ILambdaExpression;
            return lambdaExpression != null;
        }
        /// <summary>
        /// A null start may use the cache. C++ code, positions inside a query translation, and
        /// positions inside a lambda always bypass the cache and use the direct search.
        /// </summary>
        private bool CanUseLocalsCache(IElement start) {
            if (start == null)
                return true;
            ILanguageService service = ParserServices.LanguageService;
            if (service.IsCPlusPlus)
                return false;
            if (IsInsideQueryTranslation(start))
                return false;
            if (IsInsideLambdaExpression(start))
                return false;
            return true;
        }
        /// <summary>
        /// The sibling helper comes from the resolving cache when one is available, and is passed
        /// to the direct search. Without a local declaration cache, only the direct search runs.
        /// </summary>
        public IElement FindLocalDeclaration(IElement start, string name) {
            LocalDeclarationCache cache = GetLocalDeclarationCache(start);
            SiblingHelper siblingHelper = null;
            IResolvingCache providerCache = GetResolvingCache();
            if (providerCache != null)
                siblingHelper = providerCache.GetSiblingHelper(start);
            if (cache == null)
                return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
            if (CanUseLocalsCache(start)) {
                // A hit from the cache is returned right away. A miss falls through to the direct
                // search, so a cache miss alone never produces null.
                IElement result = cache.FindDeclaration(start, name);
                if (result != null)
                    return result;
            }
            return LiteModelUtils.FindLocalDeclaration(start, name, siblingHelper);
        }
        public IElement FindFieldDeclaration(IElement element) {
            return LiteModelUtils.FindFieldDeclaration(element);
        }
        /// <summary>
        /// The overload chain defaults filterByArguments to true and discards the source type.
        /// </summary>
        public IElementCollection FindDeclarationForExpression(IExpression expression) {
            IElement sourceType;
            return FindDeclarationForExpression(expression, out sourceType);
        }
        public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments) {
            IElement sourceType;
            return FindDeclarationForExpression(expression, filterByArguments, out sourceType);
        }
        public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType) {
            return FindDeclarationForExpression(expression, true, out sourceType);
        }

        /// <summary>
        /// Dispatches on the expression's kind. Reference expressions use qualified lookup and fall
        /// back to extension methods with an empty argument list. That fallback applies to method
        /// references, and to element references only when a source type was found. this and base
        /// give a collection holding their target, or an empty one. Indexers give their
        /// declaration, or an empty collection. Kinds not listed go to qualified lookup.
        /// </summary>
        public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType) {
            sourceType = null;
            IElementCollection retrieved = new IElementCollection();
            if (expression is IElementReferenceExpression || expression is IMethodReferenceExpression || expression is ITypeReferenceExpression) {
                IElementCollection members = FindDeclarationForQualifiedExpression(expression, out sourceType);
                if (members != null && members.Count > 0)
                    return members;
                if (expression is IMethodReferenceExpression || (expression is IElementReferenceExpression && sourceType != null)) {
                    IExpressionCollection arguments = new LiteExpressionCollection();
                    members = FindExtensionMethodDeclarations(expression, arguments);
                    if (members != null && members.Count > 0)
                        return members;
                }
            } else if (expression is IThisReferenceExpression || expression is IBaseReferenceExpression) {
                IElement thisReference = FindThisOrBaseReference(expression);
                retrieved = new IElementCollection();
                if (thisReference != null)
                    retrieved.Add(thisReference);
                return retrieved;
            } else if (expression is IMethodCallExpression) {
                IMethodCallExpression call = (IMethodCallExpression)expression;
                IMethodReferenceExpression methodExpression = call.Source as IMethodReferenceExpression;
                if (methodExpression == null)
                    return retrieved;
                IElementCollection methods = FindMethodDeclarations(methodExpression, call.Arguments, false, filterByArguments);
                if (methods != null && methods.Count > 0)
                    return methods;
                // if there are no matching methods we should return declaration
                return FindDeclarationForQualifiedExpression(methodExpression, out sourceType);
            } else if (expression is IIndexerExpression) {
                IIndexerExpression indexer = (IIndexerExpression)expression;
                IElement indexerDeclaration = FindIndexerDeclaration(indexer);
                if (indexerDeclaration != null)
                    retrieved.Add(indexerDeclaration);
                return retrieved;
            } else if (expression is IMemberInitializerExpression) {
                IObjectCreationExpression creation = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
                if (creation == null)
                    return null;
                IElement creationType = Resolve(creation);
                if (creationType == null)
                    return null;
                string signature = LiteModelUtils.GetSignaturePart(expression);
                return FindDeclarationsInContext(creationType, expression, signature);
            }
            return FindDeclarationForQualifiedExpression(expression, out sourceType);
        }
        /// <summary>
        /// Null gives Empty. Any other element gives a collection holding only that element,
        /// whether or not a project is found.
        /// </summary>
        public IElementCollection FindAllPartialDeclarations(IElement element) {
            if (element == null)
                return IElementCollection.Empty;
            // get bcz assembly containing element
            IElementCollection result = new IElementCollection();
            IProjectElement assembly = GetProject(element);
            if (assembly == null) {
                result.Add(element);
                return result;
            }
            result.Add(element);
            return result;
        }
        /// <summary>
        /// The first entry from the default FindDeclarationForExpression, or null if nothing is
        /// found.
        /// </summary>
        public IElement FindFirstDeclaration(IExpression expression) {
            IElementCollection retrieved = FindDeclarationForExpression(expression);
            if (retrieved == null || retrieved.Count == 0)
                return null;
            return retrieved[0];
        }
        /// <summary>
        /// The overloads default searchOnlyInCurrentClass to false and filterByArguments to true.
        /// The overload without arguments passes null arguments and turns filtering off.
        /// </summary>
        public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments) {
            return FindMethodDeclarations(element, arguments, false);
        }
        public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
            return FindMethodDeclarations((IExpression)element, arguments, searchOnlyInCurrentClass);
        }
        public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
            return FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
        }
        public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass) {
            return FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
        }

        /// <summary>
        /// Appends only elements not yet recorded in keys, and records each one it adds. Because
        /// keys can be shared across calls, duplicates are dropped both within elements and across
        /// earlier batches. Any null input makes the call do nothing.
        /// </summary>
        private void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements) {
            if (coll == null || keys == null || elements == null)
                return;
            for (int i = elements.Count, j = 0; j < i; j++) {
                IElement declaration = elements[j];
                if (!keys.ContainsKey(declaration)) {
                    keys.Add(declaration, null);
                    coll.Add(declaration);
                }
            }
        }
        /// <summary>
        /// Ordinary member lookup runs first, and extension methods are searched only when it finds
        /// nothing. So an instance method with a fitting signature hides an extension method with
        /// the same name.
        /// </summary>
        public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments) {
            if (element == null)
                return null;
            IElementCollection result = FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
            if (result != null && result.Count > 0)
                return result;
            return FindExtensionMethodDeclarations(element, arguments);
        }
        /// <summary>
        /// Finds every declaration of the expression, then passes them through the collection
        /// overload below.
        /// </summary>
        public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments) {
            if (element == null)
                return null;
            IElementCollection declarations = FindDeclarationForExpression(element);
            return FindMethodOrDelegateDeclarations(declarations, arguments);
        }
        /// <summary>
        /// Changes the given collection in place. Method elements stay as they are. Any other
        /// element whose type resolves to a delegate is replaced by that delegate element. Example:
        /// a field of a delegate type becomes the delegate type itself, so FilterMembers checks the
        /// arguments against the delegate rather than the field. Empty input gives null.
        /// </summary>
        public IElementCollection FindMethodOrDelegateDeclarations(IElementCollection elements, IExpressionCollection arguments) {
            if (elements == null)
                return null;
            IElementCollection targetCollection = elements;
            if (targetCollection == null || targetCollection.Count == 0)
                return null;
            for (int i = 0; i < targetCollection.Count; i++) {
                IElement element = targetCollection[i];
                if (element is IMethodElement)
                    continue;
                IElement resolvedType = ResolveElementType(element);
                if (resolvedType != null && resolvedType is IDelegateElement)
                    targetCollection[i] = resolvedType;
            }
            return FilterMembers(targetCollection, arguments);
        }
    }
}
