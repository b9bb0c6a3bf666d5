/*
 * Saves parsed element collections for a project's source files into two cache files in a storage
 * folder, and later reads back either the entries whose source files changed or the ones that did
 * not. SerializeCache writes a version header to each file, then a record count, then for each
 * source file a "missing" flag and, if the file exists, a signature record (root-relative path,
 * last write time, size, start and end offsets) in the signature file, with the element data in
 * the content file. All reading goes through IterateFilesInCache, which checks both headers, walks
 * the signature records in order and passes each one, with the shared content reader, to a
 * callback. Each callback either reads that entry's bytes or seeks past them, which keeps the
 * content reader aligned with the next record. A file counts as changed when its current size or
 * last write time differs from the stored one.
 */
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.Parser;

namespace CR_CodeIssueUI
{
    /// <summary>
    /// Describes one cached source file: size and last write time are compared against the file on
    /// disk, and StartPosition and EndPosition are byte offsets into the content file that bracket
    /// this file's entry, with EndPosition exclusive.
    /// </summary>
    public class CacheItemSignature
    {
        private string _Path;
        private long _StartPosition;
        private long _EndPosition;
        private long _Size;
        DateTime _LastWriteTime;
        /// <summary>
        /// Only the path is set here; the other values are filled in by object initializers at each
        /// creation site.
        /// </summary>
        public CacheItemSignature(string name)
        {
            _Path = name;
        }
        public DateTime LastWriteTime
        {
            get
            {
                return _LastWriteTime;
            }
            set
            {
                _LastWriteTime = value;
            }
        }
        public long Size
        {
            get
            {
                return _Size;
            }
            set
            {
                _Size = value;
            }
        }
        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
            }
        }
        public long StartPosition
        {
            get
            {
                return _StartPosition;
            }
            set
            {
                _StartPosition = value;
            }
        }
        public long EndPosition
        {
            get
            {
                return _EndPosition;
            }
            set
            {
                _EndPosition = value;
            }
        }

    }
    public class CacheManager
    {
        /// <summary>
        /// With createNew, an existing file is deleted and FileMode.Create is used; without it, a
        /// missing file gives null rather than an exception from FileMode.Open. A null or empty
        /// name also gives null.
        /// </summary>
        private Stream GetFileStream(string fileName, bool createNew)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            FileMode createMode = FileMode.Open;

            bool fileExists = System.IO.File.Exists(fileName);
            if (createNew)
            {
                createMode = FileMode.Create;
                if (fileExists)
                {
                    System.IO.File.Delete(fileName);
                }
            }
            else
            {
                if (!fileExists)
                    return null;
            }

            Stream result = new FileStream(fileName, createMode);
            return result;

        }
        /// <summary>
        /// Both files sit directly in the storage folder: the content file holds serialized
        /// elements, and the signature file holds the index records that locate them.
        /// </summary>
        const string STR_ContentFileName = "content.dxcache";
        const string STR_SignatureFileName = "signature.dxcache";
        private Stream GetNodesStream(string projectRoot, bool createNew)
        {
            if (string.IsNullOrEmpty(projectRoot))
                return null;

            string fileName = Path.Combine(projectRoot, STR_ContentFileName);
            return GetFileStream(fileName, createNew);
        }
        private Stream GetSignatureStream(string projectRoot, bool createNew)
        {
            if (string.IsNullOrEmpty(projectRoot))
                return null;

            string fileName = Path.Combine(projectRoot, STR_SignatureFileName);
            return GetFileStream(fileName, createNew);
        }
        /// <summary>
        /// Accepts null so callers can close both streams even when only one of them opened.
        /// </summary>
        private void CloseStream(Stream stream)
        {
            if (stream == null)
                return;
            stream.Close();
        }
        /// <summary>
        /// Returns null for a file that does not exist; StartPosition and EndPosition stay 0 for
        /// the caller to set.
        /// </summary>
        CacheItemSignature GetFileSignature(string name)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(name);
            if (!file.Exists)
                return null;

            return new CacheItemSignature(name)
            {
                LastWriteTime = file.LastWriteTime,
                Size = file.Length,
            };
        }
        /// <summary>
        /// Layout is an Int32 element count followed by each element, which is the form
        /// DeserializeNodes reads back. Before it is written, each element implementing
        /// IElementModifier has its parent set to null, so the caller's live elements are changed.
        /// A null element throws, and SerializeCache catches and logs the exception.
        /// </summary>
        void SerializeNodes(IElementCollection nodes, BinaryWriter writer)
        {
            writer.Write(nodes.Count);
            LighterElementSerializer serializer = new LighterElementSerializer();
            for (int i = 0; i < nodes.Count; ++i)
            {
                IElement element = nodes[i];

                if (element == null)
                    throw new Exception("Element was null");
                IElementModifier modifier = element as IElementModifier;

                if (modifier != null)
                    modifier.SetParent(null);
                serializer.Serialize(writer, element);
            }
            writer.Flush();
        }
        void SerializeSignature(CacheItemSignature signature,string projectRoot, BinaryWriter writer)
        {
            string path = signature.Path;
            string relativePath = string.Empty;
            // The root, with one trailing separator, is removed as a prefix. For example,
            // root "C:\p" and path "C:\p\a.cs" give "a.cs". A path not under the root is
            // stored as it is.
            string rootPrefix = projectRoot.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!path.StartsWith(rootPrefix, StringComparison.Ordinal))
                relativePath = path;
            else
              relativePath = path.Substring(rootPrefix.Length);
            // The write order (path, time as ToBinary Int64, size, start, end) must match the read
            // order in DeserializeSignature.
            writer.Write(relativePath);
            writer.Write(signature.LastWriteTime.ToBinary());
            writer.Write(signature.Size);
            writer.Write(signature.StartPosition);
            writer.Write(signature.EndPosition);
            writer.Flush();
        }
        /// <summary>
        /// The boolean written first is the "missing" flag: true means the source file does not
        /// exist, and nothing else is written for it in either file. Otherwise the content position
        /// is taken before and after writing, so the signature covers exactly this entry. For
        /// example, positions 100 and 340 give StartPosition 100 and EndPosition 340, a 240-byte
        /// entry.
        /// </summary>
        void SerializeSourceFile(string projectRoot, string path, IElementCollection nodes, BinaryWriter nodesWriter, BinaryWriter signatureWriter)
        {
            if (!System.IO.File.Exists(path))
            {
                signatureWriter.Write(true);
                return;
            }
            signatureWriter.Write(false);
            CacheItemSignature signature = GetFileSignature(path);
            signature.StartPosition = nodesWriter.BaseStream.Position;
            SerializeNodes(nodes, nodesWriter);
            signature.EndPosition = nodesWriter.BaseStream.Position;
            SerializeSignature(signature, projectRoot, signatureWriter);
        }
        /// <summary>
        /// The bytes are copied raw with no added count, so they must already have the layout
        /// SerializeNodes produces. A value that is neither an IElementCollection nor a byte[]
        /// arrives here as null, which BinaryWriter.Write rejects with an exception that
        /// SerializeCache logs.
        /// </summary>
        void SerializeSourceFile(string projectRoot, string path, byte[] nodes, BinaryWriter nodesWriter, BinaryWriter signatureWriter)
        {
            if (!System.IO.File.Exists(path))
            {
                signatureWriter.Write(true);
                return;
            }
            signatureWriter.Write(false);
            CacheItemSignature signature = GetFileSignature(path);
            signature.StartPosition = nodesWriter.BaseStream.Position;
            nodesWriter.Write(nodes);
            signature.EndPosition = nodesWriter.BaseStream.Position;
            SerializeSignature(signature, projectRoot, signatureWriter);
        }
        /// <summary>
        /// Returns null when the "missing" flag is set, and in that case reads nothing more.
        /// Path.Combine returns an absolute stored path unchanged, so a path that was stored
        /// because it was not under the root comes back as it was.
        /// </summary>
        CacheItemSignature DeserializeSignature(BinaryReader reader, string projectRoot)
        {
            bool sourceFileIsMiss = reader.ReadBoolean();
            if (sourceFileIsMiss)
                return null;
          
            string relativePath = reader.ReadString();
            return new CacheItemSignature(Path.Combine(projectRoot, relativePath))
            {
                LastWriteTime = DateTime.FromBinary(reader.ReadInt64()),
                Size = reader.ReadInt64(),
                StartPosition = reader.ReadInt64(),
                EndPosition = reader.ReadInt64(),
            };
        }
        IElementCollection DeserializeNodes(BinaryReader reader)
        {
            IElementCollection result = new IElementCollection();
            int count = reader.ReadInt32();
            LighterElementSerializer deserializer = new LighterElementSerializer();

            for (int i = 0; i < count; ++i)
            {
                IElement element =
                  deserializer.Deserialize(reader);
                result.Add(element);
            }
            return result;

        }
        void DeserializeSourceFile(BinaryReader signatureReader, BinaryReader nodesReader, string projectRoot, out string path, out IElementCollection nodes)
        {
            CacheItemSignature signature = DeserializeSignature(signatureReader, projectRoot);
            path = signature.Path;
            nodes = DeserializeNodes(nodesReader);
        }
        /// <summary>
        /// A file that no longer exists gives false, so a deleted source file counts as unchanged.
        /// For example, a stored size of 1200 against a current size of 1210 counts as changed even
        /// if the time matches.
        /// </summary>
        bool FileWasChanged(CacheItemSignature storedSignature)
        {
            CacheItemSignature newSignature = GetFileSignature(storedSignature.Path);
            if (newSignature == null)
                return false;
            return ((newSignature.Size != storedSignature.Size) ||
               (newSignature.LastWriteTime != storedSignature.LastWriteTime));

        }
        /// <summary>
        /// Callback given the shared content reader and one signature. It must leave the reader at
        /// that entry's EndPosition before the next record is handled.
        /// </summary>
        private delegate void SignatureFunction(BinaryReader nodesReader, CacheItemSignature signature);

        private IElementCollection GetFileContent(BinaryReader nodesReader)
        {
            return DeserializeNodes(nodesReader);
        }
        /// <summary>
        /// Reads EndPosition minus StartPosition bytes from the reader's current position, so the
        /// reader must already be at StartPosition. That holds because entries are read in the same
        /// order they were written.
        /// </summary>
        private byte[] GetFileContent(BinaryReader nodesReader, CacheItemSignature signature)
        {
            long length = signature.EndPosition - signature.StartPosition;
            return nodesReader.ReadBytes((int)length);
        }
        /// <summary>
        /// Seeks to an absolute offset, so it works whether or not any part of the entry has been
        /// read.
        /// </summary>
        private void SkipNodes(CacheItemSignature signature, BinaryReader nodesReader)
        {
            nodesReader.BaseStream.Seek(signature.EndPosition, SeekOrigin.Begin);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders.
        /// </summary>
        private void CreateZenmeRixFolder(string projectRoot)
        {
            if (!Directory.Exists(projectRoot))
                Directory.CreateDirectory(projectRoot);
        }
        /// <summary>
        /// If either cache file is missing, the callback is never called and the method closes
        /// whichever stream did open. Records for missing source files are skipped without touching
        /// the content reader, because no content was written for them. Any exception, including
        /// one thrown by the callback, is logged and not rethrown, so callers keep whatever they
        /// collected before it.
        /// </summary>
        private void IterateFilesInCache(string projectRoot, string storagePath, SignatureFunction function)
        {
            try
            {
                Stream nodesStream = GetNodesStream(storagePath, false);
                Stream signatureStream = GetSignatureStream(storagePath, false);
                if (nodesStream == null || signatureStream == null)
                {
                    CloseStream(nodesStream);
                    CloseStream(signatureStream);
                    return;
                }
                try
                {
                    BinaryReader nodesReader = new BinaryReader(nodesStream);

                    BinaryReader signatureReader = new BinaryReader(signatureStream);
                    // Reading stops here unless CheckVersion returns true for both streams.
                    if (!(CacheUtils.CheckVersion(nodesStream) && CacheUtils.CheckVersion(signatureStream)))
                        return;
                    // The count includes records for missing source files, because SerializeCache
                    // writes cache.Count.
                    int count = signatureReader.ReadInt32();
                    for (int i = 0; i < count; ++i)
                    {
                        CacheItemSignature signature = DeserializeSignature(signatureReader, projectRoot);
                        if (signature == null)
                            continue;
                        if (function != null)
                            function(nodesReader, signature);
                    }
                }
                finally
                {
                    CloseStream(nodesStream);
                    CloseStream(signatureStream);
                }
            }
            catch (Exception ex)
            {
                Log.SendException("Exception while trying to deserialize cache", ex);
            }

        }

      
        /// <summary>
        /// Rewrites both cache files from scratch. Version headers go directly onto the streams
        /// before the BinaryWriters write anything, which matches the order in which
        /// IterateFilesInCache checks them. Errors are logged, not rethrown.
        /// </summary>
        public void SerializeCache(Dictionary<string, object> cache, string projectRoot, string storagePath)
        {
            try
            {
                CreateZenmeRixFolder(storagePath);
                // Opening with createNew deletes the previous cache files, so the old cache is
                // lost even if the writing below fails.
                Stream nodesStream = GetNodesStream(storagePath, true);
                Stream signatureStream = GetSignatureStream(storagePath, true);
                try
                {
                    if (nodesStream == null || signatureStream == null)
                        return;
                    CacheUtils.WriteCacheVersion(nodesStream);
                    CacheUtils.WriteCacheVersion(signatureStream);
                    BinaryWriter nodesWriter = new BinaryWriter(nodesStream);
                    BinaryWriter signatureWriter = new BinaryWriter(signatureStream);
                    // Values that are IElementCollection are serialized element by element; any
                    // other value goes to the byte[] overload.
                    signatureWriter.Write(cache.Count);
                    foreach (KeyValuePair<string, object> pair in cache)
                    {
                        IElementCollection nodes = pair.Value as IElementCollection;
                        if (nodes != null)
                            SerializeSourceFile(projectRoot, pair.Key, nodes, nodesWriter, signatureWriter);
                        else
                            SerializeSourceFile(projectRoot, pair.Key, pair.Value as byte[], nodesWriter, signatureWriter);
                    }
                }
                finally
                {
                    CloseStream(nodesStream);
                    CloseStream(signatureStream);
                }
            }
            catch (Exception ex)
            {
                Log.SendException("Exception while trying to serialize cache", ex);
            }
        }
        /// <summary>
        /// Collects deserialized elements for entries whose source file exists and differs in size
        /// or time; all other entries are skipped by seeking. Keys are the paths rebuilt from
        /// projectRoot. A duplicate key makes Dictionary.Add throw, which ends the iteration with
        /// the error logged.
        /// </summary>
        public Dictionary<string, IElementCollection> LoadChangedItems(string projectRoot, string storagePath)
        {
            Dictionary<string, IElementCollection> result = new Dictionary<string, IElementCollection>();
            IterateFilesInCache(projectRoot, storagePath,
            (nodesReader, signature) =>
            {
                if (FileWasChanged(signature))
                {
                    IElementCollection content = GetFileContent(nodesReader);
                    result.Add(signature.Path, content);

                }
                else
                {
                    SkipNodes(signature, nodesReader);
                }
            });
            return result;

        }
        /// <summary>
        /// Collects the raw bytes of each unchanged entry, including entries whose source file has
        /// since been deleted. The bytes are exactly what SerializeNodes wrote, so passing them
        /// back through the byte[] overload of SerializeSourceFile reproduces the same entry.
        /// </summary>
        public Dictionary<string, byte[]> LoadUnchangedItems(string projectRoot, string storagePath)
        {
            Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
            IterateFilesInCache(projectRoot, storagePath,
            (nodesReader, signature) =>
            {
                if (FileWasChanged(signature))
                {
                    SkipNodes(signature, nodesReader);
                }
                else
                {
                    byte[] content = GetFileContent(nodesReader, signature);
                    result.Add(signature.Path, content);

                }
            });
            return result;

        }
    }
}
