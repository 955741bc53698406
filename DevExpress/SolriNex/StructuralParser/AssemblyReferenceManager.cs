/*
 * Tracks the assembly references used by a solution's projects through one process-wide instance,
 * mapping each registered reference to the set of projects that use it, and keeps the metadata
 * models built for those references. AddAssemblyReference registers an equal reference only once,
 * passes each new one to ParseWorkerThread and records the project. RemoveAssemblyReference drops
 * the project, and drops the reference once no project is left, unless CanClear is off. Models
 * from CreateAssemblyModel are listed and indexed by a name cookie, and Clear closes their caches.
 * Methods that read or change the reference table do so under lock(this).
 */
using System;

using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using EnvDTE;

using Microsoft.Win32;

using DevExpress.SolriNex.VSCore;

using DevExpress.DXCore.IO;
using DevExpress.DXCore.MetaData;

using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
  public class AssemblyReferenceManager {
    /// <summary>
    /// Created on first use of Instance and never replaced.
    /// </summary>
    private static AssemblyReferenceManager _Instance;

    //a list of AssemblyReference placed in the hashtable:
    //key - AssemblyReference 
    //value - List of project where the reference contains
    Hashtable _AssemblyReferences;
    /// <summary>
    /// A null value means the path has not been resolved yet; a null result from FrameworkHelper is
    /// therefore looked up again on the next call.
    /// </summary>
    string _CoreAssemblyPath;
    string _VBRuntimeAssemblyPath;
    GlobalStringStorage _Strings;
    List<MetaDataAssemblyModel> _AssemblyModels;
    /// <summary>
    /// Indexed by GetAssemblyModelCookie; when two models share a cookie, the first one kept is the
    /// one returned.
    /// </summary>
    Dictionary<int, MetaDataAssemblyModel> _AssemblyModelsCache;
    /// <summary>
    /// Default parent for newly registered references, until a project that has a solution sets its
    /// own.
    /// </summary>
    SolutionElement _Solution;
    /// <summary>
    /// When false, RemoveProject keeps references whose project set has emptied, and Clear does
    /// nothing.
    /// </summary>
    bool _CanClear = true;

    const string STR_AssemblyCache = "AssemblyCache";
    const string STR_Cache = "cache";

    private static object _InstanceLock = new object();

    private AssemblyReferenceManager() {
      _AssemblyReferences = new Hashtable();
      _AssemblyModels = new List<MetaDataAssemblyModel>();
      _AssemblyModelsCache = new Dictionary<int, MetaDataAssemblyModel>();
      _Strings = new GlobalStringStorage();
      LiteMetaDataElementRegistry.RegisterLiteMetaDataElements();
    }

    /// <summary>
    /// The hashtable serves as a set, with the project as both key and value; adding a project
    /// twice leaves it unchanged.
    /// </summary>
    void AddProject(Hashtable projects, ProjectElement project) {
      if (projects == null || project == null)
        return;

      if (projects.ContainsKey(project))
        return;

      projects.Add(project, project);
    }

    void AddProject(AssemblyReference assembly, ProjectElement project) {
      if (assembly == null || project == null)
        return;

      // For an unregistered assembly the lookup gives null, and AddProject then returns without
      // doing anything.
      Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
      AddProject(projects, project);
    }

    void RemoveProject(AssemblyReference assembly, ProjectElement project) {
      if (assembly == null || project == null)
        return;

      // Callers pass only a reference found in the table or null, so the project set exists here.
      Hashtable projects = _AssemblyReferences[assembly] as Hashtable;
      projects.Remove(project);
      if (projects.Count == 0 && _CanClear)
        _AssemblyReferences.Remove(assembly);
    }

    /// <summary>
    /// Copies the keys into a new collection, so callers can enumerate it after the lock is
    /// released; Hashtable order is unspecified.
    /// </summary>
    AssemblyReferenceCollection GetAssemblies() {
      AssemblyReferenceCollection list = new AssemblyReferenceCollection();
      IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
      while (enumerator.MoveNext()) {
        AssemblyReference assembly = enumerator.Key as AssemblyReference;
        if (assembly != null)
          list.Add(assembly);
      }
      return list;
    }

    /// <summary>
    /// Registrations stay in place; each assembly is only invalidated.
    /// </summary>
    void InvalidateAssemblies() {
      IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
      while (enumerator.MoveNext()) {
        AssemblyReference assembly = enumerator.Key as AssemblyReference;
        if (assembly != null)
          assembly.InvalidateAssembly();
      }
    }

    string GetSystemCacheFolder() {
      return DXCorePaths.GetInstance().UserPath;
    }

    string GetSolutionCacheFolder(SolutionElement solution) {
      if (solution == null)
        return string.Empty;

      string path = solution.GetStorageBasePath();
      if (string.IsNullOrEmpty(path))
        return string.Empty;
      return Path.Combine(path, STR_AssemblyCache);
    }

    /// <summary>
    /// Clear all core assemblies cache
    /// </summary>
    void ClearSystemCache() {
      // The same user-path AssemblyCache folder that GetAssemblyCachePath uses for system
      // assemblies.
      string folder = Path.Combine(GetSystemCacheFolder(), STR_AssemblyCache);
      DeleteFolder(folder);
    }

    void ClearSolutionCache(SolutionElement solution) {
      string folder = GetSolutionCacheFolder(solution);
      DeleteFolder(folder);
    }
    void DeleteFolder(string folder) {
      if (string.IsNullOrEmpty(folder))
        return;

      if (!Directory.Exists(folder))
        return;

      // The folder goes with its cache files; a failure (a file in use) is swallowed, so clearing
      // is best effort.
      try {
        Directory.Delete(folder, true);
      }
      catch {
      }
    }

    /// <summary>
    /// Hashes fileNameToSearch and returns the first case-insensitive match among the given names,
    /// in its stored spelling, or an empty string.
    /// </summary>
    string GetFileNameByHash(string[] hashedFileNames, string fileNameToSearch) {
      if (hashedFileNames == null || hashedFileNames.Length == 0 || string.IsNullOrEmpty(fileNameToSearch))
        return string.Empty;

      string hashToSearch = CacheUtils.GetHashedFileName(fileNameToSearch);
      for (int i = 0; i < hashedFileNames.Length; i++) {
        if (string.Compare(hashedFileNames[i], hashToSearch, true) == 0)
          return hashedFileNames[i];
      }
      return string.Empty;
    }

    string[] EnumerateFileNames(string folderName) {
      if (string.IsNullOrEmpty(folderName))
        return null;

      // Directory.GetFiles throws DirectoryNotFoundException when the folder does not exist.
      string[] filePaths = Directory.GetFiles(folderName);
      string[] hashedFileNames = new string[filePaths.Length];
      for (int i = 0; i < filePaths.Length; i++) {
        hashedFileNames[i] = Path.GetFileNameWithoutExtension(filePaths[i]);
      }
      return hashedFileNames;
    }

    string FindFileInFolder(string folderName, string fileName) {
      string[] fileNames = EnumerateFileNames(folderName);
      if (fileNames == null)
        return string.Empty;

      string hashName = GetFileNameByHash(fileNames, fileName);
      // With no match, hashName is empty and the result is the folder joined with ".cache".
      return Path.Combine(folderName, hashName + "." + STR_Cache);
    }

    /// <summary>
    /// A system assembly maps to the user path plus AssemblyCache plus the hashed name; any other
    /// assembly needs the solution's storage path. With no base folder the result is null, and the
    /// path carries no extension.
    /// </summary>
    internal string GetAssemblyCachePath(SolutionElement solution, string assemblyPath) {
      string baseFolderPath = null;
      if (AssemblyReferenceInfo.IsSystemAssembly(assemblyPath)) {
        baseFolderPath = GetSystemCacheFolder();
      }
      else {
        if (solution != null)
          baseFolderPath = solution.GetStorageBasePath();
      }

      if (string.IsNullOrEmpty(baseFolderPath))
        return null;

      string parentPath = Path.Combine(baseFolderPath, STR_AssemblyCache);
      string hashName = CacheUtils.GetHashedFileName(assemblyPath);

      return Path.Combine(parentPath, hashName);
    }

    internal int GetAssemblyModelCookie(AssemblyModelBase model) {
      if (model == null)
        return -1;

      AssemblyReference reference = model.Assembly;
      if (reference == null)
        return -1;

      return GetAssemblyModelCookie(reference.Name);
    }

    /// <summary>
    /// The cookie is a case-insensitive invariant hash of the name, so "System" and "system" get
    /// the same cookie. Null gives -1; a real hash is masked to be non-negative.
    /// </summary>
    internal int GetAssemblyModelCookie(string name) {
      if (name == null)
        return -1;

      // For example, a hash of -5 (0xFFFFFFFB) masks to 0x7FFFFFFB, which is 2147483643; distinct
      // names can still share a cookie.
      return System.Collections.CaseInsensitiveHashCodeProvider.DefaultInvariant.GetHashCode(name) & 0x7FFFFFFF;
    }

    /// <summary>
    /// Returns null for an unknown cookie, and after CloseFileSystem has emptied the index.
    /// </summary>
    internal AssemblyModelBase GetAssemblyModel(int cookie) {
      if (_AssemblyModelsCache == null)
        return null;

      MetaDataAssemblyModel model;
      if (_AssemblyModelsCache.TryGetValue(cookie, out model))
        return model;

      return null;
    }

    /// <summary>
    /// Every model goes into _AssemblyModels so CloseFileSystem can close its cache, even when it
    /// has no cookie (no name) and it is not indexed.
    /// </summary>
    public AssemblyModelBase CreateAssemblyModel(AssemblyReference reference) {
     if (reference == null)
        return null;

      MetaDataAssemblyModel model = new MetaDataAssemblyModel(reference);
      _AssemblyModels.Add(model);

      int cookie = GetAssemblyModelCookie(model);
      if (cookie < 0)
        return model;

      // A later model whose cookie is already taken, for the same name in another case or a hash
      // collision, is reachable only through the list.
      if (!_AssemblyModelsCache.ContainsKey(cookie))
        _AssemblyModelsCache.Add(cookie, model);

      return model;
    }

    public string GetCoreAssemblyPath() {
      // Uses the same instance lock as the reference table methods.
      lock (this) {
        if (_CoreAssemblyPath != null)
          return _CoreAssemblyPath;

        _CoreAssemblyPath = FrameworkHelper.GetActiveMSCorLibPath();
        return _CoreAssemblyPath;
      }
    }

    public string GetVBRuntimeAssemblyPath() {
        lock (this) {
            if (_VBRuntimeAssemblyPath == null)
                _VBRuntimeAssemblyPath = FrameworkHelper.GetVBRuntimeLibPath();
            return _VBRuntimeAssemblyPath;
        }
    }

    public string GetAssemblyPath(string assemblyName) {
      if (assemblyName == null || assemblyName.Length == 0)
        return null;

      return FrameworkHelper.GetAssemblyPath(assemblyName);
    }

    /// <summary>
    /// A linear scan that uses IsEqual, so a match is whatever IsEqual accepts, not only a key that
    /// is equal by hash.
    /// </summary>
    public AssemblyReference FindAssemblyReference(AssemblyReference assembly) {
      lock (this) {
        IDictionaryEnumerator enumerator = _AssemblyReferences.GetEnumerator();
        while (enumerator.MoveNext()) {
          AssemblyReference assemblyEntry = enumerator.Key as AssemblyReference;
          if (assemblyEntry != null && assemblyEntry.IsEqual(assembly))
            return assemblyEntry;
        }
        return null;
      }
    }

    /// <summary>
    /// LocalPath is compared without regard to case; a reference whose LocalPath throws is logged
    /// and skipped, and the scan goes on.
    /// </summary>
    public AssemblyReference FindAssemblyReference(string path) {
      lock (this) {
        foreach (AssemblyReference reference in _AssemblyReferences.Keys) {
          try {
            string localPath = reference.LocalPath;
            if (string.Compare(localPath, path, true) == 0)
              return reference;
          }
          catch (Exception ex) {
            Log.SendException(ex);
          }
        }//foreach
        return null;
      }//lock
    }

    public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly) {
      return AddAssemblyReference(project, assembly, ScopeOptions.None);
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public AssemblyReference AddAssemblyReference(ProjectElement project, AssemblyReference assembly, ScopeOptions options) {
      // The lock is reentrant, so the nested lock(this) in FindAssemblyReference does not block
      // this thread.
      lock (this) {
        if (assembly == null)
          return null;

        AssemblyReference registered = FindAssemblyReference(assembly);
        if (registered == null) {
          registered = assembly;
          // A new reference gets an empty project set and the default parent, and is queued for
          // parsing once, when first registered.
          _AssemblyReferences.Add(registered, new Hashtable());
          registered.SetParent(_Solution);
          ParseWorkerThread.Instance.AddReference(registered, options);
        }

        // A project's solution replaces the parent, also for a reference that was already
        // registered.
        if (project != null && project.Solution != null) {
          SolutionElement solution = project.Solution;
          registered.SetParent(solution);
        }

        AddProject(registered, project);
        return registered;
      }
    }

    public void RemoveAssemblyReference(ProjectElement project, AssemblyReference assembly) {
      lock (this) {
        // An unknown reference gives null, and RemoveProject then does nothing.
        AssemblyReference registered = FindAssemblyReference(assembly);
        RemoveProject(registered, project);
      }
    }

    public AssemblyReference GetAssemblyReference(string path) {
      lock (this) {
        AssemblyReference reference = FindAssemblyReference(path);
        if (reference != null)
          return reference;

        // An unknown path is registered with no project, so no RemoveAssemblyReference call will
        // ever unregister it; only Clear removes it. A path equal to a registered reference (the
        // same file written another way) gives that reference.
        reference = new AssemblyReference(path);
        reference = AddAssemblyReference(null, reference);
        return reference;
      }
    }

    public void Rebuild() {
      lock (this) {
        // Rebuild keeps registrations and models, invalidates each assembly and empties the shared
        // strings.
        InvalidateAssemblies();
        _Strings.ClearStrings();
      }
    }

    public void Clear() {
      lock (this) {
        if (!_CanClear)
          return;

        // Scopes are closed before the references are dropped; the model caches are closed last,
        // by CloseFileSystem.
        ScopeManager.CloseAll();
        _AssemblyReferences.Clear();
        _Strings.ClearStrings();
        CloseFileSystem();
      }
    }

    /// <summary>
    /// Closes each model's CacheManager and then empties the list and the cookie index, so
    /// GetAssemblyModel returns null until new models are created.
    /// </summary>
    void CloseFileSystem() {
      if (_AssemblyModels == null)
        return;

      for (int i = 0; i < _AssemblyModels.Count; i++) {
        _AssemblyModels[i].CacheManager.Close();
      }
      _AssemblyModels.Clear();
      _AssemblyModelsCache.Clear();
    }

    /// <summary>
    /// Resolves the assembly file, then its cache path, creates the directory and writes the model;
    /// a missing step at any point returns silently, and only a MetaDataAssemblyModel is written.
    /// </summary>
    public void SaveAssembly(SolutionElement solution, AssemblyReference reference) {
      if (reference == null)
        return;

      string path = GetAssemblyPath(reference);
      if (string.IsNullOrEmpty(path))
        return;

      string cachePath = GetAssemblyCachePath(solution, path);
      if (string.IsNullOrEmpty(cachePath))
        return;

      FileUtilities.CreateDirectoryIfNecessary(cachePath);

      MetaDataAssemblyModel model = reference.AssemblyModel as MetaDataAssemblyModel;
      if (model == null)
        return;

      model.Write(cachePath);
    }

    /// <summary>
    /// Covers every model created since the last Clear, including those whose references have since
    /// left the table.
    /// </summary>
    public List<TypeMembersManager> GetTypeManagers() {
      List<TypeMembersManager> result = new List<TypeMembersManager>();

      if (_AssemblyModels != null) {
        for (int i = 0; i < _AssemblyModels.Count; i++) {
          MetaDataAssemblyModel model = _AssemblyModels[i];
          if (model != null && model.MembersManager != null)
            result.Add(model.MembersManager);
        }
      }

      return result;
    }

    /// <summary>
    /// Tried in order: a non-empty full name through ScopeManager, whose result is returned as is
    /// with no fallback; then the file path; then a shared lookup by name; then the target assembly
    /// folders.
    /// </summary>
    public string GetAssemblyPath(AssemblyReference reference) {
      if (reference == null)
        return string.Empty;

      if (reference.HasFullName) {
        string fullName = reference.FullName;

        if (!string.IsNullOrEmpty(fullName))
          return ScopeManager.GetAssemblyPath(fullName);
      }

      if (!string.IsNullOrEmpty(reference.FilePath))
        return PathUtils.GetLocalPath(reference.FilePath);

      //get shared assembly path
      string assemblyPath = FrameworkHelper.GetAssemblyPath(reference.Name);
      if (!string.IsNullOrEmpty(assemblyPath))
        return assemblyPath;

      //get reference assembly path
      string[] targetAssemblyFolders = FrameworkHelper.GetAssemblyFoldersPaths();
      return FrameworkHelper.GetAssemblyPath(reference.Name, targetAssemblyFolders);
    }

    /// <summary>
    /// Only references registered after this call get the solution as their default parent.
    /// </summary>
    public void SetParentSolution(SolutionElement solution) {
      _Solution = solution;
    }

    public IElement FindElementByFullName(string assemblyPath, string fullName, bool caseSensitive) {
      if (string.IsNullOrEmpty(assemblyPath) || string.IsNullOrEmpty(fullName))
        return null;
      // An unknown path is registered here as a side effect of the lookup.
      AssemblyReference reference = GetAssemblyReference(assemblyPath);
      if (reference == null)
        return null;
      else
        return reference.FindElementByFullName(fullName, true, caseSensitive);
    }

    public void LoadAllAssemblies() {
      // Assemblies is a snapshot, so the models are loaded outside the lock.
      AssemblyReferenceCollection references = Assemblies;
      if (references != null && references.Count > 0) {
        foreach (AssemblyReference reference in references) {
          AssemblyModelBase model = reference.AssemblyModel;
          if (model != null)
            model.LoadIfNeeded();
        }
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void LoadAllAssemblies(ScopeOptions options) {
      AssemblyReferenceCollection references = Assemblies;
      if (references != null && references.Count > 0) {
        foreach (AssemblyReference reference in references) {
          AssemblyModelBase model = reference.AssemblyModel;
          if (model != null)
            model.LoadIfNeeded(options);
        }
      }
    }

    public AssemblyReferenceCollection Assemblies {
      get {
        lock (this) {
          return GetAssemblies();
        }
      }
    }

    public GlobalStringStorage Strings {
      get {
        return _Strings;
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public bool CanClear {
      get { return _CanClear; }
      set { _CanClear = value; }
    }

    /// <summary>
    /// Double-checked locking: only the first access to find the field null creates the instance.
    /// </summary>
    public static AssemblyReferenceManager Instance {
      get {
        if (_Instance == null) {
          lock (_InstanceLock) {
            if (_Instance == null)
              _Instance = new AssemblyReferenceManager();
            return _Instance;
          }
        }
        else
          return _Instance;
      }
    }//Instance
  }
}
