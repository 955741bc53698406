/*
 * Keeps an in-memory table from assembly path to an AssemblyReferenceInfo (GUID, last write time,
 * file size) and round-trips it through an XML file whose Root holds a VersionInfo element and
 * References/Reference elements. Load empties the table, parses the file, rejects it unless its
 * version equals CacheUtils.INT_CacheVersion, and then fills the table. Save writes the current
 * constant version and every entry back out. Between the two, UpdateReference records a file's
 * current size and time, and AssemblyChanged asks a stored entry whether the file on disk differs.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

using DevExpress.DXCore.IO;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {
  /// <summary>
  /// Manage assembly cache table file
  /// </summary>
  internal class AssemblyCacheTable {
    /// <summary>
    /// Assembly cache file structure:
    /// Root
    ///   VersionInfo
    ///   References
    ///     Reference
    /// </summary>
    const string STR_PathAttr = "Path";
    /// <summary>
    /// Save and Load both use these names, so a file written by Save is read back only while they
    /// stay the same.
    /// </summary>
    const string STR_GUIDAttr = "GUID";
    const string STR_LastWriteTimeAttr = "LastWriteTime";
    const string STR_LastFileSizeAttr = "LastFileSize";

    const string STR_VersionInfo = "VersionInfo";
    const string STR_Version = "Version";

    /// <summary>
    /// Keyed by the path string exactly as given, with the default ordinal case-sensitive comparer,
    /// so two spellings of one path are separate entries.
    /// </summary>
    Dictionary<string, AssemblyReferenceInfo> _References;
    /// <summary>
    /// Holds -1 after a load that found no version, and is set only by LoadVersionInfo; Clear does
    /// not reset it.
    /// </summary>
    int _CacheVersion;

    public AssemblyCacheTable() {
      _References = new Dictionary<string, AssemblyReferenceInfo>();
    }

    private void AddAttribute(XmlDocument doc, XmlElement parent, string name, string value) {
      XmlAttribute attr = doc.CreateAttribute(name);
      attr.Value = value;
      parent.Attributes.Append(attr);
    }

    /// <summary>
    /// A missing attribute gives an empty string; for the date and size attributes that makes the
    /// Parse calls in AddReferenceInfo throw FormatException, which ends Load.
    /// </summary>
    private string GetAttributeValue(XmlElement element, string name) {
      XmlAttribute attr = element.Attributes[name];
      if (attr == null)
        return string.Empty;

      return attr.Value;
    }

    private void AddReferenceInfo(XmlElement element) {
      if (element == null)
        return;

      string path = GetAttributeValue(element, STR_PathAttr);
      string guid = GetAttributeValue(element, STR_GUIDAttr);
      // Parsed with the current culture, the same culture that DateTime.ToString uses when
      // AddChildNodes writes the value.
      System.DateTime lastWriteTime = System.DateTime.Parse(GetAttributeValue(element, STR_LastWriteTimeAttr));
      long lastFileSize = long.Parse(GetAttributeValue(element, STR_LastFileSizeAttr));
      // Dictionary.Add throws ArgumentException on a second Reference with the same Path, and the
      // entries added before it stay in the table.
      _References.Add(path, new AssemblyReferenceInfo(path, guid, lastWriteTime, lastFileSize));
    }

    private void AddReferences(XmlNode root) {
      // The XPath is relative to Root and selects only Reference elements, so the XmlElement cast
      // in the loop holds.
      XmlNodeList references = root.SelectNodes("References/Reference");
      if (references == null)
        return;

      foreach (XmlElement reference in references) {
        AddReferenceInfo(reference);
      }
    }


    /// <summary>
    /// Writes one Reference element per table entry, in dictionary enumeration order, with the same
    /// attributes that AddReferenceInfo reads.
    /// </summary>
    private void AddChildNodes(XmlDocument doc, XmlElement xmlRoot) {
      // References cache
      XmlElement rootRef = doc.CreateElement("References");
      foreach (AssemblyReferenceInfo info in _References.Values) {
        XmlElement refEle = doc.CreateElement("Reference");
        AddAttribute(doc, refEle, STR_PathAttr, info.Path);
        AddAttribute(doc, refEle, STR_GUIDAttr, info.Guid);
        AddAttribute(doc, refEle, STR_LastWriteTimeAttr, info.LastWriteTime.ToString());
        AddAttribute(doc, refEle, STR_LastFileSizeAttr, info.LastFileSize.ToString());
        rootRef.AppendChild(refEle);
      }
      xmlRoot.AppendChild(rootRef);
    }

    private void SaveVersionInfo(XmlDocument doc, XmlElement xmlRoot) {
      XmlElement versionInfo = doc.CreateElement(STR_VersionInfo);
      // Writes the compiled constant rather than _CacheVersion, so a file saved by this build
      // passes CacheVersionIsValid on its next Load.
      AddAttribute(doc, versionInfo, STR_Version, CacheUtils.INT_CacheVersion.ToString());
      xmlRoot.AppendChild(versionInfo);
    }

    private void LoadVersionInfo(XmlNode root) {
      // Reset first, so a file with no VersionInfo element or no Version attribute is rejected by
      // CacheVersionIsValid. A non-numeric version makes int.Parse throw.
      _CacheVersion = -1;
      XmlNode versionInfoNode = root.SelectSingleNode(STR_VersionInfo);
      if (versionInfoNode == null)
        return;

      string versionStr = GetAttributeValue(versionInfoNode as XmlElement, STR_Version);
      if (string.IsNullOrEmpty(versionStr))
        return;

      _CacheVersion = int.Parse(versionStr);
    }

    /// <summary>
    /// Loads the cached table from xml file
    /// </summary>
    /// <param name="path">cache table path</param>
    public void Load(string path) {
      // Cleared before any check, so the table is empty even when Load throws on a missing file or
      // a wrong version.
      Clear();
      if (!File.Exists(path))
        throw new System.InvalidOperationException("Cache table file doesn't exist.");

      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources such as DTDs are not fetched while the document
      // loads.
      doc.XmlResolver = null;
      byte[] document = FileUtilities.ReadFile(path);
      using (MemoryStream stream = new MemoryStream(document)) {
        doc.Load(stream);
      }

      XmlNode root = doc.SelectSingleNode("Root");

      LoadVersionInfo(root);
      // On a version mismatch no references are read, and the table stays empty.
      if (!CacheVersionIsValid())
        throw new System.InvalidOperationException("Cache table version is not valid.");

      AddReferences(root);
    }

    /// <summary>
    /// Saves the file to the xml file
    /// </summary>
    /// <param name="path"></param>
    public void Save(string path) {
      // An empty path makes Save do nothing, silently.
      if (string.IsNullOrEmpty(path))
        return;

      XmlDocument doc = new XmlDocument();
      XmlElement xmlRoot = doc.CreateElement("Root");
      SaveVersionInfo(doc, xmlRoot);
      AddChildNodes(doc, xmlRoot);
      doc.AppendChild(xmlRoot);

      using (MemoryStream stream = new MemoryStream()) {
        doc.Save(stream);
        FileUtilities.WriteFile(path, stream);
      }
    }

    public bool CacheVersionIsValid() {
      return (_CacheVersion == CacheUtils.INT_CacheVersion);
    }

    /// <summary>
    /// An empty or unknown path counts as changed, so only a path that has a stored entry can
    /// report unchanged.
    /// </summary>
    public bool AssemblyChanged(string path) {
      if (string.IsNullOrEmpty(path))
        return true;

      AssemblyReferenceInfo info = GetAssemblyReferenceInfo(path);
      if (info == null)
        return true;

      return info.WasChanged(path);
    }

    public AssemblyReferenceInfo GetAssemblyReferenceInfo(string path) {
      AssemblyReferenceInfo info;
      // TryGetValue throws ArgumentNullException on a null key, so Contains and
      // GetAssemblyReferenceInfo need a non-null path.
      if (_References.TryGetValue(path, out info))
        return info;

      return null;
    }

    public bool Contains(string path) {
      return (GetAssemblyReferenceInfo(path) != null);
    }

    public void UpdateReference(string path) {
      AssemblyReferenceInfo info = GetAssemblyReferenceInfo(path);
      // A new entry gets a fresh GUID only here; later updates keep that GUID and refresh only
      // path, size and time from the file on disk.
      if (info == null) {
        info = new AssemblyReferenceInfo();
        info.Guid = System.Guid.NewGuid().ToString();
        _References.Add(path, info);
      }

      FileInfo fileInfo = new FileInfo(path);
      info.Path = path;
      info.LastFileSize = fileInfo.Length;
      info.LastWriteTime = fileInfo.LastWriteTime;
    }

    public void Clear() {
      _References.Clear();
    }
  }
}
