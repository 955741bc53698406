using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// What the disk cache keeps of one file: its symbols, the names it holds, its friend
	/// assemblies, xml namespaces and tag prefixes.
	/// </summary>
	public class SourceCacheData {
		IElementCollection _Symbols;
		Hashtable _FileReferenceHash;
		FriendAssemblies _FriendAssemblyNames;
		XmlNamespaces _Xmlns;
		TagPrefixInfoDictionary _TagPrefixes;

		public IElementCollection Symbols {
			get { return _Symbols; }
			set { _Symbols = value; }
		}
		public Hashtable FileReferenceHash {
			get { return _FileReferenceHash; }
			set { _FileReferenceHash = value; }
		}
		public FriendAssemblies FriendAssemblyNames {
			get { return _FriendAssemblyNames; }
			set { _FriendAssemblyNames = value; }
		}
		public XmlNamespaces Xmlns {
			get { return _Xmlns; }
			set { _Xmlns = value; }
		}
		public TagPrefixInfoDictionary TagPrefixes {
			get { return _TagPrefixes; }
			set { _TagPrefixes = value; }
		}
	}
}
