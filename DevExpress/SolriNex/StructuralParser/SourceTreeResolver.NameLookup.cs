/*
 * Resolves what a name or expression in the source tree refers to by trying a fixed sequence of
 * lookups and returning the first non-empty answer. Aliases are found by walking up from an
 * element through its ancestors and scanning each one's children for using-aliases and extern
 * aliases. Type and namespace names go through a long ordered chain: markup files, using
 * declarations, type parameters, enclosing types, namespaces, the project, referenced assemblies
 * and included files. Members and indexers are searched in the current type first, then in its
 * hierarchy. Several helpers briefly reparent an expression with SetParent and restore the old
 * parent in a finally block, so reduction or resolution runs in a chosen scope without leaving the
 * tree changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceTreeResolver : ISourceTreeResolver
	{
		/// <summary>
		/// Tries, in order, a this/base reference, an attribute, an attribute member, a
		/// type-reference lookup and then the general FindDeclarations search; the first hit wins.
		/// Each of the first two yields a single element wrapped in a new collection.
		/// </summary>
		private IElementCollection FindDeclaration(IElement element)
		{
			IElementCollection result = new IElementCollection();

			if (element == null)
				return result;

			IElement baseOrThisRef = FindThisOrBaseReference(element);
			if (baseOrThisRef != null)
			{
				result.Add(baseOrThisRef);
				return result;
			}

			IElement attrRef = FindAttributeDeclaration(element);
			if (attrRef != null)
			{
				result.Add(attrRef);
				return result;
			}

			// This replaces the empty collection created above, so a null or empty signature below
			// returns whatever this call produced, which may be null.
			result = FindAttributeMemberDeclaration(element);
			if (result != null && result.Count > 0)
				return result;

			string signature = LiteModelUtils.GetSignaturePart(element);
			if (signature == null || signature.Length == 0)
				return result;

			// A type reference is tried as a type parameter, alias, type or namespace first; if
			// that finds nothing it still falls through to the general search below.
			if (element is ITypeReferenceExpression)
			{
				IElementCollection declarations = FindDeclarationsForTypeReference(element, signature);
				if (declarations != null && declarations.Count > 0)
					return declarations;
			}

			return FindDeclarations(element, element as IExpression, signature);
		}
		/// <summary>
		/// Uses only the signature part of the reference as the alias name to look for.
		/// </summary>
		private IElement FindAlias(IElementReferenceExpression element)
		{
			if (element == null)
				return null;

			return FindAlias(element, LiteModelUtils.GetSignaturePart(element));
		}
		/// <summary>
		/// Reduces the expression to the common lite model while it is temporarily parented to the
		/// file, so the reduction sees the file as its container. The finally block puts the
		/// original parent back even if the reduction throws. An expression that is not an
		/// IElementModifier is reduced with its parent unchanged.
		/// </summary>
		private IExpression ConvertExpression(ISourceFile file, IExpression expression)
		{
			if (expression == null)
				return null;

			IElement oldParent = expression.Parent;
			IElementModifier expressionModifier = expression as IElementModifier;
			if (expressionModifier != null)
				expressionModifier.SetParent(file);
			try
			{
				return LiteModelUtils.ReduceToCommonType(expression) as IExpression;
			}
			finally
			{
				if (expressionModifier != null)
					expressionModifier.SetParent(oldParent);
			}
		}
		/// <summary>
		/// Resolution takes two stages: the expression is reduced under the file, and then the
		/// reduced form is resolved under the given context. ConvertToAliasDeclaration uses this to
		/// resolve an alias target from the namespace that encloses the alias.
		/// </summary>
		private IElement ResolveInContext(ISourceFile file, IElement context, IExpression expression)
		{
			if (file == null || expression == null)
				return null;

			IExpression commonExpression = ConvertExpression(file, expression);
			if (commonExpression == null)
				return null;

			// The reduced expression can be a different object from the input, so its own parent
			// is saved and restored here.
			IElement oldParent = commonExpression.Parent;

			// While resolving, the reduced expression's parent is the context, so name lookup
			// starts from that scope instead of the expression's real position.
			IElementModifier expressionModifier = commonExpression as IElementModifier;
			if (expressionModifier != null)
				expressionModifier.SetParent(context);
			try
			{
				return ResolveExpression(commonExpression);
			}
			finally
			{
				if (expressionModifier != null)
					expressionModifier.SetParent(oldParent);
			}
		}
	    /// <summary>
	    /// For a source file reached from a non-LanguageElement start, the file's root lite
	    /// elements are scanned instead of AllChildren. A null list from that call becomes the
	    /// shared empty collection, so callers can always enumerate the result.
	    /// </summary>
	    private IEnumerable<IElement> GetChildren(IElement element, bool isLanguageElement)
		{
			if (element == null)
				return IElementCollection.Empty;

			ISourceFile sourceFile = element as ISourceFile;
			if (sourceFile != null && !isLanguageElement)
			{
				IEnumerable<IElement> literalElements = GetFileRootLiteElements(sourceFile);
				if (literalElements == null)
					return IElementCollection.Empty;

				return literalElements;
			}

            return element.AllChildren;
	    }
		/// <summary>
		/// Accepts either a namespace reference or a using statement that wraps one. Any other
		/// child yields null, as does a reference that fails IsMatchingAlias.
		/// </summary>
		private IElement GetAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
		{
			INamespaceReference reference = child as INamespaceReference;
			if (reference == null && child is IUsingDeclarationStatement)
				reference = ((IUsingDeclarationStatement)child).NamespaceReference;

			if (reference != null && IsMatchingAlias(reference, start, name, isCaseSensitive))
				return ConvertToAliasDeclaration(reference, start);

			return null;
		}
		/// <summary>
		/// An extern alias matches by name alone. It still yields null when the project has no
		/// assembly registered under that alias.
		/// </summary>
		private IElement GetExternAliasDeclaration(IElement start, string name, bool isCaseSensitive, IElement child)
		{
			IExternAlias alias = child as IExternAlias;
			if (alias != null && LiteModelUtils.NamesMatch(alias, name, isCaseSensitive))
				return ConvertToExternAliasDeclaration(alias, start);

			return null;
		}
		/// <summary>
		/// Walks from start's parent upward and scans each ancestor's children. For each child a
		/// using-alias is tried before an extern alias, and the first match on the nearest level
		/// wins, so an inner alias hides an outer one with the same name.
		/// </summary>
		private IElement FindAlias(IElement start, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;

			if (start.Files == null || start.Files.Count == 0)
				return null;

			IElement member = start.Parent;
			// Case sensitivity follows start's language, so the same name can match in one
			// language and fail in another.
			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			bool isLanguageElement = start is LanguageElement;
			while (member != null)
			{
				foreach (IElement child in GetChildren(member, isLanguageElement))
				{
					IElement aliasDeclaration = GetAliasDeclaration(start, name, isCaseSensitive, child);
					if (aliasDeclaration != null)
						return aliasDeclaration;

					aliasDeclaration = GetExternAliasDeclaration(start, name, isCaseSensitive, child);
					if (aliasDeclaration != null)
						return aliasDeclaration;
				}
				// When the next parent is the project and the current level is not a file, the
				// walk jumps to start's first file so that file-level usings are scanned. From the
				// file it continues to the project and then further up.
				if (member.Parent is IProjectElement && !(member is ISourceFile))
					member = start.FirstFile;
				else
					member = member.Parent;
			}
			return null;
		}
		/// <summary>
		/// When Options.ResolveAliases is set, the alias becomes an AliasDeclaration carrying its
		/// name and the unresolved target expression. Otherwise the target itself is returned: it
		/// is resolved in start's parent namespace, with a full-name lookup as fallback, and then a
		/// generic type is activated with the type arguments written in the alias.
		/// </summary>
		private IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start)
		{
			if (reference == null || reference.NameExpression == null || reference.Expression == null || start == null)
				return null;
			if (Options.ResolveAliases)
				return new AliasDeclaration(reference.NameExpression.Name, reference.Expression) { NameRange = reference.NameExpression.FirstNameRange };
			else
			{
				INamespaceElement parentNamespace = GetParentNamespace(start);
				IElement resolvedType = ResolveInContext(start.Files[0], parentNamespace, reference.Expression);
				if (resolvedType == null)
					resolvedType = FindElementByFullName(start, reference.Expression.Name);
				if (resolvedType != null)
					resolvedType = GenericElementActivator.ActivateGenericElementIfNeeded(resolvedType, reference.Expression);
				return resolvedType;
			}
		}
		/// <summary>
		/// Looks the alias name up in the project that owns the alias element; null when there is
		/// no alias or no project.
		/// </summary>
		private AssemblyReference FindAssemblyByAlias(IExternAlias alias)
		{
			if (alias == null)
				return null;

			IProjectElement project = GetProject(alias);
			if (project == null)
				return null;

			return project.FindAssemblyByAlias(alias.Name);
		}

		/// <summary>
		/// Requires a non-empty alias name and an assembly registered under it. The declaration's
		/// name range is set to the alias's own first name range.
		/// </summary>
		private IElement ConvertToExternAliasDeclaration(IExternAlias alias, IElement start)
		{
			if (alias == null || string.IsNullOrEmpty(alias.Name))
				return null;

			AssemblyReference assemblyReference = FindAssemblyByAlias(alias);
			if (assemblyReference == null)
				return null;

			return new ExternAliasDeclaration(alias.Name, assemblyReference) { NameRange = alias.FirstNameRange };
		}
		/// <summary>
		/// An alias applies only when it is marked as an alias, sits in a file with the same name
		/// as start's first file, matches the name under the given case rule, and has a target with
		/// a non-empty name range. File names are compared, so an alias declared in another file
		/// never matches.
		/// </summary>
		private bool IsMatchingAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive)
		{
			if (alias == null || !alias.IsAlias || alias.NameExpression == null || string.IsNullOrEmpty(name))
				return false;
			if (alias.FirstFile == null || start.FirstFile == null || alias.FirstFile.Name != start.FirstFile.Name)
				return false;
			if (!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
				return false;
			IExpression namespaceExpression = alias.Expression;
			if (namespaceExpression == null || namespaceExpression.FirstNameRange.IsEmpty)
				return false;
			return true;
		}
		/// <summary>
		/// Location-based lookup from the file, using the file's language for case sensitivity.
		/// </summary>
		private IElement FindElementByFullName(ISourceFile fileNode, string fullName)
		{
			if (fileNode == null)
				return null;
			return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
		}
		/// <summary>
		/// Scans every assembly in collection order and skips null entries; the first assembly that
		/// knows the full name supplies the element.
		/// </summary>
		private IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive)
		{
			AssemblyReferenceCollection allAssemblies = GetAllAssemblies();
			if (allAssemblies == null || allAssemblies.Count == 0)
				return null;
			IElement element = null;
			int assemblyCount = allAssemblies.Count;
			for (int i = 0; i < assemblyCount; i++)
			{
				AssemblyReference assemblyReference = allAssemblies[i];
				if (assemblyReference != null)
				{
					element = assemblyReference.FindElementByFullName(fullName, true, isCaseSensitive);
					if (element != null)
						return element;
				}
			}
			return element;
		}
		/// <summary>
		/// Iterates the assembly paths stored as the values of the file's SortedList, which come in
		/// key order, and returns the first element found.
		/// </summary>
		private IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName)
		{
			if (file == null || fullName == null)
				return null;
			IElement element = null;
			SortedList fileReferences = file.AssemblyList;
			foreach (string path in fileReferences.Values)
			{
				element = FindElementByFullNameInsideAssembly(project, path, fullName);
				if (element != null)
					return element;
			}
			return null;
		}
		/// <summary>
		/// Case sensitivity comes from the project's language rather than from the file.
		/// </summary>
		private IElement FindElementByFullNameInsideAssembly(IProjectElement project, string assemblyPath, string fullName)
		{
			if (assemblyPath == null || assemblyPath.Length == 0 || fullName == null || fullName.Length == 0)
				return null;

			AssemblyReference assemblyReference = GetAssembly(assemblyPath);
			IElement element = assemblyReference.FindElementByFullName(fullName, true, project.IsCaseSensitiveLanguage);
			if (element != null)
				return element;
			return null;
		}
		/// <summary>
		/// Empty or null names return null before any project lookup is attempted.
		/// </summary>
		private IElement FindElementByFullName(IElement start, string fullName)
		{
			if (start == null || string.IsNullOrEmpty(fullName))
				return null;
			return FindElementByFullName(start, fullName, IsLanguageCaseSensitive(start));
		}
		private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive)
		{
			if (start == null)
				return null;
			return FindElementByFullName(start, fullName, isCaseSensitive, GetProject(start));
		}
		/// <summary>
		/// Without a project, the lookup goes through start's first file. When start has no file,
		/// it tries start's own assembly model and then every known assembly. With a project, the
		/// search is handed to the project-level lookup.
		/// </summary>
		private IElement FindElementByFullName(IElement start, string fullName, bool isCaseSensitive, IProjectElement project)
		{
			if (start == null)
				return null;
			IElement element = null;
			if (project == null)
			{
				ISourceFile file = null;
				if (start.Files != null && start.Files.Count > 0)
					file = start.Files[0];
				if (file != null)
					element = FindElementByFullName(file, fullName);
				else
				{
					IAssemblyModel assemblyModel = start.AssemblyModel;
					if (assemblyModel != null)
						element = assemblyModel.FindElementByFullName(fullName, isCaseSensitive);
					if (element == null)
						element = FindElementByFullNameInAllAssemblies(fullName, isCaseSensitive);
				}
				if (element != null)
					return element;
			}
			else
			{
				element = FindElementByFullName(project, fullName, isCaseSensitive);
				if (element != null)
					return element;
			}
			return null;
		}
		/// <summary>
		/// new() and class constraints resolve to System.Object and struct resolves to
		/// System.ValueType. Any other constraint is cast to a named constraint, and its type
		/// reference is resolved.
		/// </summary>
		private IElement ResolveConstraint(IElement start, ITypeParameterConstraint constraint)
		{
			if (start == null || constraint == null)
				return null;
			if (constraint is INewTypeParameterConstraint)
				return ResolveSystemObject(start);
			if (constraint is IClassTypeParameterConstraint)
				return ResolveSystemObject(start);
			if (constraint is IStructTypeParameterConstraint)
				return ResolveSystemValueType(start);

			INamedTypeParameterConstraint namedConstraint = (INamedTypeParameterConstraint)constraint;
			return ResolveType(namedConstraint.TypeReference);
		}
		/// <summary>
		/// Turns a type-parameter name visible from start into a synthesized type, so that members
		/// can be looked up on a parameter such as T.
		/// </summary>
		private IElement FindTypeForTypeParameter(IElement start, string name)
		{
			if (start == null || name == null || name.Length == 0)
				return null;
			IElement element = FindTypeParameter(start, name);
			if (element == null)
				return null;

			ITypeParameter param = (ITypeParameter)element;
			return CreateTypeParameterType(param);
		}
		private IElement CreateTypeParameterType(ITypeParameter param)
		{
			if (param == null)
				return null;
			// A parameter of an activated generic stands for the type argument bound to it.
			if (param.ActivatedType != null)
				return ResolveType(param.ActivatedType);
			LiteTypeElement newClass = null;
			ITypeParameterConstraintCollection constraints = param.Constraints;
			int paramCount = constraints.Count;
			for (int i = 0; i < paramCount; i++)
			{
				ITypeParameterConstraint constraint = constraints[i];
				if (constraint == null)
					continue;

				if (constraint is IClassTypeParameterConstraint)
				{
					if (newClass == null)
						newClass = new LiteClassElement(param.Name);
					continue;
				}

				if (constraint is IStructTypeParameterConstraint)
				{
					if (newClass != null)
						continue;
					if (newClass == null)
						newClass = new LiteStructElement(param.Name);
					continue;
				}

				if (constraint is INamedTypeParameterConstraint)
				{
					INamedTypeParameterConstraint namedConstraint = (INamedTypeParameterConstraint)constraint;
					ITypeReferenceExpression constraintExpression = namedConstraint.TypeReference;
					// A named constraint whose reference does not reduce to a
					// LiteTypeReferenceExpression adds no ancestor.
					LiteTypeReferenceExpression commonExpression = LiteModelUtils.ReduceToCommonType(constraintExpression) as LiteTypeReferenceExpression;
					if (commonExpression != null)
					{
						if (newClass == null)
							newClass = new LiteClassElement(param.Name);
						if (newClass.PrimaryAncestor == null)
							newClass.SetPrimaryAncestor(commonExpression);
						else
							newClass.AddSecondaryAncestor(commonExpression);
					}
				}
			}
			// With no usable constraints the parameter becomes a plain class. Marking it
			// IsTypeParameter and parenting it to the parameter's parent keeps it tied to the
			// declaring scope.
			if (newClass == null)
				newClass = new LiteClassElement(param.Name);
			newClass.IsTypeParameter = true;
			newClass.SetParent(param.Parent);
			return newClass;
		}
		private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name)
		{
			return FindInUsingDeclaration(start, expr, name, false);
		}
		/// <summary>
		/// Runs only for languages that support root members. resolveUsingNamespace controls
		/// whether a using that imports a namespace may itself be resolved as the match.
		/// </summary>
		private IElement FindInUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
		{
			if (start == null)
				return null;

			ILanguageService languageService = ParserServices.LanguageService;
			if (!languageService.SupportsRootMembers())
				return null;

			UsingDeclarationResolver resolver = new UsingDeclarationResolver();
			resolver.ResolveUsingNamespace = resolveUsingNamespace;
			return resolver.Resolve(start, expr, name);
		}
		private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name)
		{
			return FindInParentLevelUsingDeclaration(start, expr, name, false);
		}
		/// <summary>
		/// Tries the using declarations of every ancestor of start, nearest first, and returns the
		/// first hit.
		/// </summary>
		private IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
		{
			if (start == null)
				return null;

			ILanguageService languageService = ParserServices.LanguageService;
			if (!languageService.SupportsRootMembers())
				return null;

			UsingDeclarationResolver resolver = new UsingDeclarationResolver();
			resolver.ResolveUsingNamespace = resolveUsingNamespace;
			IElement namespaceParent = start.Parent;
			while (namespaceParent != null)
			{
				IElement element = resolver.Resolve(namespaceParent, expr, name);
				if (element != null)
					return element;
				namespaceParent = namespaceParent.Parent;
			}
			return null;
		}
		private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name)
		{
			return FindInFileLevelUsingDeclaration(start, expr, name, false);
		}
		/// <summary>
		/// Limited to using declarations at the file level, without walking the ancestors.
		/// </summary>
		private IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace)
		{
			if (start == null)
				return null;

			ILanguageService languageService = ParserServices.LanguageService;
			if (!languageService.SupportsRootMembers())
				return null;

			UsingDeclarationResolver resolver = new UsingDeclarationResolver();
			resolver.ResolveUsingNamespace = resolveUsingNamespace;
			return resolver.ResolveFileLevel(start, expr, name);
		}
		/// <summary>
		/// The order of these steps decides which declaration wins when several could match.
		/// Current and parent types are tried before namespaces, so a nested type hides a namespace
		/// type with the same name. Usings are tried three times: at start without namespace
		/// resolution, at ancestor levels after the types, and at ancestor levels with namespace
		/// resolution after the namespaces.
		/// </summary>
		private IElement FindTypeOrNamespace(IElement start, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;
			IElement element = null;
			bool isCaseSensitive = IsLanguageCaseSensitive(start);

			// The XAML and ASPX checks receive only start, not the name, so a hit from either
			// returns before any name-based search.
			element = FindIfXamlFile(start);
			if (element != null)
				return element;

			element = FindAspxDeclaration(start);
			if (element != null)
				return element;

			element = FindInUsingDeclaration(start, start as IExpression, name);
			if (element != null)
				return element;
			element = FindTypeForTypeParameter(start, name);
			if (element != null)
				return element;
			element = FindInTheCurrentType(start, name);
			if (element != null)
				return element;
			element = FindInTheParentTypes(start, name);
			if (element != null)
				return element;
			element = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
			if (element != null)
				return element;
			element = FindInTheCurrentNamespace(start, name);
			if (element != null)
				return element;
			element = FindInParentNamespaces(start, name);
			if (element != null)
				return element;
			element = FindInParentLevelUsingDeclaration(start, start as IExpression, name, true);
			if (element != null)
				return element;

			element = FindInProjectByFullName(start, name, isCaseSensitive);
			if (element != null)
				return element;
			element = FindInFileLevelUsingDeclaration(start, start as IExpression, name, true);
			if (element != null)
				return element;
			element = FindInDefaultNamespace(start, name);
			if (element != null)
				return element;
			element = FindInReferencedNamespaces(start, name);
			if (element != null)
				return element;
			element = FindInReferencedToThisAssemblyNamespaces(start, name);
			if (element != null)
				return element;
			element = FindInsideIncludedFiles(start, name);
			if (element != null)
				return element;
			element = FindInProjectBySimpleName(start, name, isCaseSensitive);
			if (element != null)
				return element;
			return null;
		}

		/// <summary>
		/// Keeps only the project's imported namespaces that resolve to a namespace element in the
		/// project, removing duplicates. The name is then searched in those namespaces.
		/// </summary>
		private IElement FindInReferencedToThisAssemblyNamespaces(IElement start, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;

			if (start.Files == null || start.Files.Count == 0)
				return null;
			IProjectElement project = GetProject(start);
			if (project == null)
				return null;

			bool checkSkipNamespaces = CheckSkipNamespaces(start);
			bool isCaseSensitive = IsLanguageCaseSensitive(start);

			StringCollection importedNamespaces = project.ImportedNamespaces;
			StringCollection referencedNamespaces = new StringCollection();
			foreach (string importedNamespace in importedNamespaces)
			{
				INamespaceElement refNamespace = project.FindElementByFullName(importedNamespace) as INamespaceElement;
				if (refNamespace == null)
					continue;
				if (!referencedNamespaces.Contains(importedNamespace))
					referencedNamespaces.Add(importedNamespace);
			}
			return FindInReferencedNamespaces(project, start, referencedNamespaces, name, isCaseSensitive, checkSkipNamespaces, false);
		}
		/// <summary>
		/// A name the project reports as built-in is replaced by the project's full name for it and
		/// looked up by full name only; if that fails the result is null, with no alias or scope
		/// search. Other names try an alias, then the type/namespace chain, and finally a full-name
		/// lookup, which covers dotted names.
		/// </summary>
		private IElement FindAliasOrTypeOrNamespace(IElement start, string name)
		{
			IElement element = null;
			IProjectElement project = GetProject(start);
			if (project != null && project.IsBuiltInType(start, name))
			{
				name = project.GetFullTypeName(start, name);
				element = FindElementByFullName(start, name);
				if (element != null)
					return element;
				return null;
			}
			element = FindAlias(start, name);
			if (element != null)
				return element;

			element = FindTypeOrNamespace(start, name);
			if (element != null)
				return element;
			element = FindElementByFullName(start, name);
			if (element != null)
				return element;
			return null;
		}
		/// <summary>
		/// Uses the same search as FindAllMembers, then removes constructors with an inverted
		/// constructor filter.
		/// </summary>
		private IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name)
		{
			IElementCollection members = FindAllMembers(start, expr, name);

			IElementFilter filter = new InversionFilter(new ConstructorFilter());
			return ElementCollector.CollectElements(members, filter);
		}
		/// <summary>
		/// Only imports that resolve to a type element are searched for members, and the first
		/// import giving a non-empty result wins. Invalid input or a missing file or project
		/// returns null, while finding nothing returns the empty collection.
		/// </summary>
		private IElementCollection FindMembersInImportedTypes(IElement start, IExpression expr, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;
			IProjectElement project = GetProject(start);
			if (start.Files == null || start.Files.Count == 0)
				return null;

			ISourceFile file = start.Files[0];
			if (project == null)
				return null;

			StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
			if (importedNamespaces == null || importedNamespaces.Count == 0)
				return IElementCollection.Empty;

			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			int namespaceCount = importedNamespaces.Count;
			for (int i = 0; i < namespaceCount; i++)
			{
				string namespaceName = importedNamespaces[i];
				IElement namespaceElement = FindElementByFullName(project, namespaceName, isCaseSensitive);
				if (namespaceElement is ITypeElement)
				{
					IElementCollection references = FindMembers(namespaceElement, expr, name);
					if (references != null && references.Count > 0)
						return references;
				}
			}
			return IElementCollection.Empty;
		}
		/// <summary>
		/// Imports are scanned from last to first, so a later import's module members take
		/// precedence over an earlier one's. Only imports that resolve to namespace elements are
		/// searched.
		/// </summary>
		private IElementCollection FindModuleMembersInReferencedNamespaces(IElement start, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;
			IProjectElement project = GetProject(start);
			if (start.Files == null || start.Files.Count == 0)
				return null;

			ISourceFile file = start.Files[0];
			if (project == null)
				return null;

			StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
			if (importedNamespaces == null || importedNamespaces.Count == 0)
				return IElementCollection.Empty;

			bool isCaseSensitive = IsLanguageCaseSensitive(start);
			for (int i = importedNamespaces.Count - 1; i >= 0; i--)
			{
				string namespaceName = importedNamespaces[i];
				IElement namespaceElement = FindElementByFullName(project, namespaceName, isCaseSensitive);
				if (namespaceElement != null)
				{
					IElementCollection references = null;
					if (namespaceElement is INamespaceElement)
						references = FindModuleMembers(namespaceElement, name, isCaseSensitive);
					if (references != null && references.Count > 0)
						return references;
				}
			}
			return IElementCollection.Empty;
		}
		private IElementCollection FindAllMembers(IElement start, IExpression expr, string name)
		{
			return FindAllMembers(start, expr, name, false);
		}
		/// <summary>
		/// True when expr is the name qualifier of its enclosing member or lies inside it.
		/// </summary>
		private bool IsInsideNameQualifier(IExpression expr)
		{
			if (expr == null)
				return false;
			IMemberElement member = expr.ParentMember;
			if (member == null)
				return false;
			IExpression qualifier = member.NameQualifier;
			if (qualifier == null)
				return false;

			return expr == qualifier || expr.IsParentedBy(qualifier);
		}
		/// <summary>
		/// Searches the current type, then its hierarchy, then the outer types, and stops at the
		/// first non-empty result. If all three fail, the last result is returned, which may be
		/// null or empty.
		/// </summary>
		private IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool isNamespace)
		{
			if (start == null || name == null || name == string.Empty)
				return null;
			IElementCollection result = new IElementCollection();

			result = FindMembersInTheCurrentType(start, expr, name);
			if (result != null && result.Count > 0)
				return result;
			result = FindMembersInHierarchy(start, expr, name);
			if (result != null && result.Count > 0)
				return result;
			result = FindMembersInOuterTypes(start, expr, name);
			if (result != null && result.Count > 0)
				return result;

			return result;
		}
		/// <summary>
		/// A match is activated with the type arguments from expr, so a generic from an include
		/// comes back constructed.
		/// </summary>
		private IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name)
		{
			IElement element = FindInsideIncludedFiles(start, name);
			if (element != null)
				return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
			return null;
		}
		/// <summary>
		/// For C++, a start without a project falls back to the active project. A start with no
		/// file searches includes under an empty file name.
		/// </summary>
		private IElement FindInsideIncludedFiles(IElement start, string name)
		{
			if (start == null || name == null || name == string.Empty)
				return null;
			IProjectElement project = GetProject(start);
			if (project == null && ParserServices.LanguageService.IsCPlusPlus)
				project = ParserServices.SourceModelService.ActiveProject;

			if (project == null)
				return null;

			if (start.Files == null || start.Files.Count == 0)
				return project.FindElementInsideIncludes(string.Empty, name);

			ISourceFile file = start.Files[0];
			return project.FindElementInsideIncludes(file.Name, name);
		}

		/// <summary>
		/// Treats a member as an interface member when its name is qualified under its language's
		/// rules, as an explicit implementation such as I.Item is. Members with empty names never
		/// count.
		/// </summary>
		private bool IsInterfaceMember(IMemberElement member)
		{
			if (member == null)
				return false;
			string memberName = member.Name;
			if (memberName == null || memberName.Length == 0)
				return false;
			string languageId = LanguageService.GetLanguageID(member);
			return LanguageService.IsQualifiedName(memberName, languageId);
		}
		/// <summary>
		/// Collects all members of the type, keeps the properties that match the argument list with
		/// overload resolution applied, and then lets FindIndexer choose one.
		/// </summary>
		private IElement FindIndexerInCurrentType(ITypeElement type, IExpressionCollection arguments)
		{
			if (type == null || arguments == null)
				return null;
			ICollection members = LiteModelUtils.GetMembers(type);
			IElementCollection elements = new IElementCollection();
			elements.AddRange(members);
			members = FilterIndexers(elements, arguments, true, false);
			return FindIndexer(members, arguments);
		}
		/// <summary>
		/// Always narrows to properties. When filterByArguments is set, it also keeps only members
		/// whose parameters fit the arguments, and overload resolution can be switched off.
		/// </summary>
		private IElementCollection FilterIndexers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution)
		{
			IElementCollectionFilter filter = ElementFilters.Property;
			members = filter.Apply(members);
			if (filterByArguments)
			{
				filter = new MemberWithParametersFilter(this, arguments, true);
				((MemberWithParametersFilter)filter).SkipOverloadResolution = skipOverloadResolution;
				members = filter.Apply(members);
			}
			return members;
		}
		/// <summary>
		/// Returns the first member in enumeration order that is an indexed property, is not an
		/// explicit interface implementation, and passes the parameter count and direction check.
		/// </summary>
		private IElement FindIndexer(ICollection members, IExpressionCollection arguments)
		{
			if (arguments == null)
				return null;
			if (members == null || members.Count == 0)
				return null;

			ParamsCountAndDirectionFilter filter = new ParamsCountAndDirectionFilter(arguments);
			IEnumerator enumerator = members.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IPropertyElement currentMember = enumerator.Current as IPropertyElement;
				if (currentMember != null && currentMember.IsIndexed && !IsInterfaceMember(currentMember) && filter.Apply(currentMember))
					return currentMember;
			}
			return null;
		}
		/// <summary>
		/// The loop resolves an ancestor before each search, so the starting type is not searched;
		/// only its ancestors are. The walk stops when an ancestor does not resolve to a type
		/// element.
		/// </summary>
		private IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments)
		{
			if (type == null || arguments == null)
				return null;
			IElement element = null;
			ITypeElement currentType = GetParentOrCurrentType(type);
			while (((currentType = ResolveTypeAncestor(currentType) as ITypeElement) != null))
			{
				element = FindIndexerInCurrentType(currentType, arguments);
				if (element != null)
					return element;
			}
			return null;
		}
		/// <summary>
		/// A type parameter takes precedence over an alias, type or namespace with the same name.
		/// The result holds at most one element and is empty, never null, on a miss.
		/// </summary>
		private IElementCollection FindDeclarationsForTypeReference(IElement start, string name)
		{
			IElementCollection references = new IElementCollection();
			IElement declaration;
			declaration = FindTypeParameter(start, name);
			if (declaration != null)
			{
				references.Add(declaration);
				return references;
			}
			declaration = FindAliasOrTypeOrNamespace(start, name);
			if (declaration != null)
			{
				references.Add(declaration);
				return references;
			}
			return references;
		}
		/// <summary>
		/// Only for a field with a node link in an ASPX file. It reads MasterPageFile from the page
		/// directive, turns that path into a full path with the project, and searches the master
		/// page's file snapshots for the name.
		/// </summary>
		private IElement FindMasterDeclaration(IExpression expr, string name)
		{
			if (expr == null || name == null || name.Length == 0)
				return null;
			if (expr.Files == null || expr.Files.Count == 0)
				return null;
			SourceFile file = expr.Files[0] as SourceFile;
			if (file == null)
				return null;
			IFieldElement parentMember = expr.Parent as IFieldElement;
			if (parentMember == null)
				return null;
			if (parentMember.NodeLink == null)
				return null;
			PageDirective directive = file.FindChildByElementType(LanguageElementType.AspxPageDirective) as PageDirective;
			if (directive == null)
				return null;
			HtmlAttribute attribute = directive.Attributes["MasterPageFile"];
			if (attribute == null)
				return null;
			string masterPath = attribute.Value;
			ProjectElement project = file.Project;
			if (project == null)
				return null;
			masterPath = project.GetFullPath(masterPath);
			IElementCollection masterFiles = project.SourceModel.GetFileSnapshotList(masterPath);

			bool isCaseSensitive = IsLanguageCaseSensitive(expr);
			IElement element = LiteModelUtils.FindElement(masterFiles, name, isCaseSensitive);
			if (element == null)
				return null;
			return element;
		}
		/// <summary>
		/// Returns false only when expr sits in an ASPX tag that is not run at the server, or in an
		/// HTML attribute whose element has no runat attribute. Every other position, including one
		/// outside any tag, allows the member search.
		/// </summary>
		private bool CheckMemberSearchInTags(IExpression expr)
		{
			if (expr == null)
				return false;

			IElement tag = GetParentAspxVariableOrHtmlAttribute(expr);
			if (tag == null)
				return true;

			IBaseVariable aspxVariable = tag as IBaseVariable;
			HtmlAttribute attribute = tag as HtmlAttribute;
			if (aspxVariable == null && attribute == null)
				return true;

			if (aspxVariable != null && !aspxVariable.IsAspxTag)
				return true;
			if (aspxVariable != null && aspxVariable.IsRunAtServer)
				return true;

			if (attribute != null)
			{
				HtmlElement element = attribute.Parent as HtmlElement;
				if (element == null)
					return true;

				if (element.Attributes["runat"] != null)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Blocks member search for an expression in its type's base list, whether primary or
		/// secondary ancestor, so a name there is not resolved against the type's own members.
		/// </summary>
		private bool CanSearchMembers(IExpression expr)
		{
			if (expr == null)
				return false;
			if (!CheckMemberSearchInTags(expr))
				return false;
			ITypeElement type = expr.ParentType;
			if (type == null)
				return true;
			if (IsBaseTypeReference(type.PrimaryAncestor, expr))
				return false;
			ITypeReferenceExpressionCollection ancestors = type.SecondaryAncestors;
			if (ancestors != null)
			{
				int ancestorCount = ancestors.Count;
				for (int i = 0; i < ancestorCount; i++)
				{
					if (IsBaseTypeReference(ancestors[i], expr))
						return false;
				}
			}
			return true;
		}
		private bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr)
		{
			if (typeRef == null)
				return false;
			if (expr == typeRef || expr.IsParentedBy(typeRef))
				return true;
			return false;
		}
		/// <summary>
		/// Returns the input unchanged when there is nothing to activate or no expression to take
		/// type arguments from.
		/// </summary>
		private IElementCollection ActivateGenericElements(IElementCollection elements, IExpression expr)
		{
			if (elements == null || elements.Count == 0 || expr == null)
				return elements;
			return GenericElementActivator.ActivateGenericElements(this, elements, expr);
		}
	}
}
