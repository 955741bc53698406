/*
 * Builds and keeps a per-project index of lightweight type and namespace symbols, keyed by full
 * name in ProjectSymbols. The symbols come from the project's source files, and ASP.NET pages,
 * XAML, XSD, WSDL and ResX files are first turned into synthetic declarations. For each file,
 * BuildProjectSymbols either restores the symbols from the on-disk cache or parses the file and
 * converts its elements with LiteConverter. It then merges them by full name into one shared tree
 * (RootElements plus parents found in the index) and records a per-file reference table, global
 * attribute data and ASP.NET tag prefixes. InvalidateProjectSymbols only marks a file, and
 * SyncProjectSymbols later strips that file's locations from every symbol and rebuilds it. The
 * same instance tracks referenced assemblies, answers snapshot and element lookups, and reads and
 * writes the binary cache format; the build, sync, clear and invalidation entry points all take
 * lock(this).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Collections.Specialized;
using EnvDTE;
using VSLangProj;
using DevExpress.ImageCreator;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Common.Collections;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser.Provider;
using System.Web.UI;
using Microsoft.Samples.CodeSchema;
using System.Web.Services.Description;

namespace DevExpress.SolriNex.StructuralParser
{
  public class ProjectSourceModelCache : SourceFile
  {
    /// <summary>
    /// Joins the parts of a qualified name, and the root namespace to a name: root "App" and
    /// "Ui.Form" give "App.Ui.Form".
    /// </summary>
    private const string STR_NameSeparator = ".";
    /// <summary>
    /// Sits between a full name and a role, so a method prototype keyed "N.C.M!Prototype" never
    /// collides with a symbol keyed "N.C.M".
    /// </summary>
    private const string STR_RoleSeparator = "!";
    /// <summary>
    /// The only role GetSymbolRole produces, and only for MethodPrototype elements.
    /// </summary>
    private const string STR_Prototype = "Prototype";
    /// <summary>
    /// Compared with != against the attribute's Name, so only this exact spelling is recognized.
    /// </summary>
    private const string STR_InternalVisibleTo = "InternalsVisibleTo";
    /// <summary>
    /// Compared exactly against the attribute's Name; ProcessXmlnsDefinitionAttribute needs at
    /// least two arguments on such an attribute.
    /// </summary>
    private const string STR_XmlnsDefinition = "XmlnsDefinition";
    // Fields...

    private LiteConverter _Converter;
    /// <summary>
    /// Maps a full name (plus the root namespace where one was added, plus a role suffix) to the
    /// single LiteElement that stands for that symbol across every file. Keys compare with or
    /// without case according to IsCaseSensitive.
    /// </summary>
    private Hashtable _ProjectSymbols;
    /// <summary>
    /// One FileReferencesCache per file proxy. It is replaced on every rebuild of the file and
    /// removed when the file's symbols are cleared.
    /// </summary>
    private Hashtable _FileTables;
    /// <summary>
    /// Files whose symbols are stale, each stored as both key and value. AddToInvalidatedFiles
    /// fills it and SyncProjectSymbols drains it.
    /// </summary>
    private Hashtable _InvalidatedFiles;
    /// <summary>
    /// Per-file FriendAssemblies gathered from InternalsVisibleTo attributes.
    /// </summary>
    private Hashtable _FriendAssemblyNamesList;
    /// <summary>
    /// Merged friend names from every file. It is reset to null whenever any file's list changes,
    /// so the FriendAssemblyNames getter rebuilds it.
    /// </summary>
    private string[] _FriendAssemblyNamesCache;
    /// <summary>
    /// Per-file XmlNamespaces gathered from XmlnsDefinition attributes.
    /// </summary>
    private Hashtable _XmlNamespacesList;
    /// <summary>
    /// Merged xmlns data. It is reset to null whenever a file's list changes and is rebuilt by
    /// GetXmlNamespaces.
    /// </summary>
    private XmlNamespaces _XmlNamespacesCache;
    /// <summary>
    /// Created on first use by AddMacros, or replaced by ReadMacrosCalls from the cache manager.
    /// </summary>
    private DefinesNames _MacroCallsFilePaths;

    /// <summary>
    /// Top-level lite elements that have no indexed parent symbol. Each has Project as its parent,
    /// and RemoveFromParent depends on that to find them.
    /// </summary>
    private LiteElementCollection _RootElements;
    /// <summary>
    /// Assembly references added through this instance. ClearCache removes them all from the shared
    /// manager and drops the list.
    /// </summary>
    private AssemblyReferenceCollection _Assemblies;

    /// <summary>
    /// Fixed at construction. It decides key comparison for ProjectSymbols and AspBaseClasses and
    /// is passed to every FileReferencesCache.
    /// </summary>
    private bool _IsCaseSensitive;

    private bool _KeepMethods = true;
    /// <summary>
    /// Set in a finally block by the full BuildProjectSymbols, even when that build fails, and
    /// reset only by ClearProjectSymbols().
    /// </summary>
    private bool _ProjectSymbolsBuilt;
    /// <summary>
    /// Extension-method lookups per namespace or type. It is cleared whenever any file's symbols
    /// are cleared, because a lookup may depend on that file.
    /// </summary>
    private ExtensionMethodsCache _ExtensionsCache;
    /// <summary>
    /// Passed to every file reference cache and every disk cache write.
    /// </summary>
    private bool _KeepStrings;
    /// <summary>
    /// Static, so the setting is shared by every cache instance.
    /// </summary>
    private static bool _UseSeparateMembersStorage;

    /// <summary>
    /// Created on first access with the current CacheManager, which can be null for misc projects.
    /// </summary>
    private TypeMembersManager _MembersManager;

    /// <summary>
    /// Stays null for misc projects and projects without a Project, because the CacheManager getter
    /// never creates it for them.
    /// </summary>
    private SourceCacheManager _CacheManager;

    /// <summary>
    /// GetAspxNamespaces yields this namespace first for any non-empty tag prefix.
    /// </summary>
    private NamespaceInfo _AspxDefaultNamespace = new NamespaceInfo(@"System.Web.UI.WebControls", @"System.Web");
    /// <summary>
    /// Placeholder ASP.NET page base classes by full name, added only when the name is not yet
    /// indexed. AddSymbolToHashtable later lets the real declaration replace the indexed entry and
    /// drops the name from here.
    /// </summary>
    private Hashtable _AspBaseClasses;
    /// <summary>
    /// Built lazily by the WebConfigInfo getter, and set back to null when a web.config file is
    /// rebuilt.
    /// </summary>
    private WebConfigInfo _WebConfigInfo;
    /// <summary>
    /// Per-file TagPrefixInfoDictionary from Register directives. It is read by
    /// GetAspxNamespacesFromFile and saved to the disk cache.
    /// </summary>
    private Hashtable _TagPrefixHash;
    /// <summary>
    /// While true, SyncProjectSymbols returns at once and invalidated files accumulate.
    /// </summary>
    private bool _InvalidationIsDisabled;
    /// <summary>
    /// Static and shared by all instances. TryLoadFileSymbols sets it to true while cached symbols
    /// are merged, so AddExistingSymbol does not copy type members.
    /// </summary>
    private static bool _LoadMembersOnDemand;

    /// <summary>
    /// Takes key case sensitivity from the project's language.
    /// </summary>
    public ProjectSourceModelCache(ProjectElement project) :
      this(project, project.IsCaseSensitiveLanguage)
    {
    }
    
    public ProjectSourceModelCache(ProjectElement project, bool caseSensitive)
    {
      // Set the project that the cache is associated with

      AssignProject(project);

      // The index tables are created lazily, so they follow this flag whenever they are first
      // touched.
      _IsCaseSensitive = caseSensitive;
      _ExtensionsCache = new ExtensionMethodsCache();
      _XmlNamespacesList = new Hashtable();
      _FriendAssemblyNamesList = new Hashtable();
      _TagPrefixHash = new Hashtable();
    }

    /// <summary>
    /// Writes one diagnostic line to the "MyLog1" disk log and flushes right away, so the line is
    /// on disk even if the process stops soon after.
    /// </summary>
    private void LogSymbolAdding(IElement element, bool addNew)
    {
      string message = string.Empty;
      string method = "new";
      if (!addNew)
        method = "existing";
      message = string.Format("Adding {0} element - Name = {1}, ElementType = {2}, ChildrenCount = {3}",
        method, element.Name, element.ElementType.ToString(), element.Children.Count.ToString());
      DiskLogManager.SendLine("MyLog1", message);
      DiskLogManager.Flush("MyLog1");
    }

    /// <summary>
    /// Logs how many files an element is located in, which is how many locations have been merged
    /// into it.
    /// </summary>
    private void LogLocationCount(IElement element)
    {
      string message = string.Empty;
      message = string.Format("element - Name = {0}, FileCount = {1}",
        element.Name, element.Files.Count.ToString());
      DiskLogManager.SendLine("MyLog1", message);
      DiskLogManager.Flush("MyLog1");
    }
    /// <summary>
    /// Logs one action for a file to the same "MyLog1" log and flushes at once.
    /// </summary>
    private void LogFileProcessing(ISourceFile file, string action)
    {
      DiskLogManager.SendLine("MyLog1", string.Format("Processing {0}, {1}", file.Name, action));
      DiskLogManager.Flush("MyLog1");
    }
    /// <summary>
    /// Adds the project's default symbols as top-level index entries. Their parent is set to this
    /// cache first, so their location chain ends here rather than at some other tree. The false
    /// argument keeps them out of the members manager.
    /// </summary>
    private void EmitDefaultProjectSymbols()
    {
      ProjectElement project = Project;
      if (project == null)
        return;
      LanguageElementCollection defaultSymbols = project.GetDefaultProjectSymbols();
      if (defaultSymbols != null)
      {
        SetSourceModelParent(defaultSymbols);
        IElementCollection existingDefaultSymbols = new IElementCollection();
        existingDefaultSymbols.AddRange(defaultSymbols);
        AddToProjectSymbols(existingDefaultSymbols, false);
      }
    }
    /// <summary>
    /// Does nothing for a null or empty collection.
    /// </summary>
    private void SetParent(LanguageElementCollection symbols, LanguageElement parent)
    {
      if ((symbols == null) || (symbols.Count == 0))
        return;
      foreach (LanguageElement element in symbols)
        element.SetParent(parent);
    }
    private void SetSourceModelParent(LanguageElementCollection symbols)
    {
      SetParent(symbols, this);
    }
    /// <summary>
    /// Returns null for null input. Namespaces are requested from the converter, and every other
    /// element is converted.
    /// </summary>
    private LiteElement ConvertToLiteElement(LanguageElement element)
    {
      if (element == null)
        return null;
      if (ElementFilters.IsNamespace(element))
        return Converter.RequestNamespace(element as Namespace);
      return Converter.ConvertElement(element);
    }
    /// <summary>
    /// Walks down the chain of first children of a newly converted element while each level's full
    /// name is already indexed. It returns the deepest indexed match as the parent and, through
    /// child, the first level that is not indexed, detached from its parent. For a new chain A &gt;
    /// B &gt; class C with A and A.B indexed, the walk finds A, then A.B, then stops at C, so it
    /// returns indexed A.B with child C. If even the top level is not indexed, it returns null and
    /// child stays the element.
    /// </summary>
    private LiteElement FindCommonParent(LiteElement element, bool addRootNamespace, out LiteElement child)
    {
      child = element;
      if (element == null)
        return null;
      LiteElement parent = null;
      LiteElement current = element;

      while (true)
      {
        // An element with no children ends the walk, so a leaf is never looked up here.
        IElementCollection childElements = current.Children;
        if ((childElements == null) || (childElements.Count == 0))
          break;
        string currentFullName = GetSymbolFullName(current, addRootNamespace);
        if (currentFullName == null)
          break;
        object candidate = ProjectSymbols[currentFullName];
        if (candidate == null)
          break;
        parent = candidate as LiteElement;
        // The new namespace object at this level is dropped in favour of the indexed one, so its
        // file location is moved onto the indexed namespace.
        if (LiteModelUtils.IsNamespace(current))
          AddLocation(parent, current);
        // Only the first child is followed, so this lookup merges only single-branch chains; other
        // branches are merged later through AddSymbol.
        current = childElements[0] as LiteElement;
      }

      child = current;
      child.SetParent(null);

      return parent;
    }
    
    /// <summary>
    /// Attaches target under parent. The element argument is only checked for null.
    /// </summary>
    private void AddElement(IElement element, LiteElement target, LiteElement parent)
    {
      if ((element == null) || (target == null) || (parent == null))
        return;
      parent.AddChild(target);
    }
    /// <summary>
    /// Copies the target's first location (an empty range when it has none) to every lite ancestor
    /// above the target. The parent argument is only checked for null.
    /// </summary>
    private void AddLocations(LiteElement parent, LiteElement target)
    {
      if ((parent == null) || (target == null))
        return;
      TextRange range = TextRange.Empty;
      if ((target.Ranges != null) && (target.Ranges.Count > 0))
        range = target.FirstRange;
      SourceFile file = target.FirstFile as SourceFile;
      TextRange nameRange = target.FirstNameRange;
      AddLocationToParents(target, file, range, nameRange);
    }
    /// <summary>
    /// Copies the target's first file, range and name range to the given parent alone; the range is
    /// empty when the target has no ranges.
    /// </summary>
    private void AddLocation(LiteElement parent, LiteElement target)
    {
      if ((parent == null) || (target == null))
        return;
      TextRange range = TextRange.Empty;
      if ((target.Ranges != null) && (target.Ranges.Count > 0))
        range = target.FirstRange;
      SourceFile file = target.FirstFile as SourceFile;
      TextRange nameRange = target.FirstNameRange;
      parent.AddLocation(file, range, nameRange);
    }
    /// <summary>
    /// Attaches the element under the indexed root namespace element and records the element's
    /// file, with empty ranges, on the root namespace and all its lite ancestors.
    /// </summary>
    private void AddToRootNamespace(LiteElement element)
    {
      if (element == null)
        return;
      string rootNamespaceName = GetRootNamespaceName();
      if ((rootNamespaceName == null) || (rootNamespaceName.Length == 0))
        return;
      LiteElement parent = ProjectSymbols[rootNamespaceName] as LiteElement;
      if (parent != null)
      {
        parent.AddChild(element);
        SourceFile file = element.FirstFile as SourceFile;
        if (file != null)
          AddLocationToParents(element, file, SourceRange.Empty, SourceRange.Empty);
      }
    }
    /// <summary>
    /// Places a new top-level symbol. If part of its namespace chain is already indexed, only the
    /// unindexed remainder is hung under the deepest indexed level. Otherwise it goes under the
    /// root namespace when one exists and was requested, and in every other case it becomes a root
    /// element whose parent is the project.
    /// </summary>
    private void AddToRootElements(LiteElement element, bool addRootNamespace)
    {
      if (element == null)
        return;
      LiteElement child;
      LiteElement commonParent = FindCommonParent(element, addRootNamespace, out child);

      if ((commonParent == null) || (child == null))
      {
        string rootNamespaceName = GetRootNamespaceName();
        if (addRootNamespace && (rootNamespaceName != null) && (rootNamespaceName.Length > 0))
        {
          AddToRootNamespace(element);
          return;
        }
        element.SetParent(Project);
        RootElements.Add(element);
        return;
      }
      AddElement(element, child, commonParent);
    }

    private void RemoveFromRootElements(LiteElement element)
    {
      if (element == null)
        return;
      element.SetParent(null);
      RootElements.Remove(element);
    }

    /// <summary>
    /// Only types and namespaces, including ones wrapped in a TemplateModifier, ever enter the
    /// index.
    /// </summary>
    private bool IsProjectSymbol(IElement element)
    {
      if (IsTypeOrNamespaceSymbol(element))
        return true;
      return false;
    }

    /// <summary>
    /// Tests the element itself and, for a TemplateModifier with nodes, its first node only. So a
    /// template wrapper around a class counts as a type.
    /// </summary>
    private bool CheckSymbol(IElement element, Predicate<IElement> predicate)
    {
      if (predicate(element))
        return true;
      TemplateModifier templateModifier = element as TemplateModifier;
      if (templateModifier != null && templateModifier.NodeCount > 0)
      {
        IElement templatedRef = templateModifier.Nodes[0];
        return predicate(templatedRef);
      }
      return false;
    }

    private bool IsTypeOrNamespaceSymbol(IElement element) {
      return CheckSymbol(element, ElementFilters.IsTypeOrNamespace);
    }
    private bool IsTypeSymbol(IElement element) {
      return CheckSymbol(element, ElementFilters.IsType);
    }
    private bool IsMemberSymbol(IElement element) {
      return CheckSymbol(element, ElementFilters.IsMember);
    }
    /// <summary>
    /// Indexes the element and, recursively, its type and namespace descendants. The recursion
    /// stops at any node that is not a symbol, so members' children are never visited.
    /// </summary>
    private void AddSymbolToHashtable(LiteElement element, bool addRootNamespace)
    {
      if (element == null)
        return;
      if (!IsProjectSymbol(element))
        return;
      string elementFullName = GetSymbolFullName(element, addRootNamespace);
      if (elementFullName == null)
        return;
      // The first registration of a full name wins. A later element with the same name is only
      // merged through AddExistingSymbol.
      if (!ProjectSymbols.Contains(elementFullName))
        ProjectSymbols.Add(elementFullName, element);
      else
      {
        // The exception is an ASP.NET placeholder base class: the real declaration replaces it in
        // the index, and the name stops being a placeholder.
        if (AspBaseClasses.Contains(elementFullName))
        {
          ProjectSymbols[elementFullName] = element;
          AspBaseClasses.Remove(elementFullName);
        }
      }
      
      IElementCollection children = element.Children;
      for (int i = 0, count = children.Count; i < count; i++)
      {
        LiteElement symbol = children[i] as LiteElement;
        if (symbol != null)
          AddSymbolToHashtable(symbol, addRootNamespace);
      }
    }
    /// <summary>
    /// True when the name contains "." or "!", for example a namespace declared as "A.B" or a
    /// prototype role key.
    /// </summary>
    private bool ElementHasComplexName(IElement element)
    {
      return (element != null) && (element.Name != null) &&
        ((element.Name.IndexOf(STR_NameSeparator) >= 0) || (element.Name.IndexOf(STR_RoleSeparator) >= 0));
    }

    private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange)
    {
      AddLocationToParents(element, file, range, nameRange, false);
    }

    /// <summary>
    /// Walks up the lite parents from the element's parent and stops at the first parent that is
    /// not a LiteElement, such as the project or a file. With unique true, a parent that already
    /// lists a file of that name (ignoring case) is skipped, so repeated calls for one file add one
    /// location; in that mode file must not be null.
    /// </summary>
    private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange, bool unique)
    {
      if (element == null)
        return;
      LiteElement parent = element.Parent as LiteElement;
      while (parent != null)
      {
        if (!unique)
          parent.AddLocation(file, range, nameRange);
        else
          if (!FilesAreContain(parent.Files, file.Name))
            parent.AddLocation(file, range, nameRange);
        parent = parent.Parent as LiteElement;
      }
    }
    /// <summary>
    /// Runs MergeChildren on each direct child, which in turn recurses, so merging reaches every
    /// depth.
    /// </summary>
    private void MergeElementChildren(LiteElement element, bool addRootNamespace)
    {
      IElementCollection elementChildren = element.Children;
      for (int i = 0, count = elementChildren.Count; i < count; i++)
      {
        LiteElement symbol = elementChildren[i] as LiteElement;
        MergeChildren(symbol, addRootNamespace);
      }
    }
    private void MergeChildren(LiteElement element, bool addRootNamespace)
    {
      MergeChildren(element, addRootNamespace, true);
    }
    /// <summary>
    /// Collapses sibling types or namespaces that share a full name inside one element. The first
    /// occurrence is kept, the later one's children and first location move onto it, and the later
    /// one is replaced with null in the parent. For example, two "namespace B" blocks inside
    /// namespace A become one A.B holding both blocks' types and two locations.
    /// </summary>
    private void MergeChildren(LiteElement element, bool addRootNamespace, bool registerInTypeManager)
    {
      if ((element == null) || !IsTypeOrNamespaceSymbol(element))
        return;
      // Holds the first occurrence of each full name at this level only, so same-named symbols
      // under different parents are never merged here.
      Hashtable mergedTypes = new Hashtable();
      IElementCollection symbols = element.Children;
      for (int i = 0, count = symbols.Count; i < count; i++)
      {
        LiteElement symbol = symbols[i] as LiteElement;
        if (IsTypeOrNamespaceSymbol(symbol))
        {
          string symbolFullName = GetSymbolFullName(symbol, addRootNamespace);
          LiteElement existSymbol = mergedTypes[symbolFullName] as LiteElement;

          if (existSymbol != null)
          {
            IElementCollection symbolChildren = symbol.Children;

            for (int j = 0, jcount = symbolChildren.Count; j < jcount; j++)
              existSymbol.AddChild(symbolChildren[j] as LiteElement);
            
            element.ReplaceChild(symbol, null);

            TextRange range = TextRange.Empty;
            if ((symbol.Ranges != null) && (symbol.Ranges.Count > 0))
              range = symbol.FirstRange;
            SourceFile file = symbol.FirstFile as SourceFile;
            TextRange nameRange = symbol.FirstNameRange;
            existSymbol.AddLocation(file, range, nameRange);
          }
          else {
            // Only the surviving first occurrence is registered with the members manager.
            mergedTypes.Add(symbolFullName, symbol);
            if (registerInTypeManager)
              RegisterInTypeManagerIfNeeded(symbol);
          }
        }
      }
      MergeElementChildren(element, addRootNamespace);
    }

    /// <summary>
    /// Registers each cached type with the members manager at most once. Types that already have a
    /// manager, types that are not ICachedMemberType, and misc or project-less caches are skipped;
    /// a LiteTypeElement also gets a reference back to the manager.
    /// </summary>
    private void RegisterInTypeManagerIfNeeded(IElement type) {
      if (Project == null || Project.IsMiscProject)
        return;

      ICachedMemberType cachedType = type as ICachedMemberType;
      if (cachedType == null || cachedType.MembersManager != null)
        return;

      MembersManager.Add(cachedType, new MembersAccessPriority());
      LiteTypeElement liteType = type as LiteTypeElement;
      if (liteType != null)
        liteType.RegisterManager(MembersManager);
    }

    private void AddNewSymbol(LiteElement parent, IElement element, bool addRootNamespace)
    {
      AddNewSymbol(parent, element, addRootNamespace, true);
    }

    /// <summary>
    /// Converts the element if needed, registers it, merges its same-named children, places it in
    /// the tree and indexes it, in that order. Merging comes before indexing, so duplicate sibling
    /// names collapse into one entry before AddSymbolToHashtable walks the subtree.
    /// </summary>
    private void AddNewSymbol(LiteElement parent, IElement element, bool addRootNamespace, bool registerInTypeManager)
    {
      LiteElement symbol = element as LiteElement;
      if (symbol == null)
        symbol = ConvertToLiteElement(element as LanguageElement);
      if (symbol == null)
        return;

      if (registerInTypeManager)
        RegisterInTypeManagerIfNeeded(symbol);

      MergeChildren(symbol, addRootNamespace, registerInTypeManager);

      if (parent == null)
        AddToRootElements(symbol, addRootNamespace);
      else
        AddElement(element, symbol, parent);
      // Keys here come from the element's own FullName, with no root namespace prefix, whatever
      // addRootNamespace says.
      AddSymbolToHashtable(symbol, false);
    }

    /// <summary>
    /// Copies member nodes of a language element into the lite element, converting each one.
    /// </summary>
    private void AddSymbolMembers(LiteElement liteElement, LanguageElement element)
    {
      if ((liteElement == null) || (element == null))
        return;
      for (int i = 0, count = element.NodeCount; i < count; i++)
      {
        object node = element.Nodes[i];

        if (!IsMemberSymbol(node as IElement))
          continue;
        // process types as members of namespaces
        if (IsTypeOrNamespaceSymbol(liteElement))
        {
          if (IsTypeSymbol(node as IElement))
            continue;
        }

        LiteElement nodeLite = ConvertToLiteElement(node as LanguageElement);
        if (nodeLite != null)
          liteElement.AddChild(nodeLite);
      }
    }
    /// <summary>
    /// Same member copy for a type. Members that are already lite are reused, and the rest are
    /// converted.
    /// </summary>
    private void AddSymbolMembers(LiteElement liteElement, ITypeElement type)
    {
      if ((liteElement == null) || (type == null))
        return;
      for (int i = 0, count = type.Members.Count; i < count; i++)
      {
        IElement element = type.Members[i];
        if (!IsMemberSymbol(element))
          continue;
        // process types as members of namespaces
        if (IsTypeOrNamespaceSymbol(liteElement))
        {
          if (IsTypeSymbol(element))
            continue;
        }

        LiteElement nodeLite = element as LiteElement;
        if (nodeLite == null)
          nodeLite = ConvertToLiteElement(element as LanguageElement);

        if (nodeLite != null)
          liteElement.AddChild(nodeLite);
      }
    }
    /// <summary>
    /// Same member copy for a namespace, walking its Children instead of Nodes or Members.
    /// </summary>
    private void AddSymbolMembers(LiteElement liteElement, INamespaceElement namespaceElement)
    {
      if ((liteElement == null) || (namespaceElement == null))
        return;
      for (int i = 0, count = namespaceElement.Children.Count; i < count; i++)
      {
        IElement element = namespaceElement.Children[i];
        if (!IsMemberSymbol(element))
          continue;
        // process types as members of namespaces
        if (IsTypeOrNamespaceSymbol(liteElement))
        {
          if (IsTypeSymbol(element))
            continue;
        }

        LiteElement nodeLite = element as LiteElement;
        if (nodeLite == null)
          nodeLite = ConvertToLiteElement(element as LanguageElement);

        if (nodeLite != null)
          liteElement.AddChild(nodeLite);
      }
    }
    /// <summary>
    /// Adds each namespace reference child (a using or imports entry) as a global of the lite
    /// namespace, reusing lite nodes and converting the rest.
    /// </summary>
    private void AddNamespaceReferences(LiteNamespaceElement liteElement, INamespaceElement element)
    {
      if ((liteElement == null) || (element == null))
        return;
      for (int i = 0, count = element.Children.Count; i < count; i++)
      {
        IElement reference = element.Children[i] as INamespaceReference;
        if (reference != null)
        {
          LiteElement nodeLite = reference as LiteElement;
          if (nodeLite == null)
            nodeLite = ConvertToLiteElement(reference as LanguageElement);

          if (nodeLite != null)
            liteElement.AddGlobal(nodeLite);
        }
      }
    }
    /// <summary>
    /// Feeds each nested type or namespace node back through AddSymbol with the root namespace
    /// added, so nested declarations merge by full name exactly like top-level ones.
    /// </summary>
    private void AddLanguageElementChildrenSymbols(LiteElement liteElement, LanguageElement element)
    {
      for (int i = 0, count = element.NodeCount; i < count; i++)
      {
        object node = element.Nodes[i];
        LanguageElement symbol = node as LanguageElement;
        if ((symbol != null) && IsProjectSymbol(symbol))
          AddSymbol(liteElement, symbol);
      }
    }
    /// <summary>
    /// Same as the language-element variant, for elements that are not LanguageElement, using
    /// AllChildren.
    /// </summary>
    private void AddElementChildrenSymbols(LiteElement liteElement, IElement element)
    {
      IElementCollection children = element.AllChildren;
      for (int i = 0, count = children.Count; i < count; i++)
      {
        IElement childElement = children[i];
        if (IsProjectSymbol(childElement))
          AddSymbol(liteElement, childElement);
      }
    }
    /// <summary>
    /// Adds the element's first range and name range under the project's proxy for its source file.
    /// </summary>
    private void AddLocation(LiteElement lite, IElement element)
    {
      if ((lite == null) || (element == null))
        return;
      SourceFile file = SourceModelUtils.GetSourceFileProxy(element);
      lite.AddLocation(file, element.FirstRange, element.FirstNameRange);
    }
    /// <summary>
    /// Compares short names, ignoring case when the active language service is case-insensitive;
    /// that is the service's setting, not IsCaseSensitive.
    /// </summary>
    private bool ShortNamesAreEqual(LiteElement lite, LanguageElement element)
    {
      if ((lite == null) || (element == null))
        return false;
      return (String.Compare(lite.Name, element.Name, !ParserServices.LanguageService.IsCaseSensitive) == 0);
    }
    /// <summary>
    /// Compares full names without the root namespace prefix. Two elements that both lack a full
    /// name compare equal, because String.Compare treats two nulls as equal.
    /// </summary>
    private bool NamesAreEqual(IElement lite, IElement element)
    {
      if ((lite == null) || (element == null))
        return false;
      return (String.Compare(GetSymbolFullName(lite, false), GetSymbolFullName(element, false), !ParserServices.LanguageService.IsCaseSensitive) == 0);
    }
    /// <summary>
    /// Linear search of the lite type's secondary ancestors by full name. It returns the first
    /// match through secondaryAncestor.
    /// </summary>
    private bool ContainsSecondaryAncestor(LiteTypeElement liteType, ITypeReferenceExpression ancestor,
      out LiteTypeReferenceExpression secondaryAncestor)
    {
      secondaryAncestor = null;
      if ((liteType == null) || (ancestor == null))
        return false;
      for (int i = 0, count = liteType.SecondaryAncestors != null ? liteType.SecondaryAncestors.Count : 0; i < count; i++)
      {
        LiteTypeReferenceExpression liteAncestor = liteType.SecondaryAncestors[i] as LiteTypeReferenceExpression;
        if ((liteAncestor != null) && NamesAreEqual(liteAncestor, ancestor))
        {
          secondaryAncestor = liteAncestor;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Adds a location to each lite type parameter, paired by index with the incoming type's
    /// parameters. This happens only when the counts match: a stored type with two parameters and a
    /// part declaring none gets nothing.
    /// </summary>
    private void AddTypeParameters(LiteElement liteElement, ITypeElement type)
    {
      if ((liteElement == null) || (type == null))
        return;
      LiteTypeElement liteType = liteElement as LiteTypeElement;
      if (liteType == null)
        return;
      int typeCount = type.TypeParameters != null ? type.TypeParameters.Count : 0;
      int liteTypeCount = liteType.TypeParameters != null ? liteType.TypeParameters.Count : 0;
      if (typeCount != liteTypeCount)
        return;
      for (int i = 0; i < typeCount; i++)
      {
        ITypeParameter typeParameter = type.TypeParameters[i];
        LiteTypeParameterElement liteTypeParameter = liteType.TypeParameters[i] as LiteTypeParameterElement;
        AddLocation(liteTypeParameter, typeParameter);
      }
    }

    /// <summary>
    /// Merges a type part's primary ancestor into the stored type. A same-named ancestor just gains
    /// a location, and a stored type without a primary ancestor takes the new one. Any other
    /// ancestor is kept as a secondary one: stored base "Base" and a part naming "Other" put
    /// "Other" into the secondary list.
    /// </summary>
    private void AddPrimaryTypeAncestor(LiteTypeElement liteType, ITypeElement type)
    {
      if ((liteType == null) || (type == null))
        return;
      if (type.PrimaryAncestor == null)
        return;
      if (NamesAreEqual(liteType.PrimaryAncestor, type.PrimaryAncestor))
      {
        AddLocation(liteType.PrimaryAncestor as LiteElement, type.PrimaryAncestor);
        return;
      }
      // add primary ancestor in reference to lite cache
      LiteTypeReferenceExpression liteAncestor = type.PrimaryAncestor as LiteTypeReferenceExpression;
      if (liteAncestor == null)
        liteAncestor = Converter.ConvertElement(type.PrimaryAncestor as LanguageElement) as LiteTypeReferenceExpression;
      if ((liteAncestor != null) && (liteType.PrimaryAncestor == null))
      {
        liteType.SetPrimaryAncestor(liteAncestor);
        return;
      }
      AddSecondaryAncestor(liteAncestor, liteType);
    }
    /// <summary>
    /// Deduplicates by full name. An ancestor already present gains a location, and a new one is
    /// converted if needed and appended.
    /// </summary>
    private void AddSecondaryAncestor(ITypeReferenceExpression ancestorElement, LiteTypeElement liteType)
    {
      LiteTypeReferenceExpression liteAncestor = null;
      if (ContainsSecondaryAncestor(liteType, ancestorElement, out liteAncestor))
      {
        AddLocation(liteAncestor, ancestorElement);
        return;
      }
      // add ancesstor reference to cache
      liteAncestor = ancestorElement as LiteTypeReferenceExpression;
      if (liteAncestor == null)
        liteAncestor = Converter.ConvertElement(ancestorElement as LanguageElement) as LiteTypeReferenceExpression;
      if (liteAncestor != null)
        liteType.AddSecondaryAncestor(liteAncestor);
    }
    /// <summary>
    /// Feeds each non-null secondary ancestor of the incoming type through AddSecondaryAncestor, so
    /// each name appears once however many parts list it.
    /// </summary>
    private void AddSecondaryTypeAncestors(LiteTypeElement liteType, ITypeElement type)
    {
      if ((liteType == null) || (type == null))
        return;
      if (type.SecondaryAncestors == null)
        return;
      int count = type.SecondaryAncestors != null ? type.SecondaryAncestors.Count : 0;
      if (count == 0)
        return;
      for (int i = 0; i < count; i++)
      {
        ITypeReferenceExpression ancestorElement = type.SecondaryAncestors[i];
        if (ancestorElement != null)
          AddSecondaryAncestor(ancestorElement, liteType);
      }
    }
    /// <summary>
    /// The primary ancestor is handled first, because a conflicting primary falls through to the
    /// secondary list that the next step then deduplicates against.
    /// </summary>
    private void AddTypeAncestors(LiteElement liteElement, ITypeElement type)
    {
      if ((liteElement == null) || (type == null))
        return;
      LiteTypeElement liteType = liteElement as LiteTypeElement;
      // add pramary ancestor
      AddPrimaryTypeAncestor(liteType, type);
      // add all secondary ancestors with total ecclusion of duplicates
      AddSecondaryTypeAncestors(liteType, type);
    }
    /// <summary>
    /// Linear search by full attribute name. It returns the first match through liteAttr.
    /// </summary>
    private bool ContainsAttribute(LiteMemberElement member, IAttributeElement attr,
      out LiteAttributeElement liteAttr)
    {
      liteAttr = null;
      if ((member == null) || (member.Attributes == null))
        return false;
      IAttributeElementCollection liteAttrs = member.Attributes;
      for (int i = 0, count = liteAttrs.Count; i < count; i++)
      {
        LiteAttributeElement liteAttribute = liteAttrs[i] as LiteAttributeElement;
        if ((liteAttribute != null) && NamesAreEqual(liteAttribute, attr))
        {
          liteAttr = liteAttribute;
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// An attribute already on the member gains a location; a new one is converted if needed and
    /// added, so each attribute name appears once per merged type.
    /// </summary>
    private void AddAttribute(LiteMemberElement member, IAttributeElement attr)
    {
      if ((member == null) || (attr == null))
        return;
      LiteAttributeElement existingAttribute;
      if (ContainsAttribute(member, attr, out existingAttribute))
      {
        AddLocation(existingAttribute, attr);
        return;
      }
      // add attribute reference to cache
      existingAttribute = attr as LiteAttributeElement;
      if (existingAttribute == null)
        existingAttribute = Converter.ConvertElement(attr as LanguageElement) as LiteAttributeElement;
      if (existingAttribute != null)
        member.AddAttribute(existingAttribute);
    }
    /// <summary>
    /// Merges each attribute of the incoming type into the stored member. Nothing happens when the
    /// stored element is not a LiteMemberElement.
    /// </summary>
    private void AddAttributes(LiteElement liteElement, ITypeElement type)
    {
      LiteMemberElement liteMember = liteElement as LiteMemberElement;
      if ((liteMember == null) || (type == null) || (type.Attributes.Count == 0))
        return;
      for (int i = 0, count = type.Attributes.Count; i < count; i++)
        AddAttribute(liteMember, type.Attributes[i]);
    }

    /// <summary>
    /// Ranks visibilities from narrowest to widest: Local and Param 0, Private 1, Protected 2,
    /// Internal 3, ProtectedInternal 4, Public 5, Published 6. Illegal and unknown values rank -1.
    /// </summary>
    private int GetVisibilityWeight(MemberVisibility visibility) {
      switch (visibility) {
        case MemberVisibility.Illegal: return -1;
        case MemberVisibility.Local: return 0;
        case MemberVisibility.Param: return 0;
        case MemberVisibility.Private: return 1;
        case MemberVisibility.ProtectedInternal: return 4;
        case MemberVisibility.Protected: return 2;
        case MemberVisibility.Internal: return 3;
        case MemberVisibility.Public: return 5;
        case MemberVisibility.Published: return 6;
        default: return -1;
      }
    }

    /// <summary>
    /// Inverse of GetVisibilityWeight. Weight 0 always maps back to Local, so Param cannot come
    /// back from a weight.
    /// </summary>
    private MemberVisibility GetVisibilityFromWeight(int weight) {
      switch (weight) {
        case -1: return MemberVisibility.Illegal;
        case 0: return MemberVisibility.Local;
        case 1: return MemberVisibility.Private;
        case 2: return MemberVisibility.Protected;
        case 3: return MemberVisibility.Internal;
        case 4: return MemberVisibility.ProtectedInternal;
        case 5: return MemberVisibility.Public;
        case 6: return MemberVisibility.Published;
        default: return MemberVisibility.Illegal;
      }
    }

    /// <summary>
    /// Equal weights return the first value unchanged, so Param compared with Local stays Param.
    /// Internal (3) against Public (5) gives weight 5, which is Public.
    /// </summary>
    private MemberVisibility GetMaxVisibility(MemberVisibility first, MemberVisibility second) {
      int firstWeight = GetVisibilityWeight(first);
      int secondWeight = GetVisibilityWeight(second);
      if (firstWeight == secondWeight)
        return first;
      int maxWeight = Math.Max(firstWeight, secondWeight);
      return GetVisibilityFromWeight(maxWeight);
    }

    /// <summary>
    /// Widens the stored type to the widest visibility seen across its parts. A stored Private part
    /// followed by a Public part becomes Public, and the stored visibility never narrows.
    /// </summary>
    private void CorrectVisibilityIfNeeded(LiteElement liteElement, ITypeElement type) {
      LiteTypeElement liteType = liteElement as LiteTypeElement;
      if (liteType == null || type == null)
        return;

      if (liteType.Visibility == type.Visibility)
        return;

      liteType.Visibility = GetMaxVisibility(liteType.Visibility, type.Visibility);
    }

    /// <summary>
    /// Gives each indexed level of a dotted namespace name a location covering just its own
    /// segment, working backward from the end of the name. For "A.B.C" ending at offset 20: "C"
    /// gets 19..20, "B" gets 17..18 (the end moves to 18, the dot), and "A" gets 15..16. The walk
    /// stops at the first level that is not indexed.
    /// </summary>
    private void AddQualifiedNamespaceLocations(IElement element, bool addRootNamespace, SourceFile file) {
      string fullName = GetSymbolFullName(element, addRootNamespace);
      fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
      SourceRange nameTextRange = element.FirstNameRange;
      SourcePoint nameEnd = nameTextRange.End;
      SourcePoint nameStart = SourcePoint.Empty;
      while (fullName != null) {
        LiteNamespaceElement namespaceElement = ProjectSymbols[fullName] as LiteNamespaceElement;
        if (namespaceElement == null)
          return;
        int separatorIndex = fullName.LastIndexOf('.');
        // With no dot left, the segment is the whole remaining name, so its start is the end minus
        // its length.
        if (separatorIndex < 0) {
          // name of namespace
          nameStart = new SourcePoint(nameEnd.Line, nameEnd.Offset - fullName.Length);
        } else {
          // parent namespace name
          nameStart = new SourcePoint(nameEnd.Line, nameEnd.Offset - (fullName.Length - separatorIndex) + 1);
        }
        nameTextRange = new SourceRange(nameStart, nameEnd);
        namespaceElement.AddLocation(file, element.FirstRange, nameTextRange);
        if (separatorIndex < 0) // top namespace name
          return;
        fullName = fullName.Substring(0, separatorIndex); // name of parent namespace
        // The next segment ends on the dot, one offset before the current segment's start.
        nameEnd = new SourcePoint(nameStart.Line, nameStart.Offset - 1); // "." between names of parent and child namespaces
      }
    }

    /// <summary>
    /// Same backward walk as AddQualifiedNamespaceLocations, but for a dotted type name, and it
    /// visits every indexed level, type or namespace.
    /// </summary>
    private void AddQualifiedTypeLocations(IElement element, bool addRootNamespace, SourceFile fileNode)
    {
      string fullName = GetSymbolFullName(element, addRootNamespace);
      fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
      SourceRange nameTextRange = element.FirstNameRange;
      SourcePoint nameEnd = nameTextRange.End;
      SourcePoint nameStart = SourcePoint.Empty;
      bool first = true;

      while (fullName != null)
      {
        LiteElement symbol = ProjectSymbols[fullName] as LiteElement;
        if (symbol == null)
          return;

        int separatorIndex = fullName.LastIndexOf('.');
        if (separatorIndex < 0)
        {
          // type name!
          nameStart = new SourcePoint(nameEnd.Line, nameEnd.Offset - fullName.Length);
        }
        else
        {
          // parent namespace or type name
          nameStart = new SourcePoint(nameEnd.Line, nameEnd.Offset - (fullName.Length - separatorIndex) + 1);
        }
        nameTextRange = new SourceRange(nameStart, nameEnd);

        // The innermost level is skipped when it is a type, because AddExistingSymbol adds that
        // type's own location right after this walk.
        bool skipType = (first && IsTypeSymbol(symbol));
        if (!skipType)
          symbol.AddLocation(fileNode, element.FirstRange, nameTextRange);

        if (separatorIndex < 0)
          return;  // top namespace/type name
        fullName = fullName.Substring(0, separatorIndex); // name of parent namespace
        nameEnd = new SourcePoint(nameStart.Line, nameStart.Offset - 1); // "." between names of parent and child namespaces

        first = false;
      }
    }

    /// <summary>
    /// Merges another declaration of an already indexed symbol, such as a partial class part or a
    /// namespace reopened in another file. A differing location is recorded first. A type then
    /// gains attributes, ancestors, type parameter locations, members and wider visibility, and a
    /// namespace gains its using references and members. Nested symbols are always processed, even
    /// when the locations match.
    /// </summary>
    private void AddExistingSymbol(LiteElement liteElement, IElement element, bool addRootNamespace)
    {
      if (!LiteModelUtils.LocationsAreEqual(liteElement, element))
      {
        SourceFile file = SourceModelUtils.GetSourceFileProxy(element);

        // NOTE: Fix incorrect locations for qualified namespaces
        if (ElementFilters.IsNamespace(element) && ElementHasComplexName(element))
          AddQualifiedNamespaceLocations(element, addRootNamespace, file);
        else if (IsTypeSymbol(element) && ElementHasComplexName(element))
        {
          AddQualifiedTypeLocations(element, addRootNamespace, file);
          liteElement.AddLocation(file, element.FirstRange, element.FirstNameRange);
        }
        else
          liteElement.AddLocation(file, element.FirstRange, element.FirstNameRange);

        if (IsTypeSymbol(element))
        {
          ITypeElement type = element as ITypeElement;
          ICachedMemberType cachedMembersType = liteElement as ICachedMemberType;
          AddAttributes(liteElement, type);
          AddTypeAncestors(liteElement, type);
          AddTypeParameters(liteElement, type);
          // Members are not copied while cached symbols are being loaded, or when the stored
          // type's members have been released.
          if (!LoadMembersOnDemand)
            if (cachedMembersType == null || !cachedMembersType.MembersAreReleased) // do not put members on non realesed type
              AddSymbolMembers(liteElement, type);

          CorrectVisibilityIfNeeded(liteElement, type);
        }
        if (ElementFilters.IsNamespace(element))
        {
          INamespaceElement namespaceElement = element as INamespaceElement;
          AddNamespaceReferences(liteElement as LiteNamespaceElement, namespaceElement);
          AddSymbolMembers(liteElement, namespaceElement);
        }
      }

      if (element == null)
        return;

      // Nested declarations are found through Nodes for language elements and through AllChildren
      // otherwise.
      LanguageElement languageElement = element as LanguageElement;
      if (languageElement != null)
        AddLanguageElementChildrenSymbols(liteElement, languageElement);
      else
        AddElementChildrenSymbols(liteElement, element);

      // Runs last, so the member release reflects the part that was just merged.
      ReleasePartialTypeMembersIfNeeded(liteElement as ICachedMemberType, element as ICachedMemberType);
    }

    /// <summary>
    /// If the incoming part has its members released and the stored type does not, the stored type
    /// releases its members too, so a partial type never mixes loaded and released members.
    /// </summary>
    private void ReleasePartialTypeMembersIfNeeded(ICachedMemberType storedPartialType, ICachedMemberType newPartialTypePart) {
      if (storedPartialType == null || newPartialTypePart == null)
        return;

      if (!storedPartialType.MembersAreReleased && newPartialTypePart.MembersAreReleased) {
        storedPartialType.ReleaseMembers();
      }
    }

    /// <summary>
    /// For example "N.C.M" with role "Prototype" gives "N.C.M!Prototype".
    /// </summary>
    private string GetSymbolFullName(string fullName, string role)
    {
      return fullName + STR_RoleSeparator + role;
    }
    private string GetFullName(string first, string second)
    {
      return first + STR_NameSeparator + second;
    }
    private string GetSymbolRole(IElement element)
    {
      if (element == null)
        return string.Empty;
      if (element.ElementType == LanguageElementType.MethodPrototype)
        return STR_Prototype;
      return string.Empty;
    }
    private string GetSymbolFullName(IElement element)
    {
      return GetSymbolFullName(element, true);
    }
    /// <summary>
    /// Returns null for a null element or an empty FullName. The root namespace prefix is added
    /// only to LiteElements and only when asked. With root "App", a lite class named "Ui.Form"
    /// gives "App.Ui.Form", while a non-lite element keeps "Ui.Form".
    /// </summary>
    private string GetSymbolFullName(IElement element, bool addRootNamespace)
    {
      if (element == null)
        return null;
      string name = element.FullName;
      if ((name == null) || (name.Length == 0))
        return null;
      if (addRootNamespace && (element as LiteElement != null))
        name = AddRootNamespace(name);

      string role = GetSymbolRole(element);
      if (role != null && role.Length > 0)
        return GetSymbolFullName(name, role);
      return name;
    }
    /// <summary>
    /// Returns null when there is no project or the project does not support a root namespace.
    /// </summary>
    private string GetRootNamespaceName()
    {
      ProjectElement project = Project;
      if (project == null)
        return null;
      if (!project.SupportsRootNamespace)
        return null;
      return project.RootNamespace;
    }
    /// <summary>
    /// Returns an empty string for null or empty input, and the name unchanged when there is no
    /// root namespace.
    /// </summary>
    public string AddRootNamespace(string name)
    {
      if ((name == null) || (name.Length == 0))
        return string.Empty;
      string rootNamespaceName = GetRootNamespaceName();
      if ((rootNamespaceName == null) || (rootNamespaceName.Length == 0))
        return name;
      return GetFullName(rootNamespaceName, name);
    }

    private void AddSymbol(LiteElement parent, IElement element) {
      AddSymbol(parent, element, true);
    }

    private void AddSymbol(LiteElement parent, IElement element, bool addRootNamespace) {
      AddSymbol(parent, element, addRootNamespace, true);
    }

    /// <summary>
    /// Central merge step. A full name not yet indexed creates a new symbol, and an indexed one has
    /// this declaration merged into the stored symbol. For example, a second partial part of "N.C"
    /// from another file is merged and adds that file's location. Nameless elements are ignored.
    /// </summary>
    private void AddSymbol(LiteElement parent, IElement element, bool addRootNamespace, bool registerInTypeManager) {
      string elementFullName = GetSymbolFullName(element, addRootNamespace);
      if ((elementFullName == null) || (elementFullName.Length == 0))
        return;

      object foundObject = ProjectSymbols[elementFullName];
      if (foundObject == null) {
        AddNewSymbol(parent, element, addRootNamespace, registerInTypeManager);
      }
      else {
        AddExistingSymbol(foundObject as LiteElement, element, addRootNamespace);
      }
      // With the root namespace in play, the element's file is also recorded on the root namespace
      // chain.
      if (addRootNamespace)
        AddLocationToRootNamespace(element);
    }

    /// <summary>
    /// Records the element's file, with empty ranges, on the indexed root namespace and its
    /// ancestors. The file-name check means a file with many symbols adds one location, not one per
    /// symbol.
    /// </summary>
    private void AddLocationToRootNamespace(IElement element)
    {
      if (element == null)
        return;
      string rootNamespaceName = GetRootNamespaceName();
      if ((rootNamespaceName == null) || (rootNamespaceName.Length == 0))
        return;
      LiteElement rootNamespaceElement = ProjectSymbols[rootNamespaceName] as LiteElement;
      if (rootNamespaceElement == null)
        return;

      SourceFile file = element.FirstFile as SourceFile;
      file = SourceModelUtils.GetSourceFileProxy(file);
      if (file == null)
        return;
      if (!FilesAreContain(rootNamespaceElement.Files, file.Name))
        rootNamespaceElement.AddLocation(file, SourceRange.Empty, SourceRange.Empty);

      // NOTE: Fix missed locations for parents
      AddLocationToParents(rootNamespaceElement, file, SourceRange.Empty, SourceRange.Empty, true);
    }

    private void AddToProjectSymbols(IElementCollection symbols)
    {
      AddToProjectSymbols(symbols, true);
    }
    /// <summary>
    /// Adds only top-level type or namespace elements that belong to a project, each as a
    /// root-level symbol with the root namespace prefix. Nested symbols come in through merging.
    /// </summary>
    private void AddToProjectSymbols(IElementCollection symbols, bool registerInTypeManager)
    {
      if (symbols == null)
        return;
      for (int i = 0, count = symbols.Count; i < count; i++)
      {
        IElement element = symbols[i];
        if (element == null || element.Project == null)
          continue;
        if (!IsTypeOrNamespaceSymbol(element))
          continue;

        AddSymbol(null, element, true, registerInTypeManager);
      }
    }

    /// <summary>
    /// Replaces any previous table for the proxy. With addAsRoot (markup and generated files), the
    /// given symbols are handed to the cache; otherwise the cache is built from the parsed file.
    /// </summary>
    private void AddToFileReferencesCache(SourceFile proxy, SourceFile parsedFile, IElementCollection symbols, bool addAsRoot)
    {
      if (proxy == null)
        return;
      object fileTable = FileTables[proxy];
      if (fileTable != null)
        FileTables.Remove(proxy);

      FileReferencesCache cache = null;

      if (addAsRoot)
        cache = FileReferencesCache.Create(proxy, parsedFile, symbols, IsCaseSensitive, KeepStrings);
      else
        cache = FileReferencesCache.Create(proxy, parsedFile, IsCaseSensitive, KeepStrings);

      FileTables.Add(proxy, cache);
    }

    /// <summary>
    /// Runs RemoveChild for one file on each direct child of the symbol.
    /// </summary>
    private void RemoveChildren(LiteElement symbol, SourceFile proxy)
    {
      if ((symbol == null) || (proxy == null))
        return;
      IElementCollection children = symbol.Children;
      if (children == null)
        return;
      for (int i = 0, count = children.Count; i < count; i++)
        RemoveChild(children[i] as LiteElement, proxy);
    }
    /// <summary>
    /// Tells whether a symbol has any location in the file, using GetFileIndex, which compares
    /// names with case.
    /// </summary>
    private bool IsContainedIn(LiteElement symbol, SourceFile proxy)
    {
      if ((symbol == null) || (proxy == null))
        return false;
      ISourceFileCollection files = symbol.Files;
      int index = GetFileIndex(files, proxy);
      return (index >= 0);
    }
    /// <summary>
    /// Returns the index of the first location whose file name equals the proxy's name,
    /// case-sensitively, or -1.
    /// </summary>
    private int GetFileIndex(ISourceFileCollection files, SourceFile proxy)
    {
      if ((files == null) || (proxy == null))
        return -1;
      for (int i = 0, count = files.Count; i < count; i++)
      {
        ISourceFile file = files[i];
        if (String.Compare(file.Name, proxy.Name, false) == 0)
          return i;
      }
      return -1;
    }
    /// <summary>
    /// Removes one location of the file from a nested symbol. A LiteSolidElement is detached as
    /// soon as it loses any location. Other symbols are detached only when no location remains, and
    /// otherwise the removal continues into their children.
    /// </summary>
    private void RemoveChild(LiteElement symbol, SourceFile proxy)
    {
      if (!IsContainedIn(symbol, proxy))
        return;

      ISourceFileCollection fileNames = symbol.Files;
      int fileIndex = GetFileIndex(fileNames, proxy);
      symbol.RemoveLocationAt(fileIndex);
      if (symbol as LiteSolidElement != null)
      {
        RemoveFromParent(symbol);
        return;
      }

      fileNames = symbol.Files;
      if ((fileNames == null) || (fileNames.Count == 0))
      {
        RemoveFromParent(symbol);
        return;
      }

      RemoveChildren(symbol, proxy);
    }
    /// <summary>
    /// Root-level symbols have the project as their parent, so they leave RootElements. Other
    /// symbols are replaced with null in a parent that supports IElementModifier. In both cases the
    /// parent link is cleared.
    /// </summary>
    private void RemoveFromParent(LiteElement symbol)
    {
      IElement parent = symbol.Parent;
      if (parent == null)
        return;

      if (parent != Project)
      {
        IElementModifier parentModifier = parent as IElementModifier;
        if (parentModifier != null)
          parentModifier.ReplaceChild(symbol, null);
      }
      else
        RemoveFromRootElements(symbol);

      symbol.SetParent(null);
    }

    /// <summary>
    /// Strips every location that the file has on the symbol and on its descendants. It returns
    /// true only when the symbol has no location left and has been detached, so the caller may then
    /// drop its index key.
    /// </summary>
    private bool RemoveSymbol(SourceFile proxy, object key, LiteElement symbol)
    {
      if ((proxy == null) || (key == null) || (symbol == null))
        return false;
      lock (symbol)
      {
        // Workaround for incorrect handling of same files
        ISourceFileCollection fileNames = symbol.Files;

        int fileIndex = GetFileIndex(fileNames, proxy);
        // Loops because the same file can be listed more than once on a symbol, and each pass
        // removes one entry.
        while (fileIndex >= 0)
        {
          symbol.RemoveLocationAt(fileIndex);
          fileNames = symbol.Files;
          fileIndex = GetFileIndex(fileNames, proxy);
        }

        RemoveChildren(symbol, proxy);
        fileNames = symbol.Files;
        if ((fileNames != null) && (fileNames.Count != 0))
          return false;
        RemoveFromParent(symbol);
      }
      return true;
    }

    /// <summary>
    /// One path per name, in input order, with whatever the manager returns for each name.
    /// </summary>
    private StringCollection GetAssemblyPaths(StringCollection names) {
      StringCollection paths = new StringCollection();
      for (int i = 0; i < names.Count; i++)
        paths.Add(AssemblyReferenceManager.Instance.GetAssemblyPath(names[i]));

      return paths;
    }

    private IAssemblyModel GetAssemblyModel(IElement element) {
      if (element == null)
        return null;
      return element.AssemblyModel;
    }

    /// <summary>
    /// True only when the file's own project is a web site.
    /// </summary>
    private bool IsInsideWebSite(SourceFile file) {
      if (file == null)
        return false;
      ProjectElement project = file.Project;
      return project != null && project.IsWebSite;
    }

    private bool IsAspxFile(SourceFile file)
    {
      return SourceModelUtils.IsAspxFile(file);
    }

    /// <summary>
    /// Recognizes code-behind by ".aspx." in the path: "Default.aspx.cs" matches, while
    /// "Default.aspx" does not.
    /// </summary>
    private bool IsAspxCodeBehind(SourceFile file) {
      if (file == null)
        return false;
      string path = file.Name;
      return path != null && path.Contains(".aspx.");
    }

    private bool IsXamlFile(SourceFile file)
    {
      return CheckExtension(file, ".xaml");
    }

    /// <summary>
    /// Compares extensions ignoring case, so "Main.XAML" matches ".xaml". A file without an
    /// extension never matches.
    /// </summary>
    private bool CheckExtension(SourceFile file, string testExt)
    {
      if ((file == null) || (file.Name == null))
        return false;
      string fileName = file.Name;
      string ext = Path.GetExtension(fileName);
      if ((ext == null) || (ext.Length == 0))
        return false;
      if (String.Compare(ext, testExt, true) == 0)
        return true;
      return false;
    }

    private LanguageElement GetAspNuggetsTree(SourceFile file)
    {
      if (file == null)
        return null;
      return file.Code;
    }
    /// <summary>
    /// Gathers everything an ASP.NET page declares, in this order: inherits and namespace
    /// expressions from page, register and master directives, the nodes of each script definition,
    /// the file's Code tree, and the server control fields (inside a placeholder base class when
    /// one is built).
    /// </summary>
    private IElementCollection GetAspxSymbols(SourceFile file)
    {
      if (file == null)
        return null;
      IElementCollection aspSymbols = new IElementCollection();

      LanguageElementCollection directiveReferences = GetAspxDirectiveReferences(file);
      if (directiveReferences != null)
        aspSymbols.AddRange(directiveReferences);

      ElementTypeFilter filter = new ElementTypeFilter(typeof(HtmlScriptDefinition));
      ElementEnumerable htmlScripts = new ElementEnumerable(file, filter, true);
      foreach (LanguageElement element in htmlScripts)
      {
        HtmlScriptDefinition definition = element as HtmlScriptDefinition;
        if (definition != null)
          aspSymbols.AddRange(definition.Nodes);
      }

      LanguageElement aspNuggets = GetAspNuggetsTree(file);
      if (aspNuggets != null)
        aspSymbols.Add(aspNuggets);

      LanguageElementCollection serverControls = GetServerControls(file);
      if ((serverControls != null) && (serverControls.Count > 0))
        aspSymbols.AddRange(serverControls);
      return aspSymbols;
    }

    /// <summary>
    /// Returns the XAML partial class with its control fields, or an empty collection when the file
    /// has no class attribute.
    /// </summary>
    private IElementCollection GetXamlSymbols(SourceFile file) {
      if (file == null)
        return null;
      IElementCollection xamlSymbols = new IElementCollection();
      string nameQualifier = SourceModelUtils.GetXamlNamesQualifier(file);
      LanguageElementCollection xamlControls = GetXamlControls(file, nameQualifier);
      if (xamlControls != null && xamlControls.Count > 0)
        xamlSymbols.AddRange(xamlControls);
      return xamlSymbols;
    }

    /// <summary>
    /// Builds the XAML code-behind picture: each element yields fields that are added to the
    /// partial class named by the class attribute. It returns null without that attribute.
    /// Otherwise the result holds the namespace built around the class or, without one, the class
    /// itself.
    /// </summary>
    private LanguageElementCollection GetXamlControls(SourceFile file, string nameQualifier) {
      if (file == null)
        return null;

      LanguageElementCollection xamlDeclarations = new LanguageElementCollection();
      Namespace newNamespace;
      Class baseClass = GetXamlBaseClass(file, nameQualifier, out newNamespace);
      if (baseClass == null)
        return null;

      // Both plain HTML-style elements and server-control-style elements are scanned, so every
      // XAML tag can yield a field.
      LanguageElementType[] types = new LanguageElementType[] { LanguageElementType.HtmlElement, LanguageElementType.ServerControlElement };
      ElementEnumerable enumerable = new ElementEnumerable(file, types, true);
      foreach (HtmlElement node in enumerable) {
        LanguageElementCollection xamlControlDeclarations = GetXamlControlDeclarations(node, nameQualifier);
        if (xamlControlDeclarations != null) {
          if (baseClass != null)
            baseClass.AddNodes(xamlControlDeclarations);
          else {
            foreach (LanguageElement xamlControlDeclaration in xamlControlDeclarations) {
              xamlControlDeclaration.SetParent(file);
              xamlDeclarations.Add(xamlControlDeclaration);
            }
          }
        }
      }

      if (newNamespace != null)
        xamlDeclarations.Add(newNamespace);
      else if (baseClass != null)
        xamlDeclarations.Add(baseClass);
      return xamlDeclarations;
    }

    /// <summary>
    /// Turns each element accepted by ServerControlFilter into a field declaration. The fields go
    /// into the placeholder base class when GetAspxPageBaseClass built one, and that class is then
    /// the only entry returned.
    /// </summary>
    private LanguageElementCollection GetServerControls(SourceFile file)
    {
      if (file == null)
        return null;
      LanguageElementCollection serverControlDeclarations = new LanguageElementCollection();
      IElementFilter filter = new ServerControlFilter();
      ElementEnumerable enumerable = new ElementEnumerable(file, filter, true);
      Class baseClass = GetAspxPageBaseClass(file);
      foreach (HtmlElement node in enumerable)
      {
        LanguageElement declaration = GetAspxServerControlDeclaration(node);
        if (declaration != null)
        {
          if (baseClass != null)
            baseClass.AddNode(declaration);
          else
            serverControlDeclarations.Add(declaration);
        }
      }
      if (baseClass != null)
        serverControlDeclarations.Add(baseClass);
      return serverControlDeclarations;
    }

    /// <summary>
    /// Collects Register directives that carry both tagprefix and namespace. The first directive
    /// for a prefix wins and later ones are ignored, and the assembly attribute is optional.
    /// </summary>
    private TagPrefixInfoDictionary GetTagPrefixes(SourceFile file)
    {
      if (file == null)
        return null;

      TagPrefixInfoDictionary prefixes = new TagPrefixInfoDictionary();
      ElementEnumerable enumerate = new ElementEnumerable(file, LanguageElementType.RegisterDirective);
      foreach (RegisterDirective directive in enumerate)
      {
        HtmlAttribute attrTagPrefix = directive.Attributes["tagprefix"];
        if ((attrTagPrefix == null) || (attrTagPrefix.Value == null))
          continue;
        HtmlAttribute attrNamespace = directive.Attributes["namespace"];
        if ((attrNamespace == null) || (attrNamespace.Value == null))
          continue;
        HtmlAttribute attrAssembly = directive.Attributes["assembly"];
        if (prefixes.ContainsKey(attrTagPrefix.Value))
          continue;

        TagPrefixInfo info = new TagPrefixInfo();
        info.Name = attrTagPrefix.Value;
        info.Namespace = attrNamespace.Value;
        if (attrAssembly != null)
          info.Assembly = attrAssembly.Value;

        prefixes.AddTagPrefix(info);
      }
      return prefixes;
    }

    /// <summary>
    /// Maps a tag prefix to its namespace, first directive wins. For example TagPrefix "uc" with
    /// Namespace "My.Controls" gives "uc" → "My.Controls".
    /// </summary>
    public Hashtable GetAspxTagPrefixHash(SourceFile file)
    {
      if (file == null)
        return null;

      Hashtable tagPrefixHash = new Hashtable();
      ElementEnumerable enumerate = new ElementEnumerable(file, LanguageElementType.RegisterDirective);
      foreach (RegisterDirective directive in enumerate)
      {
        HtmlAttribute attrTagPrefix = directive.Attributes["tagprefix"];
        if ((attrTagPrefix == null) || (attrTagPrefix.Value == null))
          continue;
        HtmlAttribute attrNamespace = directive.Attributes["namespace"];
        if ((attrNamespace == null) || (attrNamespace.Value == null))
          continue;
        if (tagPrefixHash.Contains(attrTagPrefix.Value))
          continue;
        tagPrefixHash.Add(attrTagPrefix.Value, attrNamespace.Value);
      }
      return tagPrefixHash;
    }

    /// <summary>
    /// Parses an attribute value as an expression in the page's language, starting at the value's
    /// own line and offset, so the parsed ranges point into the markup file. The file must not be
    /// null.
    /// </summary>
    private Expression GetAspxAttributeExpression(SourceFile file, HtmlElement node, string attributeName)
    {
      if (node == null)
        return null;
      HtmlAttribute attr = node.Attributes[attributeName];
      if (attr == null)
        return null;
      string value = attr.Value;
      SourceRange attrValRange = attr.ValueRange;

      ILanguageService languageService = ParserServices.LanguageService;
      string languageID = languageService.GetLanguageID(file.AspPageLanguage);
      Expression result = languageService.ParseExpression(value, attrValRange.Start.Line, attrValRange.Start.Offset, languageID);
      if (result == null)
        return null;
      result.SetParent(file);
      return result;
    }
    
    /// <summary>
    /// Only the inherits and namespace attributes of a directive are turned into expressions, and
    /// only when they parse.
    /// </summary>
    private LanguageElementCollection GetAspxNodeAttributeSymbols(SourceFile file, HtmlElement page)
    {
      if (page == null)
        return null;

      LanguageElementCollection directiveReferences = new LanguageElementCollection();

      Expression expr;

      expr = GetAspxAttributeExpression(file, page, "inherits");
      if (expr != null)
        directiveReferences.Add(expr);

      expr = GetAspxAttributeExpression(file, page, "namespace");
      if (expr != null)
        directiveReferences.Add(expr);

      return directiveReferences;
    }
    /// <summary>
    /// Collects attribute expressions from every page, register and master directive in the file.
    /// </summary>
    private LanguageElementCollection GetAspxDirectiveReferences(SourceFile file)
    {
      if (file == null)
        return null;

      LanguageElementCollection result = new LanguageElementCollection();
      LanguageElementType[] elementTypes = new LanguageElementType[]{ LanguageElementType.PageDirective,
        LanguageElementType.RegisterDirective , LanguageElementType.MasterDirective};
      ElementEnumerable enumerable = new ElementEnumerable(file, elementTypes, true);
      foreach (HtmlElement directive in enumerable)
      {
        LanguageElementCollection directiveReferences = GetAspxNodeAttributeSymbols(file, directive);
        if (directiveReferences != null)
          result.Add(directiveReferences);
      }
      return result;
    }
    /// <summary>
    /// Builds a placeholder partial class for an ASP.NET page whose code-behind exists but is not a
    /// designer-backed web application file. Its name is the declared base type, without the root
    /// namespace and its dot when it starts with them.
    /// </summary>
    private Class GetAspxPageBaseClass(SourceFile fileNode)
    {
      if (fileNode == null)
        return null;
      if (!ParserServices.HasLanguageService)
        return null;

      ILanguageService languageService = ParserServices.LanguageService;
      if (!languageService.SupportsPartialClasses()) // no code behind possible
        return null;

      if (IsWebApplicationFile(fileNode, languageService)) // there is always a code behind
        return null;

      string codeBehindName = fileNode.CodeBehindFileName;
      if (codeBehindName == null || codeBehindName.Length == 0) // no code behind
        return null;
      string baseTypeName = fileNode.AspPageBaseType;
      if (baseTypeName == null || baseTypeName.Length == 0)
        return null;
      string rootNamespace = GetRootNamespaceName();
      // Root "App" with base "App.Pages.Home" gives "Pages.Home". "Application.X" is left alone,
      // because only the root name followed by a dot is stripped.
      if (!String.IsNullOrEmpty(rootNamespace) && baseTypeName.StartsWith(rootNamespace + STR_NameSeparator))
        baseTypeName = baseTypeName.Remove(0, rootNamespace.Length + STR_NameSeparator.Length);

      SourceRange range = fileNode.Range;

      Class baseClass = new Class(baseTypeName);
      baseClass.SetParent(fileNode);
      baseClass.SetRange(range);

      string key = baseClass.FullName;
      // Becomes a placeholder only when no real symbol has that name yet. A real declaration
      // indexed later replaces it through AddSymbolToHashtable.
      if (!ProjectSymbols.ContainsKey(key))
        AspBaseClasses[baseClass.FullName] = baseClass;
      return baseClass;
    }

    /// <summary>
    /// Looks for a designer file beside the page: each entry of SupportedFileExtensions, split at
    /// ';', is appended to Name + ".designer". The answer is true when such a file exists on disk
    /// and the project knows it.
    /// </summary>
    private bool IsWebApplicationFile(SourceFile fileNode, ILanguageService service) {
      if (String.IsNullOrEmpty(fileNode.Name) ||
        String.IsNullOrEmpty(service.SupportedFileExtensions)) {
        return false;
      }
      string fileName = fileNode.Name + ".designer";
      string[] extArray = service.SupportedFileExtensions.Split(';');
      if (extArray == null || extArray.Length == 0)
        return false;
      for (int i = 0; i < extArray.Length; i++) {
        string filePath = fileName + extArray[i];
        if (File.Exists(filePath) && Project.FindDiskFile(filePath) != null)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Finds the first attribute named with the qualified "Class" name. A dotted value goes to
    /// GetXamlBaseClassWithNamespace. Otherwise a partial class spanning the file is built, with
    /// its name range on the attribute value and the default XAML members.
    /// </summary>
    private Class GetXamlBaseClass(SourceFile file, string nameQualifier, out Namespace ns) {
      ns = null;
      if (file == null)
        return null;
      if (!ParserServices.HasLanguageService)
        return null;

      ILanguageService languageService = ParserServices.LanguageService;
      if (!languageService.SupportsPartialClasses()) // no code behind possible
        return null;

      string classValue = String.Empty;
      SourceRange classValRange = SourceRange.Empty;
      string namespaceValue = String.Empty;

      ElementEnumerable enumAttributes = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);
      string className = SourceModelUtils.GetXamlQualifiedName("Class", nameQualifier);
      foreach (HtmlAttribute attr in enumAttributes) {
        if (attr.Name == className) {
          classValue = attr.Value;
          classValRange = attr.ValueRange;
          break;
        }
      }
      if (String.IsNullOrEmpty(classValue))
        return null;

      if (classValue.Contains("."))
        return GetXamlBaseClassWithNamespace(classValue, classValRange, file, out ns);

      SourceRange range = file.Range;
      Class baseClass = new Class(classValue);
      baseClass.IsPartial = true;
      baseClass.SetParent(file);
      baseClass.SetRange(range);
      baseClass.NameRange = classValRange;
      AddXamlDefaultSymbols(baseClass);
      return baseClass;
    }

    /// <summary>
    /// Adds InitializeComponent and _contentLoaded, so code-behind references to them find a
    /// declaration in the index.
    /// </summary>
    private void AddXamlDefaultSymbols(Class type) {
      if (type == null)
        return;
      Method initializeMethod = new Method(String.Empty, "InitializeComponent");
      initializeMethod.MethodType = MethodTypeEnum.Void;
      type.AddNode(initializeMethod);
      Variable contentLoadedField = new Variable("System.Boolean", "_contentLoaded");
      type.AddNode(contentLoadedField);
    }

    /// <summary>
    /// Splits a dotted class value into namespace and class, each with its own range. For
    /// "App.Views.Main" with the value at offsets 10..24: nameIndex is 10, the class "Main" gets
    /// 20..24, and "App.Views" gets 10..19. A namespace is created only when its name differs from
    /// the root namespace, and the class is placed inside it or directly at file level.
    /// </summary>
    private Class GetXamlBaseClassWithNamespace(string name, SourceRange nameRange, SourceFile file, out Namespace newNamespace) {
      newNamespace = null;
      if (String.IsNullOrEmpty(name) || !name.Contains(".") || nameRange.IsEmpty || file == null)
        return null;

      int nameIndex = name.LastIndexOf(".") + 1;
      string className = name.Remove(0, nameIndex);
      SourceRange newNameRange = new SourceRange(nameRange.Start.Line, nameRange.Start.Offset + nameIndex,
        nameRange.End.Line, nameRange.End.Offset);

      string nsName = name.Substring(0, nameIndex - 1);
      SourceRange nsRange = new SourceRange(nameRange.Start.Line, nameRange.Start.Offset,
        nameRange.End.Line, nameRange.End.Offset - className.Length - 1);
      SourceRange fileRange = file.Range;
      if (nsName != GetRootNamespaceName()) {
        newNamespace = new Namespace(nsName);
        newNamespace.SetParent(file);
        newNamespace.SetRange(fileRange);
        newNamespace.NameRange = nsRange;
      }
      Class classDecl = new Class(className);
      classDecl.IsPartial = true;
      if (newNamespace != null) {
        classDecl.SetParent(newNamespace);
        classDecl.SetRange(newNamespace.Range);
        newNamespace.AddNode(classDecl);
      } else {
        classDecl.SetParent(file);
        classDecl.SetRange(fileRange);
      }
      classDecl.NameRange = newNameRange;
      AddXamlDefaultSymbols(classDecl);
      return classDecl;
    }

    /// <summary>
    /// The field name comes from the qualified Name attribute, then from a plain Name attribute,
    /// and otherwise is empty at the tag's name range. A closing tag gets an extra nameless field
    /// whose type reference sits on the closing tag name.
    /// </summary>
    private LanguageElementCollection GetXamlControlDeclarations(HtmlElement node, string nameQualifier) {
      if (node == null)
        return null;

      HtmlAttribute attrName = node.Attributes[SourceModelUtils.GetXamlQualifiedName("Name",
        nameQualifier)];
      if (attrName == null)
        attrName = node.Attributes["Name"];
      
      string id = String.Empty;
      SourceRange idLocation = node.NameRange;
      if (attrName != null) {
        id = attrName.Value;
        idLocation = attrName.ValueRange;
      }

      ServerControlElement serverControl = node as ServerControlElement;
      string tagName = serverControl == null ? node.Name : serverControl.TagName;
      SourceRange nodeNameRange = serverControl == null ? node.NameRange : serverControl.TagNameRange;
      SourceRange nodeCloseNameRange = serverControl == null ? node.CloseTagNameRange : serverControl.CloseTagNameRange;

      LanguageElementCollection htmlElements = new LanguageElementCollection();
      if (node.HasCloseTag && nodeCloseNameRange.IsEmpty == false)
        htmlElements.Add(GetXamlField(String.Empty, tagName, node.Range, SourceRange.Empty, nodeCloseNameRange));

      Variable htmlElement = GetXamlField(id, tagName, node.Range, idLocation, nodeNameRange);
      AddXamlFieldExpressions(htmlElement, node, nameQualifier);
      htmlElements.Add(htmlElement);
      return htmlElements;
    }

    /// <summary>
    /// Builds a field typed by the tag name, marked as an ASP.NET-style run-at-server tag. It
    /// carries a type reference at typeRange as both its member type and a detail node.
    /// </summary>
    private Variable GetXamlField(string name, string type, SourceRange range, SourceRange nameRange, SourceRange typeRange)
    {
      Variable field = new Variable(type, name);
      field.IsAspxTag = true;
      field.IsRunAtServer = true;
      field.SetRange(range);
      field.NameRange = nameRange;

      TypeReferenceExpression typeReference = new TypeReferenceExpression(type, typeRange);
      field.MemberTypeReference = typeReference;
      field.AddDetailNode(typeReference);

      return field;
    }

    /// <summary>
    /// Builds a field for a server control, typed by GetAspxServerControlType; controls with no
    /// resolvable type are skipped. In web sites the field is named by the control's id. In other
    /// projects the field is nameless and the id is attached as a reference expression, so the id
    /// is recorded as a use instead of a declaration.
    /// </summary>
    private LanguageElement GetAspxServerControlDeclaration(HtmlElement control)
    {
      if (control == null)
        return null;

      HtmlAttribute attrID = GetAspxServerControlId(control);
      string id = string.Empty;
      if (attrID != null)
        id = attrID.Value;
      SourceRange idLocation = control.NameRange;
      if (attrID != null)
        idLocation = attrID.ValueRange;

      string controlType = GetAspxServerControlType(control);
      if ((controlType == null) || (controlType.Length == 0))
        return null;
      
      // True for projects that are not web sites.
      bool webApplication = (Project != null) && !Project.IsWebSite;
      SourceFile file = control.FileNode;
      string fieldName = webApplication ? "" : id;
      Variable field = new Variable(controlType, fieldName);
      if (file != null)
        field.SetParent(file);
      field.SetRange(control.Range);
      field.NameRange = idLocation;
      AddAspxFieldExpressionsOrScriptCode(field, control);
      if (webApplication)
      {
        ElementReferenceExpression idDefinition = new ElementReferenceExpression(id);
        idDefinition.SetRange(idLocation);
        idDefinition.NameRange = idLocation;
        field.AddNode(idDefinition);
        field.NameRange = SourceRange.Empty;
      }

      field.IsAspxTag = true;
      field.IsRunAtServer = control.Attributes["runat"] != null;

      TypeReferenceExpression typeReference = new TypeReferenceExpression(controlType);
      field.MemberTypeReference = typeReference;
      field.AddDetailNode(typeReference);

      return field;
    }

    /// <summary>
    /// Adds clones of the attribute's script elements to the field, never the attribute's own
    /// nodes, and skips null entries.
    /// </summary>
    private void AddScriptCode(Variable field, HtmlAttribute attr) {
      if (field == null || attr == null || attr.ScriptCode == null)
        return;
      for (int i = 0, count = attr.ScriptCode.Count; i < count; i++) {
        LanguageElement element = attr.ScriptCode[i];
        if (element == null) {
          continue;
        }

        LanguageElement cloned = element.Clone() as LanguageElement;

        if (cloned != null) {
          field.AddNode(cloned);
        }
      }
    }

    /// <summary>
    /// An attribute holding script code contributes that code. Any other attribute becomes a
    /// reference to its value only when its lowercased name passes IsAspxFieldExpression, so
    /// OnClick="Button1_Click" adds a reference to "Button1_Click".
    /// </summary>
    private void AddAspxFieldExpressionsOrScriptCode(Variable field, HtmlElement control) {
      if (field == null || control == null)
        return;
      HtmlAttributeCollection attributes = control.Attributes;
      if (attributes == null || attributes.Count == 0)
        return;
      foreach (HtmlAttribute attr in attributes) {
        if (attr.ScriptCode != null && attr.ScriptCode.Count > 0) {
          AddScriptCode(field, attr);
          continue;
        }

        string name = attr.Name;
        if (name == null || name.Length == 0)
          continue;
        name = name.ToLower();
        if (!IsAspxFieldExpression(name))
          continue;

        ElementReferenceExpression reference = new ElementReferenceExpression(attr.Value);
        reference.SetRange(attr.ValueRange);
        reference.NameRange = attr.ValueRange;
        field.AddNode(reference);
      }
    }

    /// <summary>
    /// The opposite filter from the ASP.NET case: every attribute except those matched by
    /// IsXamlFieldExpression becomes a reference to its value. So Click="OnClick" adds a reference
    /// to "OnClick" and Width="100" adds one to "100".
    /// </summary>
    private void AddXamlFieldExpressions(Variable field, HtmlElement control, string nameQualifier) {
      if (field == null || control == null)
        return;
      HtmlAttributeCollection attributes = control.Attributes;
      if (attributes == null || attributes.Count == 0)
        return;
      foreach (HtmlAttribute attr in attributes) {
        string name = attr.Name.ToLower();
        if (name == null || name.Length == 0)
          continue;
        if (IsXamlFieldExpression(name, nameQualifier.ToLower()))
          continue;

        ElementReferenceExpression reference = new ElementReferenceExpression(attr.Value);
        reference.SetRange(attr.ValueRange);
        reference.NameRange = attr.ValueRange;
        field.AddNode(reference);
      }
    }

    /// <summary>
    /// Names attributes whose value names something in code: any name starting with "on", such as
    /// "onclick", plus the fixed names listed below. "text" returns false.
    /// </summary>
    private bool IsAspxFieldExpression(string name)
    {
      if (name == null || name.Length == 0)
        return false;
      if (name.StartsWith("on"))
        return true;
      if (name == "defaultbutton")
        return true;
      if (name == "controltovalidate")
        return true;
      if (name == "associatedcontrolid")
        return true;
      if (name == "contentplaceholderid")
        return true;
      if (name == "inherits")
        return true;
      return false;
    }

    /// <summary>
    /// Lists the XAML attributes excluded from references. Matching is exact, so "xmlns" is
    /// excluded but "xmlns:x" is not.
    /// </summary>
    private bool IsXamlFieldExpression(string name, string nameQualifier) {
      if (name == null || name.Length == 0)
        return false;
      if (name == "title" || name == "xmlns" || name == SourceModelUtils.GetXamlQualifiedName("class", nameQualifier) ||
        name == "content") {
        return true;   
      }
      return false;
    }

    private HtmlAttribute GetAspxServerControlId(HtmlElement control)
    {
      if (control == null)
        return null;

      return control.Attributes["id"];
    }

    /// <summary>
    /// A type attribute is returned as is unless the control is an input control. An unprefixed tag
    /// maps to an HtmlControls type. "asp:Button" becomes "System.Web.UI.WebControls.Button", and
    /// "uc:Grid" with uc → "My.Ctl" becomes "My.Ctl.Grid"; an unknown prefix gives the bare name.
    /// tagPrefixHash must not be null for prefixed non-asp tags.
    /// </summary>
    public string GetAspxServerControlType(HtmlElement control, Hashtable tagPrefixHash)
    {
      if (control == null)
        return null;
      string name = control.Name;
      string type = null;

      HtmlAttribute attrType = control.Attributes["type"];
      if (attrType != null)
      {
        type = attrType.Value;
        if (!HtmlControlHelper.IsInputControl(control))
          return type; // do not resolve for aspx: type attribute
      }

      int separatorIndex = name.IndexOf(":");
      // A colon at position 0 counts as no prefix, so ":x" is treated as an HTML tag.
      if (separatorIndex <= 0)
        return GetHtmlControlType(name, type);

      string typeWithoutPrefix = name.Substring(separatorIndex + 1);
      string prefix = name.Substring(0, separatorIndex);

      if (String.Compare(prefix, "asp", true) == 0)
        return GetFullName("System.Web.UI.WebControls", typeWithoutPrefix);

      if (tagPrefixHash.Contains(prefix))
      {
        string ns = tagPrefixHash[prefix] as string;
        return ns + "." + typeWithoutPrefix;
      }

      return typeWithoutPrefix;
    }

    /// <summary>
    /// Like the overload above, but a prefixed tag such as "asp:Button" is returned whole, leaving
    /// prefix resolution to GetAspxNamespaces.
    /// </summary>
    public string GetAspxServerControlType(HtmlElement control)
    {
      if (control == null)
        return null;
      string name = control.Name;
      string type = null;

      HtmlAttribute attrType = control.Attributes["type"];
      if (attrType != null)
      {
        type = attrType.Value;
        if (!HtmlControlHelper.IsInputControl(control))
          return type; // do not resolve for aspx: type attribute
      }

      int separatorIndex = name.IndexOf(":");
      if (separatorIndex <= 0)
        return GetHtmlControlType(name, type);

      return name;
    }

    /// <summary>
    /// Qualifies the simple name that HtmlControlHelper picks for the tag and type with the
    /// HtmlControls namespace.
    /// </summary>
    private string GetHtmlControlType(string tagName, string type)
    {
      string typeWithoutPrefix = HtmlControlHelper.GetSimpleTypeName(tagName, type);
      return GetFullName("System.Web.UI.HtmlControls", typeWithoutPrefix);
    }

    /// <summary>
    /// Parses generated code and reparents its top-level nodes to the original file, so symbols
    /// from XSD, ResX or WSDL files point back at that file. Empty content or a failed parse gives
    /// null.
    /// </summary>
    private IElementCollection GetSymbolsFromContent(SourceFile file, string content, string language)
    {
      if (string.IsNullOrEmpty(content))
        return null;
      SourceFile parsedFile = SourceFile.Parse(content, language);
      if (parsedFile == null)
        return null;
      IElementCollection symbols = new IElementCollection();
      foreach (LanguageElement element in parsedFile.Nodes)
      {
        symbols.Add(element);
        element.SetParent(file);
      }
      return symbols;
    }

    /// <summary>
    /// Generates typed DataSet code in C# from the schema file. Any exception is logged and gives
    /// null, so a bad schema only leaves the file without symbols.
    /// </summary>
    private IElementCollection GetXsdFileSymbols(SourceFile file)
    {
      string fileName = file.Name;
      if (string.IsNullOrEmpty(fileName))
        return null;
      try
      {
        // Convert xsd file to dataset.
        SchemaGenerator generator = new SchemaGenerator();
        const string language = "CSharp";
        string dataSetCode = generator.GenerateDataSetFromFile(fileName, language);
        return GetSymbolsFromContent(file, dataSetCode, language);
      }
      catch (Exception e)
      {
        Log.SendExceptionSync(e);
        return null;
      }
    }

    /// <summary>
    /// Generates C# resource class code from the ResX file. Any exception is logged and gives null.
    /// </summary>
    private IElementCollection GetResXFileSymbols(SourceFile file) {
      try {
        string fileName = file.Name;
        if (string.IsNullOrEmpty(fileName))
          return null;

        ResXCodeGenerator generator = new ResXCodeGenerator();
        const string language = "CSharp";
        string resourceCode = generator.GenerateFromFile(fileName, language);
        return GetSymbolsFromContent(file, resourceCode, language);
      } catch (Exception e) {
        Log.SendExceptionSync(e);
        return null;
      }
    }

    /// <summary>
    /// Generates C# proxy code from the WSDL file. Any exception is logged and gives null.
    /// </summary>
    private IElementCollection GetWsdlFileSymbols(SourceFile file)
    {
      string fileName = file.Name;
      if (string.IsNullOrEmpty(fileName))
        return null;
      try
      {
        WsdlCodeGenerator generator = new WsdlCodeGenerator();
        const string language = "CSharp";
        string dataSetCode = generator.GenerateCodeFromFile(fileName, language);
        return GetSymbolsFromContent(file, dataSetCode, language);
      }
      catch (Exception e)
      {
        Log.SendExceptionSync(e);
        return null;
      }
    }

    /// <summary>
    /// Returns only the top-level nodes of the file. Nested declarations are reached later, when
    /// AddSymbol merges each one.
    /// </summary>
    private IElementCollection GetCodeFileSymbols(SourceFile file)
    {
      IElementCollection aspSymbols = new IElementCollection();

      for (int i = 0, count = file.NodeCount; i < count; i++)
      {
        LanguageElement element = file.Nodes[i] as LanguageElement;
        if (element != null)
          aspSymbols.Add(element);
      }
      return aspSymbols;
    }

    /// <summary>
    /// Records the file's macro calls under its name, creating the table on first use.
    /// </summary>
    private void AddMacros(SourceFile file)
    {
      if (file == null)
        return;
      if (_MacroCallsFilePaths == null)
        _MacroCallsFilePaths = new DefinesNames();
      List<string> filePaths = file.MacrosCalls;
      _MacroCallsFilePaths.AddDefineNames(filePaths, file.Name);
    }

    /// <summary>
    /// Rebuilds one file's friend assembly and xmlns lists from its converted symbols, and drops
    /// both merged caches so the next read includes the change.
    /// </summary>
    private void ProcessGlobalAttributes(SourceFile file, IElementCollection liteElements) {
      if (file == null || liteElements == null || liteElements.Count == 0)
        return;

      lock (this) {
        _XmlNamespacesCache = null;
        _FriendAssemblyNamesCache = null;
        XmlNamespaces nsList = new XmlNamespaces();
        FriendAssemblies friendList = new FriendAssemblies();

        ProcessGlobalAttributes(liteElements, nsList, friendList);

        _XmlNamespacesList[file] = nsList;
        _FriendAssemblyNamesList[file] = friendList;
      }
    }

    /// <summary>
    /// Walks the element tree: attributes are processed, other non-type elements (such as
    /// namespaces) are descended into, and types are not entered. Only assembly-level attributes
    /// outside types are seen.
    /// </summary>
    private void ProcessGlobalAttributes(System.Collections.IList coll, XmlNamespaces xmlNamespaces, FriendAssemblies friendAssemblies) {
      if (coll == null || xmlNamespaces == null || friendAssemblies == null)
        return;

      foreach (object o in coll) {
        IElement element = o as IElement;
        if (element != null) {
          IAttributeElement attr = element as IAttributeElement;
          if (attr != null) {
            ProcessGlobalAttribute(attr, xmlNamespaces, friendAssemblies);
            continue;
          }
          ITypeElement type = element as ITypeElement;
          if (type == null)
            ProcessGlobalAttributes(element.Children, xmlNamespaces, friendAssemblies);
        }
      }
    }

    private void ProcessGlobalAttribute(IAttributeElement attr, XmlNamespaces xmlNamespaces, FriendAssemblies friendAssemblies) {
      if (attr == null || xmlNamespaces == null || friendAssemblies == null)
        return;

      ProcessXmlnsDefinitionAttribute(attr, xmlNamespaces);
      ProcessInternalVisibleToAttribute(attr, friendAssemblies);
    }

    /// <summary>
    /// Accepts InternalsVisibleTo with exactly one argument. A string literal is stored at once;
    /// any other expression is kept unresolved until FriendAssemblyNames resolves it.
    /// </summary>
    private void ProcessInternalVisibleToAttribute(IAttributeElement attr, FriendAssemblies friendAssemblies) {
      if (attr == null || attr.Name != STR_InternalVisibleTo ||
        attr.Arguments == null || attr.Arguments.Count != 1 ||
        friendAssemblies == null) {
        return;
      }

      IExpression expr = attr.Arguments[0];
      string primitiveString = GetPrimitiveString(expr, false);
      if (!String.IsNullOrEmpty(primitiveString)) {
        friendAssemblies.Add(primitiveString);
      } else {
        friendAssemblies.AddUnresolved(expr);
      }
    }

    /// <summary>
    /// Needs at least two arguments, and the third is read as the assembly only when there are
    /// exactly three. If either the xml namespace or the CLR namespace is not a literal, all three
    /// expressions are kept for later resolution.
    /// </summary>
    private void ProcessXmlnsDefinitionAttribute(IAttributeElement attr, XmlNamespaces xmlNamespaces) {
      if (attr == null || attr.Name != STR_XmlnsDefinition ||
        attr.Arguments == null || attr.Arguments.Count < 2 ||
        xmlNamespaces == null) {
        return;
      }
      int attrArgCount = attr.Arguments.Count;
      IExpression exprXml = attr.Arguments[0];
      IExpression exprNs = attr.Arguments[1];
      IExpression exprAssembly = attrArgCount == 3 ? attr.Arguments[2] : null;

      string xmlNamespace = GetPrimitiveString(exprXml, false);
      string namespaceName = GetPrimitiveString(exprNs, false);
      string assemblyName = GetPrimitiveString(exprAssembly, false);
      if (String.IsNullOrEmpty(xmlNamespace) || String.IsNullOrEmpty(namespaceName)) {
        xmlNamespaces.AddUnresolved(exprXml, exprNs, exprAssembly);
        return;
      }

      xmlNamespaces.Add(xmlNamespace, namespaceName, assemblyName);
    }

    /// <summary>
    /// Without resolve, only a string literal yields text. With resolve, it also evaluates "+"
    /// concatenations and follows a reference to a const declaration: Prefix + "Tests" with const
    /// Prefix = "My." gives "My.Tests". Anything else gives an empty string.
    /// </summary>
    private string GetPrimitiveString(IExpression expr, bool resolve) {
      if (expr == null)
        return String.Empty;

      IPrimitiveExpression primitive = expr as IPrimitiveExpression;
      if (primitive == null || primitive.PrimitiveType != PrimitiveType.String) {
        if (!resolve)
          return String.Empty;

        IBinaryOperatorExpression binary = expr as IBinaryOperatorExpression;
        if (binary != null && binary.BinaryOperator == BinaryOperatorType.Add)
          return GetPrimitiveStringFromBinary(binary);

        IElementCollection declarations = new SourceTreeResolver().FindDeclarationForExpression(expr);
        if (declarations == null || declarations.Count == 0)
          return String.Empty;

        IConstElement constElement = declarations[0] as IConstElement;
        if (constElement == null || !constElement.IsConst || constElement.Expression == null)
          return String.Empty;

        return GetPrimitiveString(constElement.Expression, resolve);
      }

      return primitive.Value as String;
    }

    /// <summary>
    /// Joins the two resolved sides; a side that cannot be resolved adds an empty string.
    /// </summary>
    private string GetPrimitiveStringFromBinary(IBinaryOperatorExpression binaryOperator) {
      if (binaryOperator == null || binaryOperator.BinaryOperator != BinaryOperatorType.Add)
        return String.Empty;
      string left = GetPrimitiveString(binaryOperator.LeftSide, true);
      string right = GetPrimitiveString(binaryOperator.RightSide, true);
      return left + right;
    }

    /// <summary>
    /// Walks backward so that RemoveAt never shifts entries not yet visited. Entries that still
    /// cannot be resolved stay for the next rebuild.
    /// </summary>
    private void ResolveUnresolvedXmlNamespaces(XmlNamespaces xmlns) {
      if (xmlns == null || xmlns.UnresolvedNamespaces.Count == 0)
        return;

      for (int i = xmlns.UnresolvedNamespaces.Count - 1; i >= 0; i--) {
        NamespaceInfoUnresolved info = xmlns.UnresolvedNamespaces[i];
        string xmlNs = GetPrimitiveString(info.XmlNamespace as IExpression, true);
        string ns = GetPrimitiveString(info.NamespaceName as IExpression, true);
        string asmName = GetPrimitiveString(info.AssemblyName as IExpression, true);
        if (String.IsNullOrEmpty(xmlNs) || String.IsNullOrEmpty(ns))
          continue;
        xmlns.Add(xmlNs, ns, asmName);
        xmlns.UnresolvedNamespaces.RemoveAt(i);
      }
    }

    /// <summary>
    /// Walks backward for the same reason; only resolved expressions leave the unresolved list.
    /// </summary>
    private void ResolveUnresolvedFriendAssemblies(FriendAssemblies friendAssemblies) {
      if (friendAssemblies == null || friendAssemblies.UnresolvedExpressions.Count == 0)
        return;

      for (int i = friendAssemblies.UnresolvedExpressions.Count - 1; i >= 0; i--) {
        IExpression expr = friendAssemblies.UnresolvedExpressions[i] as IExpression;
        string resolved = GetPrimitiveString(expr, true);
        if (!String.IsNullOrEmpty(resolved)) {
          friendAssemblies.Add(resolved);
          friendAssemblies.UnresolvedExpressions.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// True while the shared parse worker thread is parsing.
    /// </summary>
    private bool ParserThreadIsActive()
    {
      return ParseWorkerThread.Instance.IsParsing;
    }

    private bool FilesAreContain(ISourceFileCollection files, string fileName)
    {
      int dummyIndex;
      return FilesAreContain(files, fileName, out dummyIndex);
    }

    /// <summary>
    /// Compares file names ignoring case and returns the first matching index through fileIndex, or
    /// -1.
    /// </summary>
    private bool FilesAreContain(ISourceFileCollection files, string fileName, out int fileIndex) {
      fileIndex = -1;
      if (files == null)
        return false;

      for (int i = 0; i < files.Count; i++)
      {
        if (string.Compare(files[i].Name, fileName, true) == 0)
        {
          fileIndex = i;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null while parsing is in progress. Otherwise it applies pending invalidations, then
    /// searches the file's own table, then the shared root tree.
    /// </summary>
    private IElement FindElementInSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation) {
      if (fileNode == null)
        return null;
      if (ParserThreadIsActive())
        return null;
      SyncProjectSymbols();

      IElement result = FindElementInFileSnapshotStructure(fileNode, element, nameLocation);
      if (result != null)
        return result;

      if (_RootElements == null || _RootElements.Count == 0)
        return null;
      return FindElementInSnapshotStructure(_RootElements, fileNode.Name, element, nameLocation);
    }

    /// <summary>
    /// Searches the lite elements stored in the file's reference table.
    /// </summary>
    private IElement FindElementInFileSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation) {
      if (fileNode == null || element == null) {
        return null;
      }
      FileReferencesCache fileReference = FileTables[fileNode] as FileReferencesCache;
      if (fileReference == null) {
        return null;
      }
      IElementCollection elements = fileReference.LiteElements;
      return FindElementInSnapshotStructure(elements, fileNode.Name, element, nameLocation);
    }

    /// <summary>
    /// True when both elements share a Name and have equal name ranges at the given location index.
    /// </summary>
    private bool CompareLocations(IElement first, IElement second, int index) {
      if (first == null || second == null)
        return false;

      if (first.Name != second.Name)
        return false;

      if (first.NameRanges == null || first.NameRanges.Count <= index)
        return false;

      if (second.NameRanges == null || second.NameRanges.Count <= index)
        return false;

      if (first.NameRanges[index] != second.NameRanges[index])
        return false;

      return true;
    }

    private bool ElementIsLambdaExpression(IElement element) {
      return element != null && (element is LiteLambdaExpression || element is LambdaExpression);
    }

    private bool ElementIsInExpression(IElement element) {
      return element != null && (element is LiteInExpression || element is InExpression);
    }

    /// <summary>
    /// Depth-first search for the lite element whose name starts at nameLocation in the given file.
    /// The name range is taken from the location whose index matches that file. A match must also
    /// agree on IsFakeNode and must not be a lambda or an in-expression; implicit variables match
    /// only through their method's ImplicitVariable with the same method location.
    /// </summary>
    private IElement FindElementInSnapshotStructure(IElementCollection scopes, string fileName, IElement element, TextPoint nameLocation) {
      for (int i = 0, count = scopes.Count; i < count; i++) {
        IElement scope = scopes[i];
        ISourceFile file = scope.FirstFile;
        if (file == null)
          continue;

        int locationIndex = -1;
        // For a scope whose first file is another file, the index of the searched file among its
        // locations is used, so multi-file symbols such as partial classes still match.
        if (String.Compare(file.Name, fileName, true) != 0) {
          ISourceFileCollection files = scope.Files;
          if (files == null || files.Count == 0)
            continue;
          if (!FilesAreContain(files, fileName, out locationIndex))
            continue;
        }
        else
          locationIndex = 0;

        if (locationIndex >= 0) {
          TextRange nameRange = TextRange.Empty;
          if (locationIndex == 0)
            nameRange = scope.FirstNameRange;
          else {
            ITextRangeCollection nameRanges = scope.NameRanges;
            if (nameRanges != null && locationIndex < nameRanges.Count)
              nameRange = nameRanges[locationIndex];
          }
          if (nameRange.Start == nameLocation &&
            scope.IsFakeNode == element.IsFakeNode &&
            !ElementIsLambdaExpression(scope) && !ElementIsInExpression(scope)) {
            // An implicit variable is never returned here, even at the right position.
            if (element as BaseVariable == null || !(element as BaseVariable).IsImplicit)
              return scope;
          }

          if (scope is IMethodElement) {
            IMethodElement method = (IMethodElement)scope;
            if (method.ImplicitVariable != null) {
              IBaseVariable implicitVariable = method.ImplicitVariable;
              if (implicitVariable.Name == element.Name) {
                IElement copyParent = element.Parent;
                if (CompareLocations(method, copyParent, locationIndex))
                  return implicitVariable;
              }
            }
          }

          // Descends into every scope located in the file, whether or not the scope itself
          // matched.
          IElement result = FindElementInSnapshotStructure(scope.Children, fileName, element, nameLocation);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// True when the searched element is an expression, when the scope is not an expression, or
    /// when the scope is an anonymous method.
    /// </summary>
    private bool CanSearchInsideChildren(IElement scope, IElement element) {
      if (scope == null || element == null)
        return false;

      if (element is IExpression)
        return true;
      if (!(scope is IExpression))
        return true;
      if (scope is IAnonymousMethodExpression)
        return true;

      return false;
    }

    /// <summary>
    /// Materializes the lazy snapshot into the given collection.
    /// </summary>
    private void CollectFileSnapshotList(IElementCollection collection, string fileName, IElementCollection elements, bool syncProjectSymbols) {
      IEnumerable<IElement> traversalList = CollectFileSnapshotList(fileName, elements, syncProjectSymbols);
      if (traversalList != null) {
        foreach (IElement element in traversalList) {
          collection.Add(element);
        }
      }
    }

    private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IElementCollection elements, bool syncProjectSymbols) {
      if (elements == null)
        yield break;
      IEnumerable<IElement> traversalList = CollectFileSnapshotList(fileName, elements.GetEnumerable(), syncProjectSymbols);
      if (traversalList == null)
        yield break;
      foreach (IElement element in traversalList)
        yield return element;
    }

    /// <summary>
    /// Yields elements located only in this file whole. Elements spanning several files, such as a
    /// namespace or a partial class, are descended into so only their parts from this file appear.
    /// With namespace N in a.cs and b.cs, the snapshot of a.cs yields N's children located only in
    /// a.cs, never N. Because the method is lazy, a sync runs when enumeration starts and again at
    /// each nested level.
    /// </summary>
    private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IEnumerable<IElement> elements, bool syncProjectSymbols) {
      if (elements == null || fileName == null || fileName.Length == 0)
        yield break;
      if (syncProjectSymbols)
        SyncProjectSymbols();
      foreach (IElement element in elements) {
        ISourceFileCollection files = element.Files;
        if (files == null || files.Count == 0)
          continue;
        else if (!FilesAreContain(files, fileName))
          continue;
        if (element.Files.Count == 1)
          yield return element;
        else {
          IEnumerable<IElement> traversalList = CollectFileSnapshotList(fileName, element.AllChildren, syncProjectSymbols);
          if (traversalList == null)
            continue;
          foreach (IElement childElement in traversalList)
            yield return childElement;
        }
      }
    }

    /// <summary>
    /// Unlike CollectFileSnapshotList, yields every element located in the file, multi-file
    /// containers included, each followed by its descendants in the file (pre-order).
    /// </summary>
    private IEnumerable<IElement> GetFileEnumerator(string fileName, IEnumerable<IElement> elements, bool syncProjectSymbols) {
      if (elements == null || fileName == null || fileName.Length == 0)
        yield break;
      if (syncProjectSymbols)
        SyncProjectSymbols();
      foreach (IElement element in elements) {
        ISourceFileCollection files = element.Files;
        if (files == null || files.Count == 0)
          continue;
        if (!FilesAreContain(files, fileName))
          continue;
        else
        {
          yield return element;
          IEnumerable<IElement> collection = GetFileEnumerator(fileName, element.AllChildren, syncProjectSymbols);
          if (collection == null)
            continue;
          foreach (IElement child in collection)
            yield return child;
        }
      }
    }

    private void CollectFileRootElements(IElementCollection collection, string fileName) {
      if (collection == null)
        return;
      IEnumerable<IElement> rootElements = CollectFileRootElements(fileName);
      if (rootElements != null) {
        foreach (IElement element in rootElements)
          collection.Add(element);
      }
    }

    /// <summary>
    /// Yields the lite elements stored in the file's reference table. The file must be a disk file
    /// of the project with a table here; otherwise nothing is yielded.
    /// </summary>
    private IEnumerable<IElement> CollectFileRootElements(string fileName) {
      if (fileName == null || fileName.Length == 0)
        yield break;

      if (_FileTables == null || _FileTables.Count == 0)
        yield break;

      SourceFile sourceFile = Project.FindDiskFile(fileName);
      if (sourceFile == null) {
        yield break;
      }
      if (!_FileTables.Contains(sourceFile))
        yield break;
      FileReferencesCache refCache = _FileTables[sourceFile] as FileReferencesCache;
      IElementCollection elements = refCache.LiteElements;
      if (elements == null)
        yield break;

      foreach (IElement element in elements)
        yield return element;
    }

    /// <summary>
    /// Indexes the root namespace chain before any file. For root "Company.App", RequestNamespace
    /// returns the inner namespace, the loop climbs to the outermost one, and that is added without
    /// the root prefix so its key is just its own name.
    /// </summary>
    private void BuildRootNamespaceIfNeeded()
    {
      ProjectElement project = Project;
      if (project == null)
        return;
      if (!project.SupportsRootNamespace)
        return;
      string rootNamespaceName = project.RootNamespace;
      if ((rootNamespaceName == null) || (rootNamespaceName.Length == 0))
        return;
      LanguageElementCollection namespaces = new LanguageElementCollection();
      Namespace ns;

      ns = SourceModelUtils.RequestNamespace(namespaces, rootNamespaceName);
      while (ns != null)
      {
        if (ns.Parent == null)
          break;
        ns = ns.Parent as Namespace;
      }

      AddSymbol(null, ns, false);
    }

    private void BuildDefaultProjectSymbols()
    {
      EmitDefaultProjectSymbols();
    }
    /// <summary>
    /// Maps a file to its project's disk file.
    /// </summary>
    private ISourceFile GetSourceFileProxy(ISourceFile fileNode)
    {
      if (fileNode == null)
        return null;
      IProjectElement project = fileNode.Project;
      if (project == null)
        return null;
      return project.FindDiskFile(fileNode);
    }
    /// <summary>
    /// Notifies the source model service, when one is available, that the cache is in sync.
    /// </summary>
    private void OnFarCacheInSync()
    {
      if (!ParserServices.HasSourceModelService)
        return;
      ISourceModelService service = ParserServices.SourceModelService;
      service.OnFarCacheInSync();
    }

    private void BuildWebConfigInfo() {
      _WebConfigInfo = WebConfigInfo.Create(Project);
    }

    /// <summary>
    /// Stores the prefixes for every built file, which is an empty dictionary for files without
    /// Register directives.
    /// </summary>
    private void AddAspxTagPrefixes(SourceFile file)
    {
      TagPrefixInfoDictionary prefixes = GetTagPrefixes(file);
      if (_TagPrefixHash != null)
        _TagPrefixHash[file] = prefixes;
    }

    /// <summary>
    /// Returns null when the prefix is unknown or has no entries.
    /// </summary>
    private IEnumerable<NamespaceInfo> GetAspxNamespaces(TagPrefixInfoDictionary tagPrefixes, string tagPrefix) {
      if (tagPrefixes == null)
        return null;
      if (!tagPrefixes.ContainsKey(tagPrefix))
        return null;
      TagPrefixInfoList infoList = tagPrefixes[tagPrefix];
      if (infoList == null)
        return null;

      return infoList.CreateNamespaceInfoList();
    }

    private IEnumerable<NamespaceInfo> GetAspxNamespacesFromFile(ISourceFile file, string tagPrefix) {
      if (file == null || _TagPrefixHash == null)
        return null;
      return GetAspxNamespaces(_TagPrefixHash[file] as TagPrefixInfoDictionary, tagPrefix);
    }

    private IEnumerable<NamespaceInfo> GetAspxNamespacesFromConfig(string tagPrefix) {
      WebConfigInfo cfg = WebConfigInfo;
      if (cfg == null)
        return null;
      return GetAspxNamespaces(cfg.TagPrefixes, tagPrefix);
    }

    /// <summary>
    /// Lazily yields namespaces to search for a tag prefix: the default WebControls namespace, then
    /// the namespaces registered in the file, then those from web.config. Since this is an
    /// iterator, the lock is held by the enumerating thread between yields until enumeration
    /// finishes or the enumerator is disposed.
    /// </summary>
    internal IEnumerable<NamespaceInfo> GetAspxNamespaces(ISourceFile file, string tagPrefix) {
      if (String.IsNullOrEmpty(tagPrefix))
        yield break;

      lock (this) {
        if (_AspxDefaultNamespace != null)
          yield return _AspxDefaultNamespace;

        ISourceFile proxy = GetSourceFileProxy(file);
        IEnumerable<NamespaceInfo> fileNamespaces = GetAspxNamespacesFromFile(proxy, tagPrefix);
        if (fileNamespaces != null)
          foreach (NamespaceInfo namespaceInfo in fileNamespaces)
            yield return namespaceInfo;

        IEnumerable<NamespaceInfo> configNamespaces = GetAspxNamespacesFromConfig(tagPrefix);
        if (configNamespaces != null)
          foreach (NamespaceInfo namespaceInfo in configNamespaces)
            yield return namespaceInfo;
      }
      yield break;
    }

    /// <summary>
    /// The first call after any file's xmlns change builds the merged cache from every file,
    /// resolving pending entries, and returns the matches gathered from each file. Later calls
    /// answer from the merged cache until a change resets it.
    /// </summary>
    internal IEnumerable<NamespaceInfo> GetXmlNamespaces(string xmlns) {
      lock (this) {
        if (_XmlNamespacesCache != null)
          return _XmlNamespacesCache[xmlns];

        List<NamespaceInfo> names = new List<NamespaceInfo>();
        if (_XmlNamespacesList == null)
          return names;

        _XmlNamespacesCache = new XmlNamespaces();
        foreach (object o in _XmlNamespacesList.Values) {
          XmlNamespaces nsList = o as XmlNamespaces;
          if (nsList == null)
            continue;
          ResolveUnresolvedXmlNamespaces(nsList);
          _XmlNamespacesCache.Add(nsList);
          IList<NamespaceInfo> result = nsList[xmlns];
          if (result != null)
            names.AddRange(result);
        }
        return names;
      }
    }

    /// <summary>
    /// Registers the reference with the shared manager. The result is kept in Assemblies only when
    /// the manager returns one.
    /// </summary>
    public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly) {
      return AddAssemblyReference(assembly, DevExpress.DXCore.MetaData.ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly, DevExpress.DXCore.MetaData.ScopeOptions options) {
      if (assembly == null)
        return null;
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      AssemblyReference added = manager.AddAssemblyReference(Project, assembly, options);
      if (added != null)
        Assemblies.Add(added);

      return added;
    }

    /// <summary>
    /// Removes the reference from this list as given. A proxy is unwrapped first, so the shared
    /// manager always receives the underlying reference.
    /// </summary>
    public virtual void RemoveAssemblyReference(AssemblyReference assembly) {
      if (assembly == null)
        return;
      Assemblies.Remove(assembly);
      if (assembly as AssemblyReferenceProxy != null) {
        AssemblyReferenceProxy proxy = (AssemblyReferenceProxy)assembly;
        assembly = proxy.Assembly;
      }
      AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
      manager.RemoveAssemblyReference(Project, assembly);
    }

    public void AddAssemblyReference(string assemblyPath) {
      AddAssemblyReference(assemblyPath, DevExpress.DXCore.MetaData.ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void AddAssemblyReference(string assemblyPath, DevExpress.DXCore.MetaData.ScopeOptions options) {
      AssemblyReference loadedAssembly = null;
      System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(assemblyPath);
      if (assemblyName == null)
        loadedAssembly = new AssemblyReference(assemblyPath);
      else
        loadedAssembly = new AssemblyReference(assemblyName);
      if (loadedAssembly != null)
        AddAssemblyReference(loadedAssembly, options);
    }

    public void AddAssemblyReferences(StringCollection assemblyPaths) {
      AddAssemblyReferences(assemblyPaths, DevExpress.DXCore.MetaData.ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void AddAssemblyReferences(StringCollection assemblyPaths, DevExpress.DXCore.MetaData.ScopeOptions options) {
      if ((assemblyPaths == null) || (assemblyPaths.Count == 0))
        return;

      for (int i = 0; i < assemblyPaths.Count; i++)
        AddAssemblyReference(assemblyPaths[i], options);
    }
    public void AddAssemblyReferencesByName(StringCollection assemblyNames) {
      AddAssemblyReferencesByName(assemblyNames, DevExpress.DXCore.MetaData.ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void AddAssemblyReferencesByName(StringCollection assemblyNames, DevExpress.DXCore.MetaData.ScopeOptions options) {
      if ((assemblyNames == null) || (assemblyNames.Count == 0))
        return;

      StringCollection assemblyPaths = GetAssemblyPaths(assemblyNames);
      AddAssemblyReferences(assemblyPaths, options);
    }

    public void LoadCoreAssembly() {
      LoadCoreAssembly(DevExpress.DXCore.MetaData.ScopeOptions.None);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void LoadCoreAssembly(DevExpress.DXCore.MetaData.ScopeOptions options) {
      string corePath = AssemblyReferenceManager.Instance.GetCoreAssemblyPath();
      if (corePath != null)
        AddAssemblyReference(corePath, options);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void LoadVBRuntimeAssembly(DevExpress.DXCore.MetaData.ScopeOptions options)
    {
      string vbPath = AssemblyReferenceManager.Instance.GetVBRuntimeAssemblyPath();
      if (!String.IsNullOrEmpty(vbPath))
        AddAssemblyReference(vbPath, options);
    }

    /// <summary>
    /// Closes the disk cache, clears the solution's resolving cache, then removes every assembly
    /// from a snapshot array, last first, so removal cannot disturb the iteration. Project symbols
    /// themselves stay.
    /// </summary>
    public virtual void ClearCache()
    {
      if (CacheManager != null)
        CacheManager.Close();
      
      ClearResolvingCache();
      if (_Assemblies == null)
        return;
      AssemblyReference[] references = _Assemblies.ToArray();
      int count = references.Length;
      for (int i = count - 1; i >= 0; i--)
        RemoveAssemblyReference(references[i]);
      _Assemblies = null;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void DisableSymbolsSync()
    {
      _InvalidationIsDisabled = true;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void EnableSymbolsSync()
    {
      _InvalidationIsDisabled = false;
    }

    /// <summary>
    /// Resolution results may point at symbols that changed, so the solution-wide cache is cleared
    /// with every symbol removal.
    /// </summary>
    private void ClearResolvingCache()
    {
      SolutionElement solutionElement = Solution;
      if (solutionElement != null)
        solutionElement.ClearResolvingCache();
    }

    /// <summary>
    /// Each notification below is skipped when no source model service exists.
    /// </summary>
    private void OnBeforeCacheElementUpdate(string fileName)
    {
      if (!ParserServices.HasSourceModelService)
        return;
      ISourceModelService service = ParserServices.SourceModelService;
      service.OnBeforeCacheElementUpdate(fileName);
    }
    private void OnAfterCacheElementUpdate(string fileName)
    {
      if (!ParserServices.HasSourceModelService)
        return;
      ISourceModelService service = ParserServices.SourceModelService;
      service.OnAfterCacheElementUpdate(fileName);
    }
    private void OnProjectItemParsed(string fileName)
    {
      if (!ParserServices.HasSourceModelService)
        return;
      ISourceModelService service = ParserServices.SourceModelService;
      service.OnProjectItemParsed(fileName);
    }
    private void OnProjectItemLoaded(string fileName)
    {
      if (!ParserServices.HasSourceModelService)
        return;
      ISourceModelService service = ParserServices.SourceModelService;
      service.OnProjectItemLoaded(fileName);
    }

    /// <summary>
    /// Rebuilds every invalidated file under the lock, working on a copy of the keys so entries can
    /// be removed in the loop. A file no longer flagged is just dropped. A flagged file is cleared
    /// from the index, rebuilt and unflagged between the before-update and after-update
    /// notifications. The in-sync notice follows the loop.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SyncProjectSymbols()
    {
      lock (this)
      {
        if (_InvalidationIsDisabled ||
          (_InvalidatedFiles == null) || (_InvalidatedFiles.Count == 0))
          return;

        object[] values = new object[_InvalidatedFiles.Count];
        _InvalidatedFiles.Keys.CopyTo(values, 0);

        for (int i = 0; i < values.Length; i++)
        {
          SourceFile proxy = values[i] as SourceFile;
          if (proxy != null)
          {
            if (!proxy.SymbolsInvalidated)
            {
              RemoveFromInvalidatedFiles(proxy);
              continue;
            }

            string fileName = proxy.Name;
            OnBeforeCacheElementUpdate(fileName);
            // Hack to sync purged elements
            ClearProjectSymbols(proxy);
            // false skips the invalidation check, so the rebuild cannot be refused.
            BuildProjectSymbols(proxy, false);
            RemoveFromInvalidatedFiles(proxy);
            OnAfterCacheElementUpdate(fileName);
          }
        }
        OnFarCacheInSync();
      }
    }
    /// <summary>
    /// Rebuilds one file at once, whatever its invalidation state, and leaves it unflagged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ForceBuildProjectSymbols(SourceFile fileNode)
    {
      if (fileNode == null)
        return;
      lock (this)
      {
        ClearProjectSymbols(fileNode);
        BuildProjectSymbols(fileNode, false);
        RemoveFromInvalidatedFiles(fileNode);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void BuildProjectSymbols(SourceFile file)
    {
      BuildProjectSymbols(file, true);
    }

    /// <summary>
    /// Picks the symbol source by file kind, in this order: ASP.NET page, XAML, XSD, ResX (web
    /// sites only), WSDL (web sites only), and otherwise the top-level code nodes. addToRoot is
    /// true for every kind except plain code.
    /// </summary>
    private IElementCollection GetSymbols(SourceFile file, out bool addToRoot)
    {
      addToRoot = false;
      if (file == null)
        return null;
      if (IsAspxFile(file))
      {
        addToRoot = true;
        return GetAspxSymbols(file);
      }
      if (IsXamlFile(file))
      {
        addToRoot = true;
        return GetXamlSymbols(file);
      }
      if (IsXsdFile(file))
      {
        addToRoot = true;
        return GetXsdFileSymbols(file);
      }
      if (NeedToGetResXFileSymbols(file)) {
        addToRoot = true;
        return GetResXFileSymbols(file);
      }
      if (NeedToGetWsdlFileSymbols(file))
      {
        addToRoot = true;
        return GetWsdlFileSymbols(file);
      }
      return GetCodeFileSymbols(file);
    }

    private bool IsXsdFile(SourceFile file)
    {
      return CheckExtension(file, ".xsd");
    }

    private bool IsResXFile(SourceFile file) {
      return CheckExtension(file, ".resx");
    }

    private bool IsWsdlFile(SourceFile file)
    {
      return CheckExtension(file, ".wsdl");
    }

    /// <summary>
    /// ResX files produce symbols only in web site projects.
    /// </summary>
    private bool NeedToGetResXFileSymbols(SourceFile file) {
      ProjectElement project = Project;
      return IsResXFile(file) && project != null && project.IsWebSite;
    }

    /// <summary>
    /// WSDL files produce symbols only in web site projects.
    /// </summary>
    private bool NeedToGetWsdlFileSymbols(SourceFile file)
    {
      ProjectElement project = Project;
      return IsWsdlFile(file) && project != null && project.IsWebSite;
    }

    /// <summary>
    /// True when the file's document is the one the document service returns for an empty name.
    /// </summary>
    private bool IsActiveDocument(SourceFile fileNode)
    {
      if (fileNode == null)
        return false;
      if (!ParserServices.HasDocumentServices)
        return false;
      IDocumentServices service = ParserServices.DocumentServices;
      IDocument activeDocument = service.GetIDocumentImplementor(string.Empty);
      return ((fileNode.Document != null) && (fileNode.Document == activeDocument));
    }

    /// <summary>
    /// Sets MacrosRedefined on the document before returning its file node.
    /// </summary>
    private SourceFile GetFileWithRedefinedMacros(IDocument document) {
      if (document == null)
        return null;
      document.MacrosRedefined = true;
      return document.FileNode as SourceFile;
    }

    /// <summary>
    /// Chooses the tree to index. A file that needs a reload and has a document uses that
    /// document's tree after flagging its macros. The active document's file is used as is.
    /// Anything else is asked for its parsed file, falling back to the file itself.
    /// </summary>
    private SourceFile GetParsedFile(SourceFile fileNode)
    {
      if (fileNode == null)
        return null;
      if (fileNode.NeedReload && fileNode.Document != null)
        return GetFileWithRedefinedMacros(fileNode.Document);

      if (IsActiveDocument(fileNode))
        return fileNode;

      bool opened = false;
      if (fileNode.IsOpened)
        opened = true;

      SourceFile parsedFile = fileNode.GetParsedFile(opened);
      if (parsedFile != null)
        return parsedFile;
      return fileNode;
    }

    /// <summary>
    /// Web site files, ASP.NET pages and their code-behind skip the build action check, ".accessor"
    /// files always get it, and any other file follows the language service.
    /// </summary>
    private bool CanCheckBuildAction(SourceFile file) {
      if (IsInsideWebSite(file) || IsAspxFile(file) || IsAspxCodeBehind(file))
        return false;

      if (IsAccessorFile(file))
        return true;

      ILanguageService service = ParserServices.LanguageService;
      return service.SupportsFileBuildAction(file);
    }

    private bool IsAccessorFile(SourceFile file) {
      return file != null && !String.IsNullOrEmpty(file.Name) && file.Name.EndsWith(".accessor");
    }

    /// <summary>
    /// A line names a DLL when it ends with ".dll", case-sensitively.
    /// </summary>
    private bool IsDllReference(string line) {
      return !String.IsNullOrEmpty(line) && line.EndsWith(".dll");
    }

    /// <summary>
    /// For "Lib.dll", it tries "Lib_Accessor.dll" relative to the current directory, then
    /// "Obj\Debug\Lib_Accessor.dll" under the project folder. The first file found is added as an
    /// assembly reference.
    /// </summary>
    private void ProcessAccessorLine(string line) {
      if (!IsDllReference(line))
        return;

      // build path to binary
      string assemblyName = Path.GetFileNameWithoutExtension(line);
      assemblyName += "_Accessor.dll";
      if (File.Exists(assemblyName)) {
        AddAssemblyReference(assemblyName);
        return;
      }

      assemblyName = "Obj\\Debug\\" + assemblyName;
      string directory = Path.GetDirectoryName(Project.FilePath);
      assemblyName = Path.Combine(directory, assemblyName);
      if (!File.Exists(assemblyName))
        return;

      AddAssemblyReference(assemblyName);
    }

    /// <summary>
    /// Reads an existing ".accessor" file line by line and turns each DLL line into an accessor
    /// assembly reference.
    /// </summary>
    private void ProcessShadowFile(SourceFile file) {
      if (!IsAccessorFile(file))
        return;
      string path = file.Name;
      if (!File.Exists(path))
        return;
      string[] lines = File.ReadAllLines(path);
      if (lines == null)
        return;
      for (int i = 0; i < lines.Length; i++)
        ProcessAccessorLine(lines[i]);
    }

    /// <summary>
    /// False when there is no cache manager. Otherwise the manager decides and may open a reader.
    /// </summary>
    private bool CanLoadFromCache(SourceFile parsedFile, out BinaryReader reader) {
      reader = null;
      if (CacheManager == null)
        return false;
      return CacheManager.CanLoadFromCache(parsedFile, out reader);
    }

    /// <summary>
    /// Replaces the file's table with one built from cached symbols and a stored reference hash. It
    /// differs from AddToFileReferencesCache, which builds from a parsed file.
    /// </summary>
    private void AddToFileReferenceCache(SourceFile proxy, IElementCollection liteElements, Hashtable hash, bool storeStrings) {
      if (proxy == null)
        return;
      object fileTable = FileTables[proxy];
      if (fileTable != null)
        FileTables.Remove(proxy);

      FileReferencesCache cache =
        FileReferencesCache.Create(proxy, liteElements, hash, storeStrings);
      FileTables.Add(proxy, cache);
    }


    /// <summary>
    /// Saves a file's symbols, reference hash, friend assemblies, xmlns data and tag prefixes to
    /// the disk cache. Fake nodes and caches without a manager are skipped. Any exception is
    /// swallowed, so a failed write leaves the in-memory build as it is; the file needs a
    /// FileTables entry, or nothing is saved.
    /// </summary>
    private void WriteFileSymbolsOnDisk(SourceFile proxy, IElementCollection fileSymbols) {
      try {
        if (proxy.IsFakeNode || CacheManager == null)
          return;
        FileReferencesCache cache = FileTables[proxy] as FileReferencesCache;
        FriendAssemblies friendAssemblies = _FriendAssemblyNamesList[proxy] as FriendAssemblies;
        XmlNamespaces xmlns = _XmlNamespacesList[proxy] as XmlNamespaces;
        SourceCacheData cacheData = new SourceCacheData();
        cacheData.Symbols = fileSymbols;
        cacheData.FileReferenceHash = cache.Hash;
        cacheData.FriendAssemblyNames = friendAssemblies;
        cacheData.Xmlns = xmlns;
        cacheData.TagPrefixes = _TagPrefixHash[proxy] as TagPrefixInfoDictionary;
        CacheManager.SaveDataToCache(proxy, cacheData, KeepStrings);
      } catch {
      }
    }

    /// <summary>
    /// Tries to restore a file from the disk cache. It gives false for fake or reload-needing
    /// files, when there is no cache manager, when the cache cannot serve the file, and on any
    /// exception, which is logged after the reader is closed. The caller then parses the file
    /// instead.
    /// </summary>
    private bool TryLoadFileSymbols(SourceFile proxy)
    {
      BinaryReader reader = null;
      try {
        if (proxy == null || proxy.IsFakeNode || CacheManager == null || proxy.NeedReload)
          return false;
        // Set before merging, so AddExistingSymbol does not copy members while cached types are
        // merged. On the early false returns it stays set, and the caller resets it on the parse
        // path.
        LoadMembersOnDemand = true;
        if (!CanLoadFromCache(proxy, out reader))
          return false;
        bool storeStrings;
        SourceCacheData cachedData;
        CacheManager.LoadDataFromCache(proxy, reader, out cachedData, out storeStrings);
        _FriendAssemblyNamesList[proxy] = cachedData.FriendAssemblyNames;
        _XmlNamespacesList[proxy] = cachedData.Xmlns;
        // The merged caches are dropped because the per-file lists were just replaced.
        _FriendAssemblyNamesCache = null;
        _XmlNamespacesCache = null;
        _TagPrefixHash[proxy] = cachedData.TagPrefixes;
        AddToProjectSymbols(cachedData.Symbols);
        AddToFileReferenceCache(proxy, cachedData.Symbols, cachedData.FileReferenceHash, storeStrings);
        AddMacros(proxy);
        reader.Close();
        OnProjectItemLoaded(proxy.Name);
        LoadMembersOnDemand = false;
        return true;
      }
      catch(Exception e) {
        Log.SendException(e);
        if (reader != null)
          reader.Close();
        return false;
      }
    }

    /// <summary>
    /// Saves the project's Defines under the project name; does nothing without a project or cache
    /// manager.
    /// </summary>
    public void WriteProjectMacros() {

      ProjectElement project = Project;
      if (project == null || CacheManager == null)
        return;
      CacheManager.WriteProjectMacros(project.Name, project.Defines);
    }

    /// <summary>
    /// Saves the macro call table under the project name.
    /// </summary>
    public void WriteMacrosCalls() {
      ProjectElement project = Project;
      if (project == null || CacheManager == null)
        return;
      CacheManager.WriteMacrosCalls(project.Name, _MacroCallsFilePaths);
    }

    /// <summary>
    /// Replaces the in-memory macro call table with the cached one.
    /// </summary>
    public void ReadMacrosCalls() {
      ProjectElement project = Project;
      if (project == null || CacheManager == null)
        return;
      _MacroCallsFilePaths = CacheManager.ReadMacrosCalls(project.Name);
    }

    /// <summary>
    /// Returns null without a project or cache manager.
    /// </summary>
    public string[] ReadProjectMacros() {
      ProjectElement project = Project;
      if (project == null || CacheManager == null)
        return null;
      return CacheManager.ReadProjectMacros(project.Name);
    }

    /// <summary>
    /// Builds one file's symbols. When checkIfInvalidated is set, a file in the invalidated set is
    /// skipped. When build actions apply, shadow files first yield accessor references and any file
    /// not set to Compile stops there. The build itself runs under the lock and always releases the
    /// disk file at the end.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void BuildProjectSymbols(SourceFile file, bool checkIfInvalidated)
    {
      if ((file == null) || (checkIfInvalidated && InvalidatedFiles.Contains(file)))
        return;
      if (CanCheckBuildAction(file))
      {
        if (file.LoadBuildAction == SourceFileBuildAction.Shadow)
          ProcessShadowFile(file);
        if (file.LoadBuildAction != SourceFileBuildAction.Compile)
          return;
      }
      lock (this)
      {
        try
        {
          // A stale file that is not open is released and reloaded from disk before its symbols
          // are read.
          if (file.SymbolsInvalidated && !file.IsOpened)
          {
            Project.ReleaseDiskFile(file);
            Project.SynchronizeDiskFile(file.Name, null);
          }
          // A rebuilt web.config drops the cached web configuration, which the WebConfigInfo
          // getter rebuilds on next use.
          if (WebConfigInfo.IsWebConfigFile(file))
            _WebConfigInfo = null;

          bool addAsRoot;

          // An empty index gets the root namespace and default symbols first, so later symbols can
          // attach beneath the root namespace.
          if ((_ProjectSymbols == null) || (_ProjectSymbols.Count == 0))
          {
            BuildRootNamespaceIfNeeded();
            BuildDefaultProjectSymbols();
          }

          if (!TryLoadFileSymbols(file))
          {
            LoadMembersOnDemand = false;
            // The file's previous macro calls are read before parsing, and those entries are
            // removed for this file before the new calls are added.
            List<string> macrosCalls = file.MacrosCalls;
            SourceFile parsedFile = GetParsedFile(file);
            if (parsedFile != null)
            {
              IElementCollection cachedSymbols = GetSymbols(parsedFile, out addAsRoot);
              IElementCollection liteElements = ConvertToLiteElement(cachedSymbols, parsedFile);
              OnProjectItemParsed(parsedFile.Name);
              AddToProjectSymbols(liteElements);
              AddToFileReferencesCache(file, parsedFile, liteElements, addAsRoot);
              RemoveFilePathsForMacroCalls(macrosCalls, file.Name);
              AddMacros(parsedFile);
              ProcessGlobalAttributes(file, liteElements);
              AddAspxTagPrefixes(file);
              WriteFileSymbolsOnDisk(file, liteElements);
            }
          }

          file.SymbolsInvalidated = false;
          file.SymbolsBuilt = true;
        }
        finally
        {
          Project.ReleaseDiskFile(file);
        }
      }
    }

    /// <summary>
    /// Returns Empty for null or empty input. It converts each LanguageElement, skips other items
    /// and failed conversions, and parents each result to the parsed file.
    /// </summary>
    private IElementCollection ConvertToLiteElement(IElementCollection symbols, SourceFile parsedFile) {
      if (symbols == null || symbols.Count == 0)
        return IElementCollection.Empty;

      IElementCollection liteSymbols = new IElementCollection();
      for (int i = 0; i < symbols.Count; i++) {
        LanguageElement original = symbols[i] as LanguageElement;
        if (original == null)
          continue;
        LiteElement converted = ConvertToLiteElement(original);
        if (converted != null) {
          converted.SetParent(parsedFile);
          liteSymbols.Add(converted);
        }
      }

      return liteSymbols;
    }

    /// <summary>
    /// Builds the whole index once per clear: it wipes everything, adds the root namespace and
    /// defaults, then builds each project file with the invalidation check on. The finally block
    /// marks the index built and signals sync even after an exception or a missing file list.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void BuildProjectSymbols()
    {
      lock (this)
      {
        if (_ProjectSymbolsBuilt)
          return;
        try
        {
          ClearProjectSymbols();
          BuildRootNamespaceIfNeeded();
          BuildDefaultProjectSymbols();
          NodeList nodes = Project.AllFiles;
          if (nodes == null)
            return;
          for (int i = 0; i < nodes.Count; i++)
            BuildProjectSymbols(nodes[i] as SourceFile);
        }
        finally
        {
          _ProjectSymbolsBuilt = true;
          OnFarCacheInSync();
        }
      }
    }

    /// <summary>
    /// Drops the index, file tables, root elements, invalidated set and placeholder classes; each
    /// is recreated lazily on next use. Assemblies, tag prefixes and attribute lists are kept.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ClearProjectSymbols()
    {
      lock (this)
      {
        if (_ProjectSymbols != null)
        {
          _ProjectSymbols.Clear();
          _ProjectSymbols = null;
        }
        if (_FileTables != null)
        {
          _FileTables.Clear();
          _FileTables = null;
        }
        if (_RootElements != null)
        {
          _RootElements.Clear();
          _RootElements = null;
        }
        if (_InvalidatedFiles != null)
        {
          _InvalidatedFiles.Clear();
          _InvalidatedFiles = null;
        }
        if (AspBaseClasses != null)
        {
          _AspBaseClasses.Clear();
          _AspBaseClasses = null;
        }
        _ProjectSymbolsBuilt = false;
        _ExtensionsCache.Clear();
        ClearResolvingCache();
      }
    }
    /// <summary>
    /// Removes one file's contribution. The extension cache is cleared even for a null proxy.
    /// Symbols located only in this file leave the index and the members manager, while symbols
    /// also located elsewhere, such as a namespace or partial class, stay with fewer locations.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ClearProjectSymbols(SourceFile proxy)
    {
      lock (this)
      {
        _ExtensionsCache.Clear();
        if (proxy == null)
          return;
        if (_TagPrefixHash.ContainsKey(proxy))
          _TagPrefixHash.Remove(proxy);

        FileTables.Remove(proxy);
        // A copy of the keys is taken so entries can be removed from ProjectSymbols later in the
        // method.
        ICollection cachedKeys = ProjectSymbols.Keys;
        object[] cachedKeysCopy = new object[cachedKeys.Count];
        cachedKeys.CopyTo(cachedKeysCopy, 0);

        Hashtable fileSymbols = new Hashtable();

        for (int i = 0; i < cachedKeysCopy.Length; i++)
        {
          object key = cachedKeysCopy[i];
          LiteElement symbol = ProjectSymbols[key] as LiteElement;
          if (symbol != null && IsContainedIn(symbol, proxy))
            fileSymbols.Add(key, symbol);
        }

        foreach (DictionaryEntry entry in fileSymbols)
        {
          // RemoveSymbol returns true only for symbols left with no location, so only those lose
          // their key.
          if (RemoveSymbol(proxy, entry.Key, entry.Value as LiteElement)) {
            RemoveFromMembersManagerIfNeeded(entry.Value as ICachedMemberType);
            ProjectSymbols.Remove(entry.Key);            
          }
        }
        RemoveFromInvalidatedFiles(proxy);

        ClearResolvingCache();
      }
    }

    /// <summary>
    /// Skipped for misc or project-less caches, matching RegisterInTypeManagerIfNeeded.
    /// </summary>
    private void RemoveFromMembersManagerIfNeeded(ICachedMemberType cachedType) {
      if (cachedType == null)
        return;
      if (Project == null || Project.IsMiscProject)
        return;

      MembersManager.RemoveType(cachedType);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void InvalidateProjectSymbols(SourceFile fileNode)
    {
      AddToInvalidatedFiles(fileNode);
    }

    /// <summary>
    /// Works on the project's disk file, and a file already flagged is left alone. SymbolsBuilt is
    /// cleared together with the flag.
    /// </summary>
    private void AddToInvalidatedFiles(SourceFile fileNode)
    {
      if (fileNode == null)
        return;
      SourceFile file = Project.FindDiskFile(fileNode);
      if (file == null)
        return;
      if (file.SymbolsInvalidated)
        return;
      lock (this)
      {
        if (!InvalidatedFiles.Contains(file))
        {
          InvalidatedFiles.Add(file, file);
          file.SymbolsInvalidated = true; // If SymbolsInvalidated is true, SymbolsBuilt should not be true.
          file.SymbolsBuilt = false;
        }
      }
    }
    /// <summary>
    /// The flag is cleared only when the file was in the set.
    /// </summary>
    private void RemoveFromInvalidatedFiles(SourceFile fileNode)
    {
      if (fileNode == null)
        return;
      SourceFile file = Project.FindDiskFile(fileNode);
      if (file == null)
        return;
      lock (this)
      {
        if (_InvalidatedFiles == null)
          return;
        if (_InvalidatedFiles.Contains(file))
        {
          _InvalidatedFiles.Remove(file);
          file.SymbolsInvalidated = false;
        }
      }
    }

    /// <summary>
    /// Searches referenced assemblies only, never the project's own symbols, with caching on.
    /// </summary>
    public IElement FindElementByFullName(string fullName, bool caseSensitive) {
      return FindElementByFullName(fullName, true, caseSensitive);
    }

    public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive) {
      return FindElementByFullName(fullName, cache, caseSensitive, true);
    }

    /// <summary>
    /// Returns the first hit in the order the assemblies were added, or null when there are none.
    /// </summary>
    public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete) {
      if (fullName == null || fullName.Length == 0)
        return null;

      AssemblyReferenceCollection assemblies = Assemblies;
      if (assemblies == null || assemblies.Count == 0)
        return null;

      for (int i = 0, count = assemblies.Count; i < count; i++) {
        AssemblyReference assemblyReference = assemblies[i];
        if (assemblyReference != null) {
          IElement result = assemblyReference.FindElementByFullName(fullName, cache, caseSensitive, complete);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Delegates to the element's assembly model. Elements without one are left alone.
    /// </summary>
    public void CompleteElement(IElement element, bool full) {
      IAssemblyModel model = GetAssemblyModel(element);
      if (model != null) {
        model.CompleteElement(element, full);
      }
    }

    /// <summary>
    /// Delegates to the element's assembly model when it has one.
    /// </summary>
    public void CompleteElementIfNeeded(IElement element) {
      IAssemblyModel model = GetAssemblyModel(element);
      if (model != null) {
        model.CompleteElementIfNeeded(element);
      }
    }

    /// <summary>
    /// Maps a parsed element to its lite counterpart by file and name start. Lite elements and
    /// elements without files come back unchanged. For a namespace, the start of its last segment
    /// is computed: "A.B" ending at offset 10 gives 10 - 2 + 1 = 9, and "A" ending at 10 gives 10 -
    /// 2 + 1 = 9 as well.
    /// </summary>
    public IElement FindElementInSnapshotStructure(IElement element) {
      if (element == null)
        return null;
      if (element as LiteElement != null)
        return element;
      if (element.Files == null || element.Files.Count == 0)
        return element;
      ISourceFile fileNode = element.FirstFile;
      fileNode = GetSourceFileProxy(fileNode);
      TextRange nameRange = TextRange.Empty;
      if (element.NameRanges != null && element.NameRanges.Count > 0) {
        nameRange = element.FirstNameRange;
      }
      TextPoint nameLocation;
      if (element as Namespace != null) {
        string fullName = element.FullName;
        fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
        int separatorIndex = fullName.LastIndexOf('.');
        SourcePoint nameEnd = element.FirstNameRange.End;
        nameLocation = new TextPoint(nameEnd.Line, nameEnd.Offset - (fullName.Length - separatorIndex) + 1);
      } else
        nameLocation = nameRange.Start;
      return FindElementInSnapshotStructure(fileNode, element, nameLocation);
    }

    /// <summary>
    /// Yields the file's own table elements first, then the parts of the shared root tree located
    /// in the file.
    /// </summary>
    private IEnumerable<IElement> GetFileSnapshot(string fileName, bool syncProjectSymbols) {
      if (fileName == null || fileName.Length == 0)
        yield break;
      IEnumerable<IElement> rootElements = CollectFileRootElements(fileName);

      if (rootElements != null) {
        using (IEnumerator<IElement> enumerator = rootElements.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            IElement element = enumerator.Current;
            yield return element;
          }
        }
      }
      if (_RootElements == null || _RootElements.Count == 0)
        yield break;
      rootElements = CollectFileSnapshotList(fileName, _RootElements, syncProjectSymbols);
      if (rootElements == null)
        yield break;

      using (IEnumerator<IElement> enumerator2 = rootElements.GetEnumerator()) {
        while (enumerator2.MoveNext()) {
          IElement element = enumerator2.Current;
          yield return element;
        }
      }
    }

    /// <summary>
    /// Same two sources as GetFileSnapshot, but descending fully. The filter only decides what is
    /// yielded; rejected elements' descendants are still visited.
    /// </summary>
    private IEnumerable<IElement> GetFileEnumerator(string fileName, bool syncProjectSymbols, IElementFilter filter) {
      if (fileName == null || fileName.Length == 0)
        yield break;
      IEnumerable<IElement> rootElements = CollectFileRootElements(fileName);
      if (rootElements != null) {
        rootElements = GetFileEnumerator(fileName, rootElements, syncProjectSymbols);
        using (IEnumerator<IElement> enumerator = rootElements.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            IElement element = enumerator.Current;
            if (filter != null && !filter.Apply(element))
              continue;
            yield return element;
          }
        }
      }
      if (_RootElements == null || _RootElements.Count == 0)
        yield break;
      // The root elements are copied into a collection before the lazy walk begins.
      IElementCollection list = _RootElements.ToIElementCollection();
      rootElements = GetFileEnumerator(fileName, list.GetEnumerable(), syncProjectSymbols);
      if (rootElements == null)
        yield break;

      using (IEnumerator<IElement> enumerator = rootElements.GetEnumerator()) {
        while (enumerator.MoveNext()) {
          IElement element = enumerator.Current;
          if ((filter != null) && !filter.Apply(element))
            continue;
          yield return element;
        }
      }
    }

    /// <summary>
    /// Materializes GetFileSnapshot into a list. It returns null for an empty file name.
    /// </summary>
    private IElementCollection GetFileSnapshotList(string fileName, bool syncProjectSymbols) {
      if (fileName == null || fileName.Length == 0)
        return null;
      IElementCollection elements = new IElementCollection();
      IEnumerable<IElement> traversalList = GetFileSnapshot(fileName, syncProjectSymbols);
      if (traversalList != null) {
        foreach (IElement element in traversalList) {
          elements.Add(element);
        }
      }
      return elements;
    }

    /// <summary>
    /// Applies pending invalidations before collecting.
    /// </summary>
    public IElementCollection GetFileSnapshotList(string fileName) {
      return GetFileSnapshotList(fileName, true);
    }

    /// <summary>
    /// Collects without applying pending invalidations, so the result may reflect stale symbols.
    /// </summary>
    public IElementCollection GetFileSnapshotListWithoutCacheSync(string fileName) {
      return GetFileSnapshotList(fileName, false);
    }

    public IEnumerable<IElement> GetFileSnapshot(string fileName) {
      return GetFileSnapshot(fileName, true);
    }

    /// <summary>
    /// Unfiltered, with pending invalidations applied.
    /// </summary>
    public IEnumerable<IElement> GetFileEnumerator(string fileName) {
      return GetFileEnumerator(fileName, null);
    }

    public IEnumerable<IElement> GetFileEnumerator(string fileName, IElementFilter filter) {
      return GetFileEnumerator(fileName, true, filter);
    }
    /// <summary>
    /// Looks up a namespace or type by exact index key and asks the extension cache for methods
    /// named name inside it. Unknown keys and other kinds give null.
    /// </summary>
    public IElementCollection FindExtensionMethodsInsideProject(string fullName, string name, bool isCaseSensitive)
    {
      if (fullName == null)
        return null;
      if (!ProjectSymbols.Contains(fullName))
        return null;
      IElement element = ProjectSymbols[fullName] as IElement;

      INamespaceElement nameSpaceElement = element as INamespaceElement;
      if (nameSpaceElement != null)
      {
        return _ExtensionsCache.Get(nameSpaceElement, name, isCaseSensitive);
      }
      else
      {
        ITypeElement typeElement = element as ITypeElement;
        if (typeElement != null)
        {
          return _ExtensionsCache.Get(typeElement, name, isCaseSensitive);
        }
      }
      return null;
    }
    /// <summary>
    /// Returns the first non-empty result, in assembly order, from a snapshot array of the
    /// references.
    /// </summary>
    public IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
    {
      AssemblyReference[] assemblies = Assemblies.ToArray();
      for (int i = 0, count = assemblies.Length; i < count; i++)
      {
        AssemblyReference assembly = assemblies[i];
        if (assembly == null)
          continue;
        IElementCollection symbols = assembly.FindExtensionMethods(nameSpace, name, isCaseSensitive);
        if ((symbols != null) && (symbols.Count > 0))
          return symbols;
      }
      return null;
    }
    /// <summary>
    /// Returns every indexed type, nested ones included, since nested types have their own keys.
    /// The order follows the hashtable and is not defined.
    /// </summary>
    public IElementCollection GetAllTypes()
    {
      if (_ProjectSymbols == null)
        return null;
      ICollection symbols = _ProjectSymbols.Values;
      if (symbols == null)
        return null;
      IElementCollection types = new IElementCollection();
      foreach (object value in symbols)
      {
        IElement element = value as IElement;
        if ((element != null) && IsTypeSymbol(element))
          types.Add(element);
      }
      return types;
    }

    /// <summary>
    /// Reads an int count, then that many elements. Null reads are skipped, so the result can be
    /// shorter than the count.
    /// </summary>
    private static IElementCollection ReadElements(LiteDataReader reader)
    {
      IElementCollection elements = new IElementCollection();
      int count = reader.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        IElement newElement = LiteElement.Read(reader);
        if (newElement != null)
          elements.Add(newElement);
      }
      return elements;
    }

    /// <summary>
    /// Writes the count, then each element. Every element must be a LiteElement.
    /// </summary>
    private static void WriteElements(LiteDataWriter writer, IElementCollection elements)
    {
      int count = elements != null ? elements.Count : 0;
      writer.Write(count);
      if (count == 0)
        return;
      foreach (IElement element in elements)
      {
        LiteElement liteElement = element as LiteElement;
        liteElement.Write(writer);
      }
    }

    /// <summary>
    /// Reads the shared table before the elements, resolving locations against the type's files.
    /// Any exception is logged and gives null, and the using block closes the stream.
    /// </summary>
    internal static IElementCollection Read(Stream stream, ProjectElement project, ITypeElement type) {
      try {
        using (BinaryReader reader = new BinaryReader(stream)) {
          LiteDataReader cacheReader = new LiteDataReader(reader.BaseStream, reader, project, type.Files);
          cacheReader.ReadTable();
          return ReadElements(cacheReader);
        }
      } catch (Exception e) {
        Log.SendException("Exception during project cache loading ", e);
        return null;
      }
    }

    /// <summary>
    /// Removes this file's entries for the given macro calls.
    /// </summary>
    public void RemoveFilePathsForMacroCalls(List<string> macrosCalls, string fileName) {
      if (_MacroCallsFilePaths == null)
        return;
      _MacroCallsFilePaths.Remove(macrosCalls, fileName);
    }

    /// <summary>
    /// Reads the table first, then the count-prefixed elements, the same order Write produces.
    /// </summary>
    public static IElementCollection Read(BinaryReader reader, ProjectElement project)
    {
      LiteDataReader cacheReader = new LiteDataReader(reader.BaseStream, reader, project);
      cacheReader.ReadTable();
      return ReadElements(cacheReader);
    }

    /// <summary>
    /// Elements and table are written through two in-memory buffers and then copied to the target.
    /// Read calls ReadTable before reading elements, so the copy order must stay as it is.
    /// </summary>
    public static void Write(BinaryWriter writer, IElementCollection elements)
    {
      MemoryStream memoryStream = new MemoryStream();
      BinaryWriter memoryWriter = new BinaryWriter(memoryStream);
      using (MemoryStream memberStream = new MemoryStream())
      {
        LiteDataWriter writeStream = new LiteDataWriter(memberStream, memoryWriter);
        WriteElements(writeStream, elements);
        writeStream.WriteTable();
        Stream stream = writer.BaseStream;
        memoryStream.WriteTo(stream);
        memberStream.WriteTo(stream);
        writeStream.Flush();
      }
    }

    /// <summary>
    /// Returns the files recorded for a macro name, or null before any table exists.
    /// </summary>
    public List<string> GetMacroCallFiles(string name) {
      if (_MacroCallsFilePaths == null)
        return null;
      return _MacroCallsFilePaths[name];
    }

    /// <summary>
    /// Does nothing without a cache manager.
    /// </summary>
    public void WriteMembers(ITypeElement type, NodeList list, BinaryWriter writer) {
      if (CacheManager == null)
        return;
      CacheManager.SaveMembersInSeparateStream(type, list as IMemberElementCollection, writer);
    }

    /// <summary>
    /// Returns null without a cache manager.
    /// </summary>
    public NodeList ReadMembers(ITypeElement type, BinaryReader reader) {
      if (CacheManager == null)
        return null;
      return CacheManager.ReadMembersFromSeparateStream(type, reader);
    }

    /// <summary>
    /// Reads without a project.
    /// </summary>
    public static IElementCollection Read(Stream stream) {
      return Read(stream, null);
    }

    /// <summary>
    /// Errors are logged and give null; disposing the BinaryReader also closes the stream.
    /// </summary>
    public static IElementCollection Read(Stream stream, ProjectElement project) {
      try {
        using (BinaryReader reader = new BinaryReader(stream)) {
            return Read(reader, project);
        }
      } catch (Exception e) {
        Log.SendException("Exception during project cache loading ", e);
        return null;
      }
    }

    /// <summary>
    /// Closes the stream when done. Errors are logged, not rethrown.
    /// </summary>
    public static void Write(Stream stream, IElementCollection elements)
    {
      try
      {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
          Write(writer, elements);
        }
      }
      catch (Exception e)
      {
        Log.SendException("Exception during project cache saving ", e);
      }
    }

    /// <summary>
    /// Uses a criterion that accepts every type, so every member set the manager considers unused
    /// is released.
    /// </summary>
    public void ReleaseMembers() {
      MembersReleaseCriteria releaseCriteria = new MembersReleaseCriteria(
        delegate(ICachedMemberType type, IPriority priority, long ticks) {
          return true;
        }
      );
      MembersManager.ReleaseUnusedMembers(releaseCriteria);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public TypeMembersManager MembersManager {
      get {
        if (_MembersManager == null) {
          _MembersManager = new TypeMembersManager(CacheManager);
        }
        return _MembersManager;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool KeepMethods {
      get {
        return _KeepMethods;
      }
      set {
        _KeepMethods = value;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static bool UseSeparateMembersStorage {
      get {
        return _UseSeparateMembersStorage;
      }
      set {
        _UseSeparateMembersStorage = value;
      }
    }
    /// <summary>
    /// Static and shared by every cache, so setting it during one cache's load also affects other
    /// caches merging at the same time.
    /// </summary>
    public static bool LoadMembersOnDemand {
      get {
        return _LoadMembersOnDemand;
      }
      set {
        _LoadMembersOnDemand = value;
      }
    }
    /// <summary>
    /// Null for project-less and misc projects; otherwise created once per project.
    /// </summary>
    internal SourceCacheManager CacheManager {
      get {
        ProjectElement project = Project;
        if (project == null || project.IsMiscProject)
          return null;
        if (_CacheManager == null) {
          _CacheManager = new SourceCacheManager(project);
        }
        return _CacheManager;
      }
    }
    private LiteConverter Converter {
      get {
        if (_Converter == null)
          _Converter = new LiteConverter();
        return _Converter;
      }
    }
    private Hashtable InvalidatedFiles {
      get {
        if (_InvalidatedFiles == null)
          _InvalidatedFiles = new Hashtable();
        return _InvalidatedFiles;
      }
    }

    private LiteElementCollection RootElements
    {
      get
      {
        if (_RootElements == null)
          _RootElements = new LiteElementCollection();
        return _RootElements;
      }
    }

    private WebConfigInfo WebConfigInfo {
      get {
        if (_WebConfigInfo == null)
          BuildWebConfigInfo();
        return _WebConfigInfo;
      }
    }

    /// <summary>
    /// Merges every file's friend assembly names, first resolving expressions that were not
    /// literals, which may involve declaration lookup. The array is cached until a file's list
    /// changes.
    /// </summary>
    public override string[] FriendAssemblyNames {
      get {
        lock (this) {
          if (_FriendAssemblyNamesCache != null)
            return _FriendAssemblyNamesCache;

          if (_FriendAssemblyNamesList == null)
            return new string[0];

          ArrayList names = new ArrayList();
          foreach (object o in _FriendAssemblyNamesList.Values) {
            FriendAssemblies friendAssemblies = o as FriendAssemblies;
            if (o == null)
              continue;
            ResolveUnresolvedFriendAssemblies(friendAssemblies);
            if (friendAssemblies.FriendAssembliesNames != null)
              names.AddRange(friendAssemblies.FriendAssembliesNames);
          }
          _FriendAssemblyNamesCache = (string[])names.ToArray(typeof(string));
          return _FriendAssemblyNamesCache;
        }
      }
    } // public override string[] FriendAssemblyNames

    /// <summary>
    /// Fixed at construction.
    /// </summary>
    public bool IsCaseSensitive {
      get {
        return _IsCaseSensitive;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool KeepStrings
    {
      get
      {
        return _KeepStrings;
      }
      set
      {
        _KeepStrings = value;
      }
    }

    /// <summary>
    /// Created on first access.
    /// </summary>
    public AssemblyReferenceCollection Assemblies {
      get {
        if (_Assemblies == null)
          _Assemblies = new AssemblyReferenceCollection();
        return _Assemblies;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public Hashtable ProjectSymbols {
      get {
        if (_ProjectSymbols == null)
          _ProjectSymbols = HashtableUtils.CreateHashtable(IsCaseSensitive);
        return _ProjectSymbols;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public Hashtable AspBaseClasses {
      get {
        if (_AspBaseClasses == null)
          _AspBaseClasses = HashtableUtils.CreateHashtable(IsCaseSensitive);
        return _AspBaseClasses;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ICollection AspBaseClassesNames
    {
      get
      {
        if (_AspBaseClasses == null)
          return null;
        return _AspBaseClasses.Keys;
      }
    }


    [EditorBrowsable(EditorBrowsableState.Never)]
    public IElementCollection RootProjectSymbols {
      get { 
        if (_RootElements == null)
          return IElementCollection.Empty;
        IElementCollection projectSymbols = new IElementCollection();
        projectSymbols.AddRange(_RootElements);
        return projectSymbols;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Hashtable FileTables {
      get {
        if (_FileTables == null)
          _FileTables = new Hashtable();
        return _FileTables;
      }
    }

    /// <summary>
    /// Accepts server control elements, and HTML elements that are a form tag (any case), carry
    /// script code in any attribute, or have runat="server" (value compared ignoring case).
    /// </summary>
    class ServerControlFilter : ElementFilterBase {
      private bool ContainsScriptCode(HtmlElement element) {
        if (element == null)
          return false;
        for (int i = 0, count = element.Attributes.Count; i < count; i++) {
          HtmlAttribute attribute = element.Attributes[i];
          if (attribute.ScriptCode != null && attribute.ScriptCode.Count > 0)
            return true;
        }
        return false;
      }

      private bool HasRunAtServer(HtmlElement element) {
        if (element == null)
          return false;
        HtmlAttribute attr = element.Attributes["runat"];
        if (attr == null || String.IsNullOrEmpty(attr.Value))
          return false;
        return attr.Value.ToLower() == "server";
      }

      public override bool Apply(IElement element) {
        if (element == null)
          return false;

        if (element is ServerControlElement)
          return true;
        if (!(element is HtmlElement))
          return false;

        return String.Compare(element.Name, "form", true) == 0 ||
               ContainsScriptCode(element as HtmlElement) ||
               HasRunAtServer(element as HtmlElement);
      }
    }
  }
}
