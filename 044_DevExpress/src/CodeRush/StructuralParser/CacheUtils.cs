using System;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
    /// <summary>
    /// Version stamp and file naming shared by the cache files.
    /// </summary>
    public static class CacheUtils {
    public const int INT_CacheVersion = 161051;
    public const int INT_CacheVersionSize = 4;

    /// <summary>
    /// Writes 4 bytes in machine byte order at the current stream position.
    /// </summary>
    public static void WriteCacheVersion(Stream cacheStream) {
      cacheStream.Write(BitConverter.GetBytes(INT_CacheVersion), 0, INT_CacheVersionSize);
      cacheStream.Flush();
    }
    /// <summary>
    /// Reads from the current position, so the stream must sit at the stamp. Streams shorter than 4
    /// bytes are rejected.
    /// </summary>
    public static bool CheckVersion(Stream cacheStream) {
      if (cacheStream.Length < 4)
        return false;
      byte[] realCacheVersion = new byte[INT_CacheVersionSize];
      cacheStream.Read(realCacheVersion, 0, INT_CacheVersionSize);
      int version = BitConverter.ToInt32(realCacheVersion, 0);
      return version == INT_CacheVersion;
    }
    /// <summary>
    /// Gives 8 lowercase hex digits in BitConverter byte order. On little-endian, hash 0x01020304
    /// becomes "04030201".
    /// </summary>
    public static string GetHashedFileName(string fileName) {
      byte[] data = null;
      int hash = GetNameHash(fileName);
      data = BitConverter.GetBytes(hash);
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < data.Length; i++)
        sb.Append(data[i].ToString("x2"));
      return sb.ToString();
    }
    /// <summary>
    /// FNV-1a over the name's characters. Unlike string.GetHashCode, every runtime gives the same
    /// value, so the names and keys stored in the cache files are found again in a later run.
    /// </summary>
    public static int GetNameHash(string name) {
      uint hash = 2166136261;
      for (int i = 0; i < name.Length; i++)
        hash = (hash ^ name[i]) * 16777619;
      return (int)hash;
    }
  }
}
