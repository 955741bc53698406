using System;
using System.IO;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser {
  public class CacheUtils {
    /// <summary>
    /// Bump this when the cache format changes; tables and cache files with any other version are
    /// rejected.
    /// </summary>
    public const int INT_CacheVersion = 22;
    public const int INT_CacheVersionSize = sizeof(Int32);

    /// <summary>
    /// Return a hashed form of a filename, path included.
    /// </summary>
    static string ComputeHash(string fileName) {
      byte[] data = null;

      // string.GetHashCode is not guaranteed stable across runtimes or processes; if it changes,
      // existing cache names stop matching and the assemblies are re-cached. It gives 8 hex
      // characters, for example 0x12345678 on little-endian becomes "78563412".
      int hash = fileName.GetHashCode();
      data = BitConverter.GetBytes(hash);

      // Build a string of hex from bytes
      StringBuilder hex = new StringBuilder();
      for (int i = 0; i < data.Length; i++) {
        hex.Append(data[i].ToString("x2"));
      }
      return hex.ToString();
    }

    /// <summary>
    /// Writes a version marker to the cache file.
    /// </summary>
    public static void WriteCacheVersion(Stream cacheStream) {
      cacheStream.Write(BitConverter.GetBytes(INT_CacheVersion), 0, INT_CacheVersionSize);
      cacheStream.Flush();
    }

    /// <summary>
    /// Checks a cache version marker to it is the correct version.
    /// </summary>
    public static bool CheckVersion(Stream cacheStream) {
      // A stream shorter than 4 bytes cannot hold the marker. The read starts at the current
      // position, so the caller must rewind first.
      if (cacheStream.Length < INT_CacheVersionSize)
        return false;

      byte[] versionBytes = new byte[INT_CacheVersionSize];
      cacheStream.Read(versionBytes, 0, INT_CacheVersionSize);
      int version = BitConverter.ToInt32(versionBytes, 0);
      return version == INT_CacheVersion;
    }

    public static string GetHashedFileName(string fileName) {
      return ComputeHash(fileName);
    }
  }
}
