using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The lite symbols of one file of a project's symbol cache, and the names the file holds
	/// (Hash): the names themselves when strings are kept, else their hash codes.
	/// </summary>
	public class FileReferencesCache {
		IElementCollection _LiteElements;
		Hashtable _Hash;

		FileReferencesCache(IElementCollection liteElements, Hashtable hash) {
			_LiteElements = liteElements;
			_Hash = hash;
		}
		static Hashtable CollectNames(SourceFile parsedFile, bool caseSensitive, bool keepStrings) {
			Hashtable result = HashtableUtils.CreateHashtable(caseSensitive);
			foreach (IElement element in parsedFile.AllChildren) {
				string name = element.Name;
				if (string.IsNullOrEmpty(name))
					continue;
				object key = keepStrings ? (object)name : (caseSensitive ? name : name.ToLowerInvariant()).GetHashCode();
				result[key] = true;
			}
			return result;
		}
		/// <summary>
		/// The symbols of a file whose elements are kept as its roots (page, markup and generated
		/// files).
		/// </summary>
		public static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, IElementCollection symbols, bool caseSensitive, bool keepStrings) {
			return new FileReferencesCache(symbols, CollectNames(parsedFile, caseSensitive, keepStrings));
		}
		public static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, bool caseSensitive, bool keepStrings) {
			return Create(proxy, parsedFile, new IElementCollection(), caseSensitive, keepStrings);
		}
		/// <summary>
		/// A file loaded from the disk cache.
		/// </summary>
		public static FileReferencesCache Create(SourceFile proxy, IElementCollection liteElements, Hashtable hash, bool storeStrings) {
			return new FileReferencesCache(liteElements, hash);
		}
		public IElementCollection LiteElements {
			get { return _LiteElements; }
		}
		public Hashtable Hash {
			get { return _Hash; }
		}
	}
}
