using System;
using System.Text;
using System.Threading;
using System.IO;

namespace DevExpress.CodeRush.Core.Testing {
  /// <summary>
  /// Provides a set of methods to acquire a synchronization mutex.
  /// </summary>
  public sealed class MutexHelper {
    /// <summary>
    /// Mutex names cannot contain a backslash, so every path separator becomes '?', e.g. "C:\a/b"
    /// gives "C??a?b".
    /// </summary>
    private static string ReplacePathCharacters(string fileName) {
      StringBuilder builder = new StringBuilder(fileName);
      builder.Replace(Path.AltDirectorySeparatorChar, '?');
      builder.Replace(Path.DirectorySeparatorChar, '?');
      builder.Replace(Path.PathSeparator, '?');
      builder.Replace(Path.VolumeSeparatorChar, '?');
      return builder.ToString();
    }
    static string GetMutexName(string channelName) {
      string mutexName = "UnitTestRunner-" + ReplacePathCharacters(channelName);
      // Names longer than 260 characters are cut to the first 260, so channels differing only past
      // that point share one mutex.
      if (mutexName.Length > 260)
        mutexName = mutexName.Substring(0, 260);
      return mutexName;
    }


    /// <summary>
    /// Acquires a synchonization mutex.
    /// </summary>
    /// <param name="channelName">A channel name to be used to create a mutex name.</param>
    /// <returns>Syncronization mutex.</returns>
    public static Mutex AcquireMutex(string channelName) {
      // Creates or opens the named mutex without owning it; the caller must wait on it and dispose
      // it.
      Mutex mutex = new Mutex(false, GetMutexName(channelName));
      return mutex;
    }
  }
}
