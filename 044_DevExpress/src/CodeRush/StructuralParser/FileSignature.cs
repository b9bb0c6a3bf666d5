/*
 * Identifies a file by path, length and last write time so a stored copy can be compared with the
 * file's current state. The path constructor reads these from disk and falls back to size -1 and
 * DateTime.MinValue when the file is missing or unreadable. Write and Read(BinaryReader) use one
 * field order: path string, Int64 size, Int64 ticks.
 */
using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
    public class FileSignature {
        private string _Path;
        private long _Size;
        private DateTime _LastChange;

        private FileSignature() {
        }
        public FileSignature(string path) {
            FileInfo info = new FileInfo(path);
            _Path = path;
            if (!info.Exists) {
                _Size = -1;
                _LastChange = DateTime.MinValue;
            }
            else{
                try {
                    _Size = info.Length;
                    _LastChange = info.LastWriteTime;
                }
                catch { // Access to path is denied
                    _Size = -1;
                    _LastChange = DateTime.MinValue;
                }
            }
        } 
        public FileSignature(string path, long size, DateTime lastChange) {
            _Path = path;
            _Size = size;
            _LastChange = lastChange;
        }
        public void Write(BinaryWriter writer) {
            writer.Write(_Path);
            writer.Write(_Size);
            // Only ticks are stored, so a read-back value loses its DateTimeKind; DateTime
            // equality compares ticks alone, so Match still succeeds.
            writer.Write(_LastChange.Ticks);
            writer.Flush();
        }
        public bool Match(FileSignature signature) {
            // The argument marking a missing or unreadable file never matches, even against an
            // identical signature.
            if ((signature.Size == -1) || (signature.LastChange == DateTime.MinValue))
                return false;
            // Paths compare with ordinal, case-sensitive string equality.
            return (_Path == signature.Path) && (_LastChange == signature._LastChange) &&
                (_Size == signature.Size);
        }
        public static FileSignature Read(BinaryReader reader) {
            FileSignature result = new FileSignature();
            result._Path = reader.ReadString();
            result._Size = reader.ReadInt64();
            long ticks = reader.ReadInt64();
            DateTime fileChangeTime = new DateTime(ticks);
            result._LastChange = fileChangeTime;
            return result;
        }
        /// <summary>
        /// Returns null when the file is absent. The reader is closed even if reading throws.
        /// </summary>
        public static FileSignature Read(string cacheFileName) {
            if (!File.Exists(cacheFileName))
                return null;
            BinaryReader reader = new BinaryReader(new FileStream(cacheFileName, FileMode.Open));
            FileSignature result;
            try {
                result = Read(reader);
            }
            finally {
                reader.Close();
            }
            return result;
        }

        public DateTime LastChange {
            get { return _LastChange; }
        }
        public string Path {
            get { return _Path; }
        }
        public long Size {
            get { return _Size; }
        }
    }
}
