/*
 * Works out which element or type each kind of source expression stands for, and caches those
 * results. Overloads cover operators, typeof, sizeof, method calls, member access inside object
 * initializers or With blocks, and XML literals. Most of them end by calling ResolveExpression,
 * the central entry point. ResolveExpression runs the expression's own Resolve(this) behind a
 * resolving cache, keyed by the expression or by a metadata signature. It stores a null
 * placeholder before resolving, so a re-entrant lookup of the same expression gets null instead of
 * recursing, and ResolveMethodGroup does the same for method groups. Nested caches keep
 * declarations per scope and local declarations per name, and static helpers build names, test
 * visibility and choose search order.
 */
using System.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser {
    public partial class SourceTreeResolver : ISourceTreeResolver {
        #region Resolvers
        /// <summary>
        /// A typeof-is test always yields bool, whatever its operands are, by passing to the
        /// primitive-type overload; only a null expression yields null.
        /// </summary>
        public IElement Resolve(ITypeOfIsExpression expression) {
            if(expression == null)
                return null;
            return Resolve(expression, PrimitiveType.Bool);
        }
        /// <summary>
        /// sizeof always yields int through the primitive-type overload, whatever type it measures.
        /// </summary>
        public IElement Resolve(ISizeOfExpression expression) {
            if(expression == null)
                return null;
            return Resolve(expression, PrimitiveType.Int);
        }
        /// <summary>
        /// Resolves the operand first and unwraps it with ResolveElementType; a null expression or
        /// operand yields null.
        /// </summary>
        public IElement Resolve(IUnaryOperatorExpression expression) {
            if(expression == null)
                return null;
            IExpression subExpression = expression.Expression;
            if(subExpression == null)
                return null;
            IElement elementType = ResolveExpression(subExpression);
            elementType = ResolveElementType(elementType);
            // A non-null result from ResolveUnaryOperatorExpression replaces the operand type;
            // otherwise the operand type is used unchanged.
            IElement result = ResolveUnaryOperatorExpression(expression, elementType);
            if(result != null)
                elementType = result;
            ITypeReferenceExpression typeRef = elementType as ITypeReferenceExpression;
            // For a complex pointer, every unary operator except increment and decrement turns the
            // result into the pointer's resolved BaseType.
            if(typeRef != null && (IsComplexPointer(typeRef) && !(expression is IUnaryIncrementExpression) && !(expression is IUnaryDecrementExpression)))
                elementType = ResolveType(typeRef.BaseType);
            // Increment and decrement keep the operand's own type (a pointer stays a pointer) and
            // skip ChooseAppropriateType.
            if(expression is IUnaryIncrementExpression || expression is IUnaryDecrementExpression)
                return elementType;
            return ChooseAppropriateType(expression, elementType);
        }
        /// <summary>
        /// ResolveBinaryOperatorExpression picks the operator's result type, and
        /// ResolveLanguagePointerType then post-processes it with the expression.
        /// </summary>
        public IElement Resolve(IBinaryOperatorExpression expression) {
            if(expression == null)
                return null;
            IElement type = ResolveBinaryOperatorExpression(expression);
            return ResolveLanguagePointerType(expression, type);
        }
        /// <summary>
        /// typeof always resolves to the core System.Type element.
        /// </summary>
        public IElement Resolve(ITypeOfExpression expression) {
            if(expression == null)
                return null;
            return ResolveCoreType(expression,"System.Type");
        }
        /// <summary>
        /// Without a source, the reference is looked up by its signature part in its own scope;
        /// with a source, the first declaration found is used and reduced to its element type.
        /// </summary>
        public IElement Resolve(IMethodReferenceExpression expression) {
            if(expression == null)
                return null;
            IExpression source = expression.Source;
            if (source == null) {
                return ResolveFirst(expression, LiteModelUtils.GetSignaturePart(expression));
            }
            IElement firstDeclaration = FindFirstDeclaration(expression);
            return ResolveElementType(firstDeclaration);
        }
        /// <summary>
        /// Checks indexing forms first, then chooses a method or delegate overload, then extension
        /// methods, then a type-cast form. Returns null when the call has no source.
        /// </summary>
        public IElement Resolve(IMethodCallExpression expression) {
            if(expression == null)
                return null;
            IExpression source = expression.Source;
            if(source == null)
                return null;
            
            IElement owner = null;
            IExpressionCollection parameters = expression.Arguments;
            IElementCollection declarations = null;
            // For reference sources, call syntax on a declaration that is neither a method nor an
            // implicit variable is treated as indexing. The order is indexed property, indexer on
            // the property's type, indexer on the element type, then array element.
            if(source is IMethodReferenceExpression || source is IElementReferenceExpression) {
                declarations = FindDeclarationForExpression(source, out owner);
                if (declarations != null && declarations.Count > 0) {
                    IElement firstDeclaration = declarations[0];
                    if (firstDeclaration != null && !(firstDeclaration is IMethodElement) && !this.IsImplicitVariable(firstDeclaration)) {
                        IElement indexer = null;
                        IPropertyElement property = firstDeclaration as IPropertyElement;
                        if (property != null) {
                            // An indexed property answers directly with its own element type,
                            // without looking at the arguments.
                            if (property.IsIndexed)
                                return ResolveElementType(property);
                            ITypeReferenceExpression propTypeRef = property.Type;
                            if (propTypeRef != null) {
                                // The property's declared type is resolved to a type element and
                                // searched for an indexer that matches the call arguments.
                                ITypeElement propType = propTypeRef.Resolve(this) as ITypeElement;
                                indexer = FindIndexer(propType, expression.Arguments);
                                if (indexer != null)
                                    return ResolveElementType(indexer);
                            }
                        }
                        IElement elementType = ResolveElementType(firstDeclaration);
                        if (elementType is ITypeElement) {
                            indexer = FindIndexer(elementType as ITypeElement, expression.Arguments);
                            if (indexer != null)
                                return ResolveElementType(indexer);
                        }
                        // An array-typed declaration yields its element type, e.g. a field of type
                        // int[] called with (0) resolves to int.
                        ITypeReferenceExpression arrayTypeRef = elementType as ITypeReferenceExpression;
                        if (arrayTypeRef != null && arrayTypeRef.IsArrayType)
                            return ResolveType(arrayTypeRef.BaseType);
                        ITypeElement type = elementType as ITypeElement;
                        if (type != null) {
                            indexer = FindIndexer(type, expression.Arguments);
                            if (indexer != null)
                                return ResolveElementType(indexer);
                        }
                    }
                }
            }
            else {
                // Any other source, such as a call on another call's result, is resolved as an
                // expression first; if that fails the whole call yields null.
                IElement sourceElement = ResolveExpression(source);
                if(sourceElement == null)
                    return null;
                if(sourceElement is ITypeReferenceExpression) {
                    ITypeReferenceExpression sourceTypeReference = (ITypeReferenceExpression)sourceElement;
                    // A type reference with an element type yields its resolved BaseType, e.g.
                    // int[] gives int; otherwise the type reference is resolved to its declaration
                    // and processing continues.
                    if (sourceTypeReference.HasElementType && sourceTypeReference.BaseType != null) {
                        ITypeReferenceExpression subTypeReference = sourceTypeReference.BaseType;
                        return ResolveExpression(subTypeReference);
                    }
                    else
                        sourceElement = ResolveExpression(sourceTypeReference);
                }
                // Invoking a delegate-typed source yields the delegate's resolved Type when that
                // resolves; otherwise an indexer on the source type is tried.
                IDelegateElement sourceDelegate = sourceElement as IDelegateElement;
                if (sourceDelegate != null) {
                    IElement delegateType = ResolveType(sourceDelegate.Type);
                    if (delegateType != null)
                        return delegateType;
                }
                IElement indexerProperty = FindIndexer(sourceElement as ITypeElement, parameters);
                if (indexerProperty != null)
                    return ResolveElementType(indexerProperty);
            }
            IElement varElement = null;
            // Narrows the declarations to methods or delegates that fit the arguments; on the
            // non-reference path declarations is still null here.
            declarations = FindMethodOrDelegateDeclarations(declarations, parameters);
            if(declarations == null || declarations.Count == 0) {
                // Extension methods are searched only when ordinary lookup found nothing and an
                // owner was reported, which happens only on the reference-source path.
                if(owner != null)
                    declarations = FindExtensionMethodDeclarations(source as IMethodReferenceExpression, expression.Arguments);
            }
            if(declarations != null && declarations.Count > 0)
                varElement = declarations[0];
            // A delegate declaration is resolved through ResolveElementTypeInternal instead of
            // ResolveElementType.
            if(varElement is IDelegateElement)
                return ResolveElementTypeInternal(varElement);
            // With no declaration at all, ResolveMethodCallTypeCast gets a chance to treat the
            // call as a type cast before the null element is passed to ResolveElementType.
            if (varElement == null) {
                IElement methodCast = ResolveMethodCallTypeCast(expression);
                if (methodCast != null)
                    return methodCast;
            }
            return ResolveElementType(varElement);
        }
        /// <summary>
        /// An is-not test always yields bool through the primitive-type overload.
        /// </summary>
        public IElement Resolve(IIsNotExpression expression) {
            if (expression == null)
                return null;
            return Resolve(expression, PrimitiveType.Bool);
        }
        /// <summary>
        /// Walks up from the element's parent, not the element itself, to the nearest IStatement;
        /// returns null when no ancestor is a statement.
        /// </summary>
        IElement GetParentStatement(IElement element) {
            if (element == null)
                return null;
            IElement parentElement = element.Parent;
            while (parentElement != null && !(parentElement is IStatement)) {
                parentElement = parentElement.Parent;
            }
            return parentElement;
        }
        /// <summary>
        /// Statements, variables, anonymous methods and members are the boundaries beyond which an
        /// object initializer is no longer the context.
        /// </summary>
        static bool IsCodeBlockElement(IElement element) {
            if (element == null)
                return false;
            return
                (element is IStatement) ||
                (element is IBaseVariable) ||
                (element is IAnonymousMethodExpression) ||
                (element is IMemberElement)
                ;
        }
        /// <summary>
        /// Climbs the parents to the nearest object initializer but gives up at the first
        /// code-block element, so a member access inside a lambda within an initializer does not
        /// see that initializer.
        /// </summary>
        static IObjectInitializerExpression GetParentObjectInitializerExpression(IExpression expression) {
            if (expression == null)
                return null;
            IElement prev = expression;
            IElement parent = prev.Parent;
            while (parent != null) {
                if (IsCodeBlockElement(parent))
                    return null;
                if (parent is IObjectInitializerExpression)
                    return (IObjectInitializerExpression)parent;
                prev = parent;
                parent = prev.Parent;
            }
            return null;
        }
        /// <summary>
        /// Leading-dot member access takes its type from one of two contexts: an enclosing object
        /// initializer or an enclosing With statement. Returns null when neither applies.
        /// </summary>
        public IElement Resolve(IMemberAccessExpression expression) {
            if(expression == null)
                return null;
            // Inside an initializer of a new T { ... } expression, the access resolves to the
            // created type T.
            IObjectInitializerExpression creatorInitializer = GetParentObjectInitializerExpression(expression);
            if (creatorInitializer != null) {
                IObjectCreationExpression objectCreation = creatorInitializer.Parent as IObjectCreationExpression;
                if (objectCreation != null && objectCreation.ObjectType != null) {
                    ITypeReferenceExpression objectType = objectCreation.ObjectType;
                    return ResolveExpression(objectType);
                }
            }
            IElement enclosingWith = expression.ParentWith;
            if(enclosingWith == null)
                return null;
            if(!(enclosingWith is IWithStatement))
                return null;
            IWithStatement withStatement = (IWithStatement)enclosingWith;
            IExpression expr = withStatement.Expression;
            if(expr == null)
                return null;
            // When the access sits inside the With statement's own expression, it refers to the
            // outer With, so the search moves to the enclosing With statement.
            if(expression.IsParentedBy(expr))
                withStatement = withStatement.GetParent(LanguageElementType.With) as IWithStatement;
            if(withStatement == null)
                return null;
            expr = withStatement.Expression;
            if(expr == null)
                return null;
            return  ResolveExpression(expr);
        }
        /// <summary>
        /// A query resolves through its translated form; a translation that is itself still a query
        /// expression is not resolved further and yields null.
        /// </summary>
        public IElement Resolve(IQueryExpression expression) {
            if(expression == null)
                return null;
            IExpression translation = expression.Translation;
            if(translation == null)
                return null;
            if(translation is IQueryExpressionBase)
                return null;
            return ResolveExpression(translation);
        }
        /// <summary>
        /// A member initializer takes the element type of the first declaration found for it, or
        /// null when there is none.
        /// </summary>
        public IElement Resolve(IMemberInitializerExpression expression) {
            if(expression == null)
                return null;
            IElementCollection declarations = FindDeclarationForExpression(expression);
            if(declarations == null || declarations.Count == 0)
                return null;
            IElement element = declarations[0];
            return  ResolveElementType(element);
        }
        /// <summary>
        /// An XML node literal always resolves to the XElement type.
        /// </summary>
        public IElement Resolve(IXmlNode expression) {
            if (expression == null)
                return null;
            return ResolveSystemXElement(expression);
        }
        /// <summary>
        /// An XML literal whose first child is a processing instruction is a document and resolves
        /// to XDocument; any other literal resolves to XElement.
        /// </summary>
        public IElement Resolve(IXmlExpression expression) {
            if (expression == null)
                return null;
            IElementCollection children = expression.Children;
            if (children != null && children.Count > 0) {
                XmlProcessingInstruction instr = children[0] as XmlProcessingInstruction;
                if (instr != null)
                    return ResolveSystemXDocument(expression);
            }
            return ResolveSystemXElement(expression);
        }
        /// <summary>
        /// An XML element reference resolves to an enumerable of XElement.
        /// </summary>
        public IElement Resolve(IXmlElementReferenceExpression expression) {
            if (expression == null)
                return null;
            return ResolveSystemIEnumerableOfXElement(expression);
        }
        /// <summary>
        /// An XML attribute reference resolves to string.
        /// </summary>
        public IElement Resolve(IXmlAttributeReferenceExpression expression) {
            if (expression == null)
                return null;
            return ResolveSystemString(expression);
        }
        /// <summary>
        /// A GetXmlNamespace operator resolves to XNamespace.
        /// </summary>
        public IElement Resolve(IGetXmlNamespaceOperator expression) {
            if (expression == null)
                return null;
            return ResolveXNamespace(expression);
        }
        #endregion
        /// <summary>
        /// Expressions that refer to metadata types are cached by full signature, so equal
        /// references share one entry; all others are cached per expression instance.
        /// </summary>
        bool ContainsResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if(cache == null || expression == null)
                return false;
            if(metaDataInfo != null)
                return cache.ContainsMetaDataElement(metaDataInfo.FullSignature);
            return cache.ContainsResolvedElement(expression);
        }
        IElement GetResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo) {
            if (cache == null || expression == null)
                return null;
            if (metaDataInfo != null) {
                IElement element = cache.GetMetaDataElement(metaDataInfo.FullSignature);
                // Generic metadata entries hold only the generic template (see
                // AddResolvedElement), so the template is activated again with this expression's
                // type arguments on every read.
                if (metaDataInfo.TypeRef.IsGeneric) {
                    element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expression);
                }
                return element;
            }
            return cache.GetResolvedElement(expression);
        }
        /// <summary>
        /// Stores a result under the same key GetResolvedElement reads. Null results are stored
        /// too, and ResolveExpression depends on that for its placeholder.
        /// </summary>
        void AddResolvedElement(IResolvingCache cache, IExpression expression, ExpressionCacheInfo metaDataInfo, IElement result) {
            if(cache == null || expression == null)
                return;
            if(metaDataInfo != null) {
                // Storing the template instead of one instantiation lets a single entry serve
                // List<int> and List<string> alike; the template is re-activated on read.
                if (metaDataInfo.TypeRef.IsGeneric) {
                    IGenericElement genericElement = result as IGenericElement;
                    if (genericElement != null && genericElement.GenericTemplate != null) {
                        // Cache only generic template
                        result = genericElement.GenericTemplate;
                    }
                }
                else if (LiteModelUtils.HasGenericOuterClasses(metaDataInfo.TypeRef) && !LiteModelUtils.SignatureContainsTypeArguments(metaDataInfo.FullSignature)) {
                    // A non-generic type nested in generic outer classes gets a signature with
                    // type arguments, so instantiations of different outer types get separate
                    // entries. The info object is changed in place, so later adds with it use the
                    // new key.
                    metaDataInfo.FullSignature = metaDataInfo.AssemblyName + LiteModelUtils.GetSignatureWithTypeArguments(metaDataInfo.TypeRef);
                }
                cache.AddMetaDataElement(metaDataInfo.FullSignature, result);
            }
            else
                cache.AddResolvedElement(expression, result);
        }
        /// <summary>
        /// Central resolution entry: optionally profiles the call, then resolves through the cache.
        /// Expressions that implement IHasResolvePoint, or any expression when no cache exists, are
        /// always resolved directly and never cached.
        /// </summary>
        public IElement ResolveExpression(IExpression expression) {
            if(expression == null)
                return null;
            DevExpress.SolriNex.Common.IProfilingTask profilingTask = null;
            if (ParserServices.ProfilingService.NeedProfileResolving) {
                string exprName = expression.Name;
                string exprValue = expression.ToString();
                profilingTask = ParserServices.ProfilingService.StartTask("Resolving: " + exprName + " " + exprValue);
            }
            try {
                IResolvingCache cache = GetResolvingCache();
                if (cache == null || expression is IHasResolvePoint) {
                    return expression.Resolve(this);
                }
                ExpressionCacheInfo metaDataInfo = ExpressionCacheInfo.GetMetaDataTypeRef(expression);
                if (ContainsResolvedElement(cache, expression, metaDataInfo))
                    return GetResolvedElement(cache, expression, metaDataInfo);
                // Exceptions sometimes can cause reentrancy:
                IElement result = null;
                // A null placeholder is stored before resolving, so a nested request for the same
                // expression during Resolve gets a cache hit with null instead of endless
                // recursion.
                try {
                    AddResolvedElement(cache, expression, metaDataInfo, result);
                    result = expression.Resolve(this);
                }
                finally {
                    // The finally replaces the placeholder with the real result, or keeps null if
                    // Resolve throws; the exception still propagates to the caller.
                    AddResolvedElement(cache, expression, metaDataInfo, result);
                }
                return result;
            }
            finally {
                // The profiling task is ended on every exit, including cache hits and exceptions.
                if (profilingTask != null) {
                    ParserServices.ProfilingService.EndTask(profilingTask);
                }
            }
        }
        /// <summary>
        /// Logs only while a profiling task is active; the task itself is used only as that switch.
        /// </summary>
        void LogMessage(DevExpress.SolriNex.Common.IProfilingTask task, string msg){
            if(task == null)
                return;
            DevExpress.SolriNex.Diagnostics.General.Log.SendMsg(msg);
        }
        /// <summary>
        /// Builds a method group only when every declaration found is a method; if the method
        /// filter removes any element, the mixed set is not a group and null is returned.
        /// </summary>
        IElement ResolveMethodGroupCore(IExpression expression) {
            if (expression == null)
                return null;
            IExpression methodGroupRef = GetMethodGroupReference(expression);
            if (methodGroupRef == null)
                return null;
            IElementCollection result = FindDeclarationForExpression(methodGroupRef, false);
            if (result == null || result.Count == 0)
                return null;
            IElementCollection filteredResult = ElementFilters.Method.Apply(result);
            if (filteredResult == null || filteredResult.Count == 0 || filteredResult.Count != result.Count)
                return null;
            LiteMethodGroupElement methodGroup = new LiteMethodGroupElement();
            methodGroup.AddElements(filteredResult);
            return methodGroup;
        }
        /// <summary>
        /// Uses the same null-placeholder pattern as ResolveExpression, but in the cache's separate
        /// method-group store.
        /// </summary>
        public IElement ResolveMethodGroup(IExpression expression) {
            if (expression == null)
                return null;
            IResolvingCache cache = GetResolvingCache();
            if (cache == null) {
                return ResolveMethodGroupCore(expression);
            }
            if (cache.ContainsResolvedMethodGroup(expression))
                return cache.GetResolvedMethodGroup(expression);
            IElement result = null;
            cache.AddResolvedMethodGroup(expression, result);
            try {
                result = ResolveMethodGroupCore(expression);
            }
            finally {
                cache.AddResolvedMethodGroup(expression, result);
            }
            return result;
        }
        /// <summary>
        /// Turns T? into Nullable&lt;T&gt; by activating the Nullable type with the reference's
        /// BaseType as its only type argument; returns null when the reference is not nullable or
        /// Nullable cannot be found.
        /// </summary>
        public IElement ResolveNullable(ITypeReferenceExpression typeRef) {
            if (typeRef == null || !typeRef.IsNullable)
                return null;
            ITypeElement nullable = ResolveSystemNullable(typeRef);
            if (nullable == null)
                return null;
            ITypeReferenceExpressionCollectionImpl typeRefCollection = new ITypeReferenceExpressionCollectionImpl();
            typeRefCollection.Add(typeRef.BaseType);
            return GenericElementActivator.ActivateGenericElementIfNeeded(nullable, typeRefCollection);
        }
        /// <summary>
        /// The default mode appends the Attribute suffix only when it is missing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element) {
            return FormAttributeName(element, AttributeSuffixAppendOptions.AppendIfAbsent);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static string FormAttributeName(IAttributeElement element, AttributeSuffixAppendOptions options) {
            if (element == null)
                return string.Empty;
            string result = element.Name;
            if (result == null || result.Length == 0)
                return null;
            if (result.StartsWith("@")) {
                result = SourceModelUtils.CleanUpName(result);
            }
            else {
                switch (options) {
                    case AttributeSuffixAppendOptions.DoNotAppend:
                        break;
                    case AttributeSuffixAppendOptions.AppendIfAbsent:
                        if (!result.ToLower().EndsWith("attribute"))
                            result += "Attribute";
                        break;
                    case AttributeSuffixAppendOptions.Always:
                        result += "Attribute";
                        break;
                    default:
                        break;
                }
            }
            return result;
        }
        #region ISourceTreeResolver Members
        /// <summary>
        /// An explicitly set cache takes priority over the one LiteModelUtils supplies.
        /// </summary>
        public void SetResolvingCache(IResolvingCache cache) {
            _ResolvingCache = cache;
        }
        public IResolvingCache GetResolvingCache() {
            if (_ResolvingCache != null)
                return _ResolvingCache;
            return LiteModelUtils.GetResolvingCache();
        }
        /// <summary>
        /// Namespaces are resolved by name in the element's scope. A member found in a position
        /// that references a type is replaced by the type resolved by name, unless the member is
        /// already a type.
        /// </summary>
        public IElement GetDeclaration(IElement element) {
            if(element == null)
                return null;
            string name = element.Name;
            if(element is INamespaceElement)
                return ResolveFirst(element, name);
            IElement firstDeclaration = FindFirstElementDeclaration(element);
            if (ElementFilters.IsMember(firstDeclaration) && IsTypeReference(firstDeclaration, element) && !(firstDeclaration is ITypeElement))
                firstDeclaration = ResolveType(element, name);
            return firstDeclaration;
        }
        /// <summary>
        /// Held through a WeakReference so the resolver does not keep the project alive.
        /// </summary>
        public void SetActiveProject(IProjectElement project) {
            _ActiveProject = new WeakReference(project);
        }
        #endregion
        public SourceTreeResolverOptions Options { get { return _Options; } }
        public ISourceModelService SourceModelService { get { return _SourceModelService; } }
        public ILanguageService LanguageService { get { return _LanguageService; } }
        /// <summary>
        /// Two-level declaration cache: scope (parent type, else namespace, else a XAML file) maps
        /// to a HybridObjectStorage keyed by name.
        /// </summary>
        class ResolverDeclarationsCache {
            private Hashtable _Cache;
            public ResolverDeclarationsCache() {
                _Cache = new Hashtable();
            }
            /// <summary>
            /// Reports a hit whenever the name is present, even if the stored collection is null,
            /// so a cached empty lookup is told apart from an uncached one.
            /// </summary>
            bool GetDeclarations(Hashtable cache, IElement scope, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                object val = cache[scope];
                HybridObjectStorage storage = null;
                if(val != null) {
                    storage = (HybridObjectStorage)val;
                    // Search in storage
                    string key = name;
                    if(key != null && storage.Contains(key, ignoreCase)) {
                        declarations = (IElementCollection)storage.Get(key, ignoreCase);
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Creates the per-scope storage on first use; a null name is ignored but still leaves
            /// an empty storage for the scope.
            /// </summary>
            void PutDeclarations(Hashtable cache, IElement scope, string name, IElementCollection declarations) {
                object val = cache[scope];
                HybridObjectStorage storage = null;
                if(val != null) {
                    storage = (HybridObjectStorage)val;
                }
                if(storage == null) {
                    storage = new HybridObjectStorage();
                    cache.Add(scope, storage);
                }
                string key = name;
                if(key != null)
                    storage.Add(key, declarations);
            }
            /// <summary>
            /// Picks the nearest parent type, then the namespace; only a file whose full name ends
            /// in xaml, compared case-insensitively, can be the scope of an element outside both.
            /// </summary>
            IElement GetScope(IElement start) {
                IElement scope = start.ParentType;
                if(scope == null) {
                    scope = start.ParentNamespace;
                }
                if(scope == null && start.FirstFile != null && start.FirstFile.FullName.ToLower().EndsWith("xaml"))
                    scope = start.FirstFile;
                return scope;
            }
            /// <summary>
            /// Elements without a scope are never cached, so lookups for them always miss.
            /// </summary>
            public bool GetDeclarations(IElement start, string name, bool ignoreCase, out IElementCollection declarations) {
                declarations = null;
                IElement scope = GetScope(start);
                if(scope == null)
                    return false;
                return GetDeclarations(_Cache, scope, name, ignoreCase, out declarations);
            }
            public void PutDeclarations(IElement start, string name, IElementCollection declarations) {
                IElement scope = GetScope(start);
                if(scope == null)
                    return;
                PutDeclarations(_Cache, scope, name, declarations);
            }
            public void Clear() {
                if(_Cache != null)
                    _Cache.Clear();
                _Cache = null;
            }
        }
        class LocalDeclarationCache {
            private Hashtable _Locals;
            /// <summary>
            /// Locals are grouped by signature part, in source-collection order. Name comparison
            /// follows isCaseSensitive.
            /// </summary>
            public LocalDeclarationCache(IElementCollection locals, bool isCaseSensitive) {
                // The table's key comparison follows isCaseSensitive; an empty or null locals
                // collection leaves it empty.
                _Locals = HashtableUtils.CreateHashtable(isCaseSensitive);
                if(locals == null || locals.Count == 0)
                    return;
                foreach(IElement element in locals) {
                    string elemName = LiteModelUtils.GetSignaturePart(element);
                    if(elemName != null) {
                        IElementCollection elements = null;
                        if(_Locals.ContainsKey(elemName))
                            elements = _Locals[elemName] as IElementCollection;
                        else {
                            elements = new IElementCollection();
                            _Locals.Add(elemName, elements);
                        }
                        elements.Add(element);
                    }
                }
            }
            /// <summary>
            /// Compares the start points of the first name ranges; if either element has no name
            /// range the declaration is treated as not after, so it stays a candidate.
            /// </summary>
            bool StartsAfter(IElement declaration, IElement element) {
                if(declaration == null || element == null)
                    return false;
                if(declaration.NameRanges == null || declaration.NameRanges.Count == 0)
                    return false;
                if(element.NameRanges == null || element.NameRanges.Count == 0)
                    return false;
                TextRange declRange = declaration.NameRanges[0];
                TextRange elemRange = element.NameRanges[0];
                SourcePoint declStartPoint = declRange.Start;
                SourcePoint elemStartPoint = elemRange.Start;
                return (declStartPoint > elemStartPoint);
            }
            /// <summary>
            /// An unknown name yields a fresh empty collection instead of null.
            /// </summary>
            IElementCollection GetLocals(string name) {
                IElementCollection localDeclarations = new IElementCollection();
                if(!_Locals.ContainsKey(name))
                    return localDeclarations;
                return _Locals[name] as IElementCollection;
            }
            /// <summary>
            /// Walks the same-name declarations from last to first, so the latest declaration in
            /// collection order that starts no later than the use wins. The use must also lie
            /// inside the declaration's parent; e.g. with x declared in an outer block and again in
            /// an inner one, a use in the inner block finds the inner x.
            /// </summary>
            public IElement FindDeclaration(IElement start, string name) {
                IElementCollection localDeclarations = GetLocals(name);
                if(localDeclarations == null || localDeclarations.Count == 0)
                    return null;
                int count = localDeclarations.Count;
                for(int i = count - 1; i >= 0; i--) {
                    IElement declaration = localDeclarations[i];
                    // element can't refer variable declaration that appears after
                    if(!StartsAfter(declaration, start)) {
                        IElement parent = SourceModelUtils.GetParent(declaration);
                        if(parent != null && start.IsParentedBy(parent))
                            return declaration;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Joins non-empty parts with dots after replacing access operators, e.g. ("A", null, "B",
        /// "") gives "A.B". A single part is returned untouched, and an empty first part leaves a
        /// leading dot, e.g. ("", "B") gives ".B".
        /// </summary>
        public static string GetFullName(params string[] parts) {
            if(parts == null || parts.Length == 0)
                return string.Empty;
            if(parts.Length == 1)
                return parts[0];
            StringBuilder sb = new StringBuilder();
            string namespacePart = parts[0];
            if(namespacePart != null && namespacePart.Length > 0)
                sb.Append(SourceModelUtils.ReplaceAccessOperators(namespacePart));
            int length = parts.Length;
            for(int i = 1; i < length; i++) {
                string part = parts[i];
                if(part != null && part.Length > 0) {
                    sb.Append(".");
                    sb.Append(SourceModelUtils.ReplaceAccessOperators(part));
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the first project file whose name without extension matches, ignoring case, e.g.
        /// name "Form1" matches Form1.cs.
        /// </summary>
        static ISourceFile FindFile(IProjectElement project, string name) {
            ISourceFileCollection files = project.GetAllFiles();
            if(files == null)
                return null;
            int count = files.Count;
            for(int i = 0; i < count; i++) {
                ISourceFile file = files[i];
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                if(string.Compare(fileName, name, true) == 0)
                    return file;
            }
            return null;
        }
        /// <summary>
        /// True when any string literal argument, after trimming, starts with value followed by a
        /// comma; e.g. value "Lib" matches "Lib, PublicKey=..." but not plain "Lib".
        /// </summary>
        static bool HasArgument(IAttributeElement attr, string value) {
            if(attr == null ||
                attr.Arguments == null ||
                string.IsNullOrEmpty(value)
                )
                return false;
            int count = attr.Arguments.Count;
            for(int i = 0; i < count; i++) {
                IPrimitiveExpression arg = attr.Arguments[i] as IPrimitiveExpression;
                if(arg != null && arg.Value != null && arg.PrimitiveType == PrimitiveType.String) {
                    string strVal = (string)arg.Value;
                    strVal = strVal.Trim();
                    if(strVal.StartsWith(value + ","))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Namespaces and elements of the same project are always visible. Other members are
        /// visible when public, published or default, or internal with internals exposed to the
        /// project; anything else is not visible.
        /// </summary>
        public static bool IsVisibleFromImports(IProjectElement project, IElement element) {
            if(element == null)
                return false;
            if(element is INamespaceElement)
                return true;
            if(element.Project != null && element.Project == project) //External element is visible from imports as well
                return true;
            if(element is IMemberElement) {
                IMemberElement member = (IMemberElement)element;
                return ((member.Visibility == MemberVisibility.Public) ||
                 (member.Visibility == MemberVisibility.Published) ||
                 (member.Visibility == MemberVisibility.Default) ||
                 ((member.Visibility == MemberVisibility.Internal) && InternalsAreVisibleToProject(element, project))
                 );
            }
            return false;
        }
        /// <summary>
        /// Non-namespace elements always allow nested search; namespaces allow it only when the
        /// language service supports nested namespace search, and true is returned when no language
        /// service exists.
        /// </summary>
        public static bool SupportsNestedSearch(IElement element) {
            if(element == null)
                return false;
            if(ParserServices.LanguageService == null)
                return true;
            return !(element is INamespaceElement) || ParserServices.LanguageService.SupportsNestedNamespaceSearch();
        }
        /// <summary>
        /// True only for a reference expression whose parent is neither a namespace reference nor
        /// another reference expression.
        /// </summary>
        public static bool CheckSkipNamespaces(IElement element) {
            if(element == null)
                return false;
            IReferenceExpression reference = element as IReferenceExpression;
            if(reference == null)
                return false;
            if(reference.Parent is INamespaceReference)
                return false;
            IReferenceExpression parentReference = reference.Parent as IReferenceExpression;
            return parentReference == null;
        }
        /// <summary>
        /// True only for a reference expression whose parent is a method reference expression, but
        /// not when the parent is a namespace reference.
        /// </summary>
        public static bool CheckTypesFirst(IElement element) {
            if(element == null)
                return false;
            IReferenceExpression reference = element as IReferenceExpression;
            if(reference == null)
                return false;
            if(reference.Parent is INamespaceReference)
                return false;
            IReferenceExpression parentReference = reference.Parent as IReferenceExpression;
            return (parentReference is IMethodReferenceExpression);
        }
        #region OptionalParametersCountComparer
        /// <summary>
        /// Orders by the number of optional parameters; elements with no optional-parameter list
        /// sort first, and two such elements compare equal. For example, counts 0 and 2 compare as
        /// -1.
        /// </summary>
        class OptionalParametersCountComparer :IComparer {
            #region IComparer Members
            public int Compare(object x, object y) {
                IElementCollection xOptParams = ParametersHelper.GetOptionalParameters(x as IWithParameters);
                IElementCollection yOptParams = ParametersHelper.GetOptionalParameters(y as IWithParameters);
                if(xOptParams == null && yOptParams == null)
                    return 0;
                if(xOptParams == null)
                    return -1;
                if(yOptParams == null)
                    return 1;
                return(Comparer.DefaultInvariant.Compare(xOptParams.Count, yOptParams.Count));
            }

            #endregion
            /// <summary>
            /// The comparer holds no state, so one shared instance serves every sort.
            /// </summary>
            public static readonly OptionalParametersCountComparer Default = new OptionalParametersCountComparer();
        }
        #endregion
    }
}
