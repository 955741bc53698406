using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The disk cache of a project's symbols: one file per source file, named by the hash of the
	/// source file's path, in a folder named by the hash of the project's path (under the
	/// solution's storage folder, else, as for a solution without a file, beside the project
	/// file). A cache file starts with the CacheUtils version marker and the source file's time
	/// of last change; a file of another version or of an older source is not loaded, and the
	/// next save writes it anew. An
	/// assembly model's cache file is made by Create and kept open (others may read it) until
	/// Close.
	/// </summary>
	public class SourceCacheManager {
		const string STR_SourceCache = "SourceCache";
		const string STR_Macros = ".macros";
		const string STR_MacrosCalls = ".calls";
		ProjectElement _Project;
		string _Folder;
		FileStream _Stream;

		public SourceCacheManager() {
		}

		public SourceCacheManager(ProjectElement project) {
			_Project = project;
			string basePath = project.Solution != null ? project.Solution.GetStorageBasePath() : null;
			if (String.IsNullOrEmpty(basePath))
				basePath = Path.GetDirectoryName(Path.GetFullPath(project.FilePath));
			_Folder = Path.Combine(Path.Combine(basePath, STR_SourceCache), CacheUtils.GetHashedFileName(project.FilePath));
		}
		string GetCachePath(string name) {
			return Path.Combine(_Folder, CacheUtils.GetHashedFileName(name));
		}
		static long GetSourceTime(SourceFile file) {
			return File.Exists(file.Name) ? File.GetLastWriteTimeUtc(file.Name).Ticks : 0;
		}
		/// <summary>
		/// Opens the file's cache when it has the current version and the source has not changed
		/// since; the reader stands after that header.
		/// </summary>
		public bool CanLoadFromCache(SourceFile file, out BinaryReader reader) {
			reader = null;
			string path = GetCachePath(file.Name);
			if (!File.Exists(path))
				return false;
			reader = new BinaryReader(File.OpenRead(path));
			if (CacheUtils.CheckVersion(reader.BaseStream) && reader.ReadInt64() == GetSourceTime(file))
				return true;
			reader.Close();
			reader = null;
			return false;
		}
		public void LoadDataFromCache(SourceFile file, BinaryReader reader, out SourceCacheData data, out bool storeStrings) {
			data = new SourceCacheData();
			storeStrings = reader.ReadBoolean();
			data.Symbols = ProjectSourceModelCache.Read(reader, _Project);
			data.FileReferenceHash = HashtableUtils.CreateHashtable(_Project.IsCaseSensitiveLanguage);
			for (int i = 0, count = reader.ReadInt32(); i < count; i++)
				data.FileReferenceHash[storeStrings ? (object)reader.ReadString() : reader.ReadInt32()] = true;
			data.FriendAssemblyNames = new FriendAssemblies();
			for (int i = 0, count = reader.ReadInt32(); i < count; i++)
				data.FriendAssemblyNames.Add(reader.ReadString());
			data.Xmlns = new XmlNamespaces();
			for (int i = 0, count = reader.ReadInt32(); i < count; i++)
				data.Xmlns.Add(reader.ReadString(), reader.ReadString(), ReadNullable(reader));
			data.TagPrefixes = new TagPrefixInfoDictionary();
			for (int i = 0, count = reader.ReadInt32(); i < count; i++) {
				TagPrefixInfo info = new TagPrefixInfo();
				info.Name = reader.ReadString();
				info.Namespace = reader.ReadString();
				info.Assembly = ReadNullable(reader);
				data.TagPrefixes.AddTagPrefix(info);
			}
		}
		/// <summary>
		/// Writes the file's cache: the header, whether the names are kept as strings, the symbols,
		/// the names, the friend assemblies, the xml namespaces and the tag prefixes.
		/// </summary>
		public void SaveDataToCache(SourceFile file, SourceCacheData data, bool keepStrings) {
			Directory.CreateDirectory(_Folder);
			using (FileStream stream = File.Create(GetCachePath(file.Name))) {
				BinaryWriter writer = new BinaryWriter(stream);
				CacheUtils.WriteCacheVersion(stream);
				writer.Write(GetSourceTime(file));
				writer.Write(keepStrings);
				ProjectSourceModelCache.Write(writer, data.Symbols);
				ICollection names = data.FileReferenceHash == null ? new object[0] : (ICollection)data.FileReferenceHash.Keys;
				writer.Write(names.Count);
				foreach (object name in names)
					if (keepStrings)
						writer.Write((string)name);
					else
						writer.Write((int)name);
				List<string> friends = data.FriendAssemblyNames == null ? new List<string>() : data.FriendAssemblyNames.FriendAssembliesNames;
				writer.Write(friends.Count);
				foreach (string name in friends)
					writer.Write(name);
				List<string[]> xmlns = new List<string[]>();
				if (data.Xmlns != null)
					foreach (string xmlNamespace in data.Xmlns.XmlNamespaceNames)
						foreach (NamespaceInfo info in data.Xmlns[xmlNamespace])
							xmlns.Add(new string[] { xmlNamespace, info.NamespaceName, info.AssemblyName });
				writer.Write(xmlns.Count);
				foreach (string[] entry in xmlns) {
					writer.Write(entry[0]);
					writer.Write(entry[1]);
					WriteNullable(writer, entry[2]);
				}
				List<TagPrefixInfo> prefixes = new List<TagPrefixInfo>();
				if (data.TagPrefixes != null)
					foreach (TagPrefixInfoList list in data.TagPrefixes.Values)
						prefixes.AddRange(list);
				writer.Write(prefixes.Count);
				foreach (TagPrefixInfo info in prefixes) {
					writer.Write(info.Name);
					writer.Write(info.Namespace);
					WriteNullable(writer, info.Assembly);
				}
				writer.Flush();
			}
		}
		static string ReadNullable(BinaryReader reader) {
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}
		static void WriteNullable(BinaryWriter writer, string value) {
			writer.Write(value != null);
			if (value != null)
				writer.Write(value);
		}
		public Stream Create(string fileName) {
			Close();
			_Stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
			return _Stream;
		}
		/// <summary>
		/// Each source cache file is opened and closed by the call that uses it; only the file made
		/// by Create stays open until here.
		/// </summary>
		public void Close() {
			if (_Stream == null)
				return;
			_Stream.Close();
			_Stream = null;
		}
		static void WriteLines(string path, IEnumerable<string> lines) {
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, new List<string>(lines).ToArray());
		}
		public void WriteProjectMacros(string projectName, string[] defines) {
			WriteLines(GetCachePath(projectName) + STR_Macros, defines);
		}
		public string[] ReadProjectMacros(string projectName) {
			string path = GetCachePath(projectName) + STR_Macros;
			return File.Exists(path) ? File.ReadAllLines(path) : null;
		}
		/// <summary>
		/// One line per macro: its name, then the files that call it, tab separated.
		/// </summary>
		public void WriteMacrosCalls(string projectName, DefinesNames calls) {
			List<string> lines = new List<string>();
			if (calls != null)
				foreach (KeyValuePair<string, List<string>> entry in calls)
					lines.Add(entry.Key + "\t" + String.Join("\t", entry.Value.ToArray()));
			WriteLines(GetCachePath(projectName) + STR_MacrosCalls, lines);
		}
		public DefinesNames ReadMacrosCalls(string projectName) {
			string path = GetCachePath(projectName) + STR_MacrosCalls;
			if (!File.Exists(path))
				return null;
			DefinesNames result = new DefinesNames();
			foreach (string line in File.ReadAllLines(path)) {
				string[] parts = line.Split('\t');
				result[parts[0]] = new List<string>(parts).GetRange(1, parts.Length - 1);
			}
			return result;
		}
		/// <summary>
		/// A type's members in a stream of their own, for a type whose members are released.
		/// </summary>
		public void SaveMembersInSeparateStream(ITypeElement type, IMemberElementCollection members, BinaryWriter writer) {
			IElementCollection elements = new IElementCollection();
			for (int i = 0; members != null && i < members.Count; i++)
				elements.Add(members[i]);
			ProjectSourceModelCache.Write(writer, elements);
		}
		public NodeList ReadMembersFromSeparateStream(ITypeElement type, BinaryReader reader) {
			IElementCollection elements = ProjectSourceModelCache.Read(reader.BaseStream, _Project, type);
			if (elements == null)
				return null;
			NodeList result = new NodeList();
			foreach (IElement element in elements)
				result.Add(element);
			return result;
		}
	}
}
