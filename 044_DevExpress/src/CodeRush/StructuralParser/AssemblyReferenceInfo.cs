/*
 * Records an assembly reference's path, identifier, last write time and file size so that a later
 * call can tell whether the file on disk has changed since. WasChanged compares the stored time
 * and size with the file's current ones, and IsSystemAssembly tests whether the path lies under
 * the framework root folder.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
    internal class AssemblyReferenceInfo {
        string _Path;
        string _Guid;
        DateTime _LastWriteTime;
        long _LastFileSize;

        public AssemblyReferenceInfo() {}
        public AssemblyReferenceInfo(string path, string guid, DateTime lastWriteTime, long lastFileSize) {
            _Path = path;
            _Guid = guid;
            _LastWriteTime = lastWriteTime;
            _LastFileSize = lastFileSize;
        }
        public bool IsSystemAssembly() {
            return IsSystemAssembly(_Path);
        }
        /// <summary>
        /// Matches only when the framework root begins the path, ignoring case; a null or empty
        /// path gives false.
        /// </summary>
        public static bool IsSystemAssembly(string path) {
            if (String.IsNullOrEmpty(path))
                return false;
            return path.IndexOf(FrameworkHelper.GetFrameworkRootPath(), StringComparison.InvariantCultureIgnoreCase) == 0;
        }
        public bool WasChanged(string path) {
            FileInfo fileInfo = new FileInfo(path);
            try {
                // Times are compared as default-format text, so differences that format does not
                // show, such as fractions of a second, are ignored. An exception while reading the
                // file, such as a missing file, is reported as no change.
                return (fileInfo.LastWriteTime.ToString() != LastWriteTime.ToString()) || (fileInfo.Length != LastFileSize);
            } catch {
                return false;
            }
        }
        public string Path { get { return _Path; } set { _Path = value; } }
        public string Guid { get { return _Guid; } set { _Guid = value; } }
        public DateTime LastWriteTime { get { return _LastWriteTime; } set { _LastWriteTime = value; } }
        public long LastFileSize { get { return _LastFileSize; } set { _LastFileSize = value; } }
    }
}
