/*
 * Groups linked identifiers that span several source files into one container. It keeps a per-file
 * MultiDocumentLidFile keyed by SourceFile node, plus a list that records the order in which files
 * were first added. Every Add overload funnels into the six-argument Add, which normalizes the
 * file node, creates the file's storage on first use and lets that storage create the link. Path
 * lookups scan the keys comparing names case-insensitively, while document lookups go through the
 * hashtable and can re-key a storage whose node changed. Commit rolls the edited list back to its
 * saved texts, reapplies them and pushes the new text to every storage inside one compound action,
 * with _Commiting blocking re-entrant commits. Once the last storage is removed, the container
 * asks its parent to drop it.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElmeLix
{
    // Holds one MultiDocumentLidFile for each file that takes part in the multi-file links.
    internal class MultiDocumentLidContainer : DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter
    {
        const string STR_MultifileLinkedIdentifiers = "Multi-file linked identifiers.";
        /// <summary>
        /// Owning plug-in; RemoveStorage calls its RemoveContainer once the last storage is gone.
        /// </summary>
        MultiDocumentLidEnginePlugIn _Parent;
        /// <summary>
        /// Created lazily through FileStorages and set back to null by Clear, so methods that read
        /// the field directly treat null as "no files".
        /// </summary>
        Hashtable _FileStorages;//Key is SourceFile, value is MultiDocumentLidFile
        /// <summary>
        /// Drives next/previous navigation, so its entries must be the same objects used as
        /// hashtable keys; re-keying therefore replaces the entry at its old position.
        /// </summary>
        ArrayList _FilesIndex;//List of the SourceFiles in the same order as they were processed
        /// <summary>
        /// At most one buffer lock is held at a time, because AddLock releases the previous lock
        /// before taking a new one.
        /// </summary>
        ITextBufferLock _TextBufferLock;
        /// <summary>
        /// True only while Commit propagates text. Commit and InsertAffix return early while it is
        /// set, because writing into other files can trigger further commits.
        /// </summary>
        private bool _Commiting;
        /// <summary>
        /// Empty string when the one-argument constructor is used; exposed through ID.
        /// </summary>
        private string _ID;
        /// <summary>
        /// Raised by OnContainerCommit only after the commit's compound action has closed and
        /// _Commiting has been cleared.
        /// </summary>
        public event MultiDocumentLidContainerCommittedEventHandler ContainterCommit;

        /// <summary>
        /// Creates a container whose ID is the empty string.
        /// </summary>
        public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent)
            : this(parent, string.Empty)
        {
        }

        public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent, string id)
        {
            // Neither the storage table nor the index is built here; both are created on first
            // access through their properties.
            _Parent = parent;
            _ID = id;
        }

        /// <summary>
        /// Normalizes a SourceFile to the node used as a storage key. When the node's Project is a
        /// ProjectElement and FindDiskFile returns a file, that disk file is used; otherwise the
        /// given node is kept, and null stays null. Add and the document lookups both go through
        /// this, so they use the same key for a file.
        /// </summary>
        private SourceFile GetFileNode(SourceFile fileNode)
        {
            if (fileNode == null)
                return fileNode;
            // If the file belongs to a project, the project is asked for the matching
            // disk file. If one is found, it is used instead of the given SourceFile.
            ProjectElement diskProject = fileNode.Project as ProjectElement;
            if (diskProject != null)
            {
                SourceFile diskFile;
                diskFile = diskProject.FindDiskFile(fileNode);
                if (diskFile != null)
                    fileNode = diskFile;
            }
            return fileNode;
        }

        /// <summary>
        /// Yields null when the document's FileNode is not a SourceFile, which the callers treat as
        /// "no storage".
        /// </summary>
        private SourceFile GetFileNode(TextDocument document)
        {
            SourceFile fileNode = document.FileNode as SourceFile;
            return GetFileNode(fileNode);
        }

        /// <summary>
        /// Tries a direct hashtable hit first. On a miss, a rehash is tried only when the file has
        /// no ProjectElement or belongs to the misc project. A file in a regular project with no
        /// stored entry gets null.
        /// </summary>
        private MultiDocumentLidFile GetFileStorage(TextDocument document)
        {
            SourceFile fileNode = GetFileNode(document);
            if (fileNode == null)
                return null;

            MultiDocumentLidFile storage = FileStorages[fileNode] as MultiDocumentLidFile;
            if (storage != null)
                return storage;

            ProjectElement project = fileNode.Project as ProjectElement;
            if ((project == null) || project.IsMiscProject)
                return GetFileStorageWithRehash(fileNode);

            return null;
        }

        /// <summary>
        /// Adopts a storage stored under an older node with the same name, compared ignoring case,
        /// so it is reached through the new node. Example: a storage keyed by node A named C:\x.cs
        /// with no project, and a document that now yields node B with that name. The storage is
        /// removed under A, added under B, and B replaces A at A's index in FilesIndex, so
        /// navigation order is unchanged. Removing before adding keeps the table to one entry per
        /// file.
        /// </summary>
        private MultiDocumentLidFile GetFileStorageWithRehash(SourceFile fileNode)
        {
            if (fileNode == null)
                return null;

            // Get the old SourceFile node
            SourceFile oldKeyForStorage = FindStorageKey(fileNode.Name);
            if (oldKeyForStorage == null)
                return null;

            // Don't move if in a project, because the storage has cleared its LidList when moving from a project to another
            if (oldKeyForStorage.Project != null)
                return null;

            // Get the storage
            MultiDocumentLidFile storage = FileStorages[oldKeyForStorage] as MultiDocumentLidFile;
            if (storage == null)
                return null;

            // Remove from hashtable
            FileStorages.Remove(oldKeyForStorage);
            // Add new for old storage
            FileStorages.Add(fileNode, storage);

            // Replace it in the index list
            int index = FilesIndex.IndexOf(oldKeyForStorage);
            // An index of -1 means the old key was not in the navigation list; only the hashtable
            // is updated then.
            if (index >= 0)
            {
                FilesIndex.RemoveAt(index);
                FilesIndex.Insert(index, fileNode);
            }

            return storage;
        }

        /// <summary>
        /// Path-based lookup. Unlike the document overload it never re-keys, and it returns null
        /// for a null or empty path or when no key's name matches.
        /// </summary>
        private MultiDocumentLidFile GetFileStorage(string filePath)
        {
            SourceFile storageKey = FindStorageKey(filePath);
            if (storageKey == null)
                return null;
            return _FileStorages[storageKey] as MultiDocumentLidFile;
        }

        /// <summary>
        /// Linear scan that returns the first key whose Name equals the path ignoring case; for
        /// example "C:\Src\A.cs" matches a key named "c:\src\a.cs". It reads the field directly, so
        /// a lookup never creates the table.
        /// </summary>
        private SourceFile FindStorageKey(string filePath)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(filePath))
                return null;

            // Get current storages
            Hashtable storages = _FileStorages;
            if (storages == null)
                return null;

            // Works on a copy of the keys rather than enumerating the hashtable itself.
            ArrayList keys = new ArrayList(storages.Keys);
            for (int i = 0; i < keys.Count; ++i)
            {
                SourceFile document = keys[i] as SourceFile;
                if (document == null)
                    continue;
                if (String.Compare(document.Name, filePath, true) == 0)
                {
                    return document;
                }
            }
            return null;
        }

        /// <summary>
        /// Releases the held buffer lock and clears the field; calling it with no lock held does
        /// nothing.
        /// </summary>
        private void ReleaseLock()
        {
            if (_TextBufferLock == null)
                return;
            _TextBufferLock.Release();
            _TextBufferLock = null;
        }

        /// <summary>
        /// Swaps the held lock for one on the buffer of the link's document. Releasing first means
        /// a null link, or a document with no buffer, leaves no lock held.
        /// </summary>
        private void AddLock(ILinkedIdentifier link)
        {
            ReleaseLock();
            if (link == null)
                return;
            ITextBuffer buffer = CodeRush.TextBuffers[link.TextDocument.FullName];
            if (buffer == null)
                return;
            _TextBufferLock = buffer.AddLock();
        }

        /// <summary>
        /// Maps the document to its neighbour path in FilesIndex, then looks that path up; a null
        /// path yields a null storage.
        /// </summary>
        private MultiDocumentLidFile GetNextStorage(TextDocument document, bool useCircle)
        {
            string fileName = GetNextFilePath(document, useCircle);
            return GetFileStorage(fileName);
        }

        private MultiDocumentLidFile GetPreviousStorage(TextDocument document, bool useCircle)
        {
            string fileName = GetPreviousFilePath(document, useCircle);
            return GetFileStorage(fileName);
        }

        /// <summary>
        /// Opens or activates the file unless it is already the active text document. FullName is
        /// compared to the path with exact, case-sensitive string equality.
        /// </summary>
        private void ActivateDocumentIfNeeded(string path)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(path))
                return;
            TextDocument active = CodeRush.Documents.ActiveTextDocument;
            if (active.FullName == path)
                return;
            CodeRush.File.Activate(path);
        }

        void IMultiDocumentLinkedIdentifierContainter.BreakAllLinks()
        {
            // Nothing is cleared while lid changes are being rolled back.
            if (CodeRush.LinkedIdentifiers.RollingBackLidChanges)
                return;

            // Clear empties every storage and drops both collections, so any later Add starts a
            // fresh navigation order.
            Clear();
        }

        void IMultiDocumentLinkedIdentifierContainter.BreakLink(DevExpress.CodeRush.Core.ILinkedIdentifier link, int linkIndex)
        {
        }

        /// <summary>
        /// Writes rolled-back texts back into the link's list, position by position. Nothing
        /// happens unless the list is a LinkedIdentifierList whose Count equals the number of
        /// texts, so the empty array from a failed rollback leaves a non-empty list untouched.
        /// Example: current texts ["a","x","c"] and rolled-back ["a","b","c"] give a single
        /// assignment, "b" at index 1.
        /// </summary>
        private void ChangeLinkText(ILinkedIdentifierInfo linkRange, string[] linksTexts)
        {
            ILinkedIdentifier link = linkRange as ILinkedIdentifier;
            if (link == null || linksTexts == null)
                return;
            LinkedIdentifierList list = link.List as LinkedIdentifierList;
            if (list == null || list.Count != linksTexts.Length)
                return;
            for (int i = 0; i < list.Count; ++i)
            {
                LinkedIdentifier current = list[i];
                if (current == null)
                    continue;
                if (current.Text == linksTexts[i])
                    continue;
                current.Text = linksTexts[i];
            }
        }

        /// <summary>
        /// Returns the texts produced by RollbackToSavedUndoAction on the link's list. It returns
        /// an empty array when the link is null, is not an ILinkedIdentifier, has no
        /// LinkedIdentifierList, or the rollback reports failure.
        /// </summary>
        private string[] RollbackLidChanges(ILinkedIdentifierInfo link)
        {
            if (link == null)
                return new string[0];
            ILinkedIdentifier linkedIdentifier = link as ILinkedIdentifier;
            if (linkedIdentifier == null)
                return new string[0];
            string[] linkTexts;
            LinkedIdentifierList linkedIdentifierList = linkedIdentifier.List as LinkedIdentifierList;
            if (linkedIdentifierList != null)
                if (linkedIdentifierList.RollbackToSavedUndoAction(out linkTexts))
                    return linkTexts;
            return new string[0];
        }

        /// <summary>
        /// Lower-cased Name of the node, or the empty string when the node or its name is null or
        /// empty.
        /// </summary>
        private string GetFileName(SourceFile fileNode)
        {
            if (fileNode == null)
                return string.Empty;
            String fileName = fileNode.Name;
            if (fileName == null || fileName.Length == 0)
                return string.Empty;
            return fileName.ToLower();
        }

        /// <summary>
        /// A storage whose LinkList is null has its file activated first; LinkList is then returned
        /// as read after that activation.
        /// </summary>
        private ILinkedIdentifierList ActivateStorageIfClosed(MultiDocumentLidFile storage)
        {
            if (storage == null)
                return null;
            if (storage.LinkList == null)
                ActivateDocumentIfNeeded(storage.FileNode.Name);
            return storage.LinkList;
        }

        /// <summary>
        /// Raised only when there are subscribers; the arguments carry this container plus the old
        /// and new link text.
        /// </summary>
        private void OnContainerCommit(string oldText, string newText)
        {
            if (ContainterCommit != null)
            {
                MultiDocumentLidContainerCommittedEventArgs args = new MultiDocumentLidContainerCommittedEventArgs(this, oldText, newText);
                ContainterCommit(args);
            }
        }

        /// <summary>
        /// Creates the table on first access, so reading this property never yields null, even
        /// right after Clear.
        /// </summary>
        public Hashtable FileStorages
        {
            get
            {
                if (_FileStorages == null)
                    _FileStorages = new Hashtable();
                return _FileStorages;
            }
        }

        /// <summary>
        /// Same lazy creation as FileStorages; GetNextFilePath and GetPreviousFilePath rely on it
        /// being non-null.
        /// </summary>
        private ArrayList FilesIndex
        {
            get
            {
                if (_FilesIndex == null)
                    _FilesIndex = new ArrayList();
                return _FilesIndex;
            }
        }

        /// <summary>
        /// Reads the field rather than the property, so asking for the count after Clear returns 0
        /// without allocating a table.
        /// </summary>
        public int FilesCount
        {
            get
            {
                if (_FileStorages == null)
                    return 0;
                return _FileStorages.Count;
            }
        }

        #region IMultiFileLinkedIdentifierContainter Members

        /// <summary>
        /// Interface form of Add with a boundary link and no propagation; the created link is not
        /// returned through the interface.
        /// </summary>
        void DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range)
        {
            Add(range, LinkType.Boundary, Propagation.None);
        }

        void DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation)
        {
            Add(range, type, propagation, false);
        }

        /// <summary>
        /// Forwards with isNavField false; the interface's undoable flag becomes the last argument
        /// of the six-argument Add.
        /// </summary>
        void DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool undoable)
        {
            Add(range, type, propagation, propagationGroup, false, undoable);
        }

        void DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup)
        {
            Add(range, type, propagation, propagationGroup, false);
        }

        /// <summary>
        /// Navigation fields always use Propagation.NavField and take the AddNavField path of the
        /// storage.
        /// </summary>
        void DevExpress.CodeRush.Core.IMultiDocumentLinkedIdentifierContainter.AddNavField(FileSourceRange range, LinkType type)
        {
            Add(range, type, Propagation.NavField, true);
        }

        #endregion

        /// <summary>
        /// Lets callers see whether a commit is in progress, during which further commits and affix
        /// insertions are ignored.
        /// </summary>
        public bool Commiting
        {
            get { return _Commiting; }
        }

        internal MultiDocumentLidEnginePlugIn Parent
        {
            get { return _Parent; }
        }

        public LinkedIdentifier Add(FileSourceRange range)
        {
            return Add(range, LinkType.Boundary, Propagation.None);
        }

        public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation)
        {
            return Add(range, type, propagation, false);
        }

        public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup)
        {
            return Add(range, type, propagation, propagationGroup, false, false);
        }

        public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool undoable)
        {
            return Add(range, type, propagation, propagationGroup, false, undoable);
        }

        public LinkedIdentifier AddNavField(FileSourceRange range, LinkType type)
        {
            return Add(range, type, Propagation.NavField, true);
        }

        /// <summary>
        /// Uses no propagation group and makes the link not undoable; AddRange and several
        /// overloads go through here.
        /// </summary>
        private LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, bool isNavField)
        {
            return Add(range, type, propagation, null, isNavField, false);
        }

        public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, bool isNavField, bool undoable)
        {
            return Add(range, type, propagation, null, isNavField, undoable);
        }

        /// <summary>
        /// Returns null for a null range. Otherwise it normalizes the range's file with
        /// GetFileNode, and the first range seen for a file creates its storage and appends the key
        /// to FilesIndex. That append fixes the file's place in next/previous navigation.
        /// </summary>
        public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, bool undoable)
        {
            if (range == null)
                return null;

            SourceFile storageKey = range.File;
            storageKey = GetFileNode(storageKey);

            MultiDocumentLidFile storage = null;
            // The Hashtable indexer returns null for an absent key, which is what triggers
            // creation of a new storage.
            object item = FileStorages[storageKey];
            if (item == null)
            {
                storage = new MultiDocumentLidFile(this, storageKey);
                FileStorages.Add(storageKey, storage);
                FilesIndex.Add(storageKey);
            }
            else
                storage = (MultiDocumentLidFile)item;

            LinkedIdentifier link = null;
            // The range's Data is passed as an affix only when it is a LinkedIdentifierAffix;
            // otherwise null is passed.
            LinkedIdentifierAffix affix = range.Data as LinkedIdentifierAffix;
            // Navigation fields ignore the propagation group and affix; only the range, type and
            // undoable flag reach the storage.
            if (isNavField)
            {
                link = storage.AddNavField(range.Range, type, undoable);
            }
            else
            {
                link = storage.Add(range.Range, type, propagation, propagationGroup, affix, undoable);
            }
            return link;
        }

        public void AddRange(FileSourceRangeCollection collection)
        {
            AddRange(collection, LinkType.Boundary, Propagation.None);
        }

        public void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation)
        {
            AddRange(collection, type, propagation, false);
        }

        public void AddNavFields(FileSourceRangeCollection collection, LinkType type)
        {
            AddRange(collection, type, Propagation.NavField, true);
        }

        /// <summary>
        /// A null collection is ignored. After all ranges are added, the storage of the current
        /// active document (if it has one) is activated once, rather than once per range.
        /// </summary>
        private void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation, bool isNavLink)
        {
            if (collection == null)
                return;
            int count = collection.Count;
            for (int i = 0; i < count; ++i)
                Add(collection[i], type, propagation, isNavLink);
            ActivateDocument(CodeRush.Documents.ActiveTextDocument);
        }

        /// <summary>
        /// Does nothing for a null document or one without a storage; the lookup can re-key a
        /// storage, as GetFileStorage allows.
        /// </summary>
        public void ActivateDocument(TextDocument document)
        {
            if (document == null)
                return;
            MultiDocumentLidFile file = GetFileStorage(document);
            if (file == null)
                return;
            file.Activate();
        }

        public void CloseDocument(TextDocument document)
        {
            if (document == null)
                return;
            MultiDocumentLidFile file = GetFileStorage(document);
            if (file == null)
                return;
            // The document's Saved flag is handed to the storage together with the close.
            file.CloseDocument(document.Saved);
        }

        /// <summary>
        /// Buffer events are routed by the buffer's FullName through the path lookup; buffers of
        /// files without a storage are ignored.
        /// </summary>
        public void ChangeTextBuffer(TextBufferChangedEventArgs ea)
        {
            if (ea.TextBuffer == null)
                return;
            MultiDocumentLidFile storage = GetFileStorage(ea.TextBuffer.FullName);
            if (storage != null)
                storage.ChangeTextBuffer(ea);
        }

        /// <summary>
        /// Same path-based routing as ChangeTextBuffer; unknown files are ignored.
        /// </summary>
        public void AddTextBuffer(ITextBuffer buffer)
        {
            if (buffer == null)
                return;
            MultiDocumentLidFile storage = GetFileStorage(buffer.FullName);
            if (storage != null)
                storage.AddTextBuffer(buffer);
        }

        /// <summary>
        /// Same path-based routing as ChangeTextBuffer; unknown files are ignored.
        /// </summary>
        public void RemoveTextBuffer(ITextBuffer buffer)
        {
            if (buffer == null)
                return;
            MultiDocumentLidFile storage = GetFileStorage(buffer.FullName);
            if (storage != null)
                storage.RemoveTextBuffer(buffer);
        }

        /// <summary>
        /// Delegates to the storage found for the path; a path with no storage has no effect.
        /// </summary>
        public void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options)
        {
            MultiDocumentLidFile fileStorage = GetFileStorage(filePath);
            if (fileStorage != null)
                fileStorage.BreakAllLinksInRange(range, options);
        }

        public void Remove(ILinkedIdentifierInfo info)
        {
            // The storage is found by comparing this FilePath against key names, and an empty path
            // ends the call.
            string path = info.File.FilePath;
            if (string.IsNullOrEmpty(path))
                return;

            MultiDocumentLidFile fileStorage = GetFileStorage(path);
            if (fileStorage == null)
                return;

            fileStorage.RemoveLinkInfo(info);
        }

        /// <summary>
        /// A null array is ignored; each element is removed through the single-item overload.
        /// </summary>
        public void Remove(ILinkedIdentifierInfo[] infos)
        {
            if (infos == null)
                return;
            foreach (ILinkedIdentifierInfo item in infos)
                Remove(item);
        }

        /// <summary>
        /// Drops the navigation index first, then empties each storage. The finally block empties
        /// and nulls the table even when a storage's Clear throws, and also on the early return for
        /// an empty table.
        /// </summary>
        public void Clear()
        {
            if (_FilesIndex != null)
            {
                _FilesIndex.Clear();
                _FilesIndex = null;
            }

            if (_FileStorages == null)
                return;
            try
            {
                ICollection documentLids = _FileStorages.Values;
                if (documentLids == null || documentLids.Count == 0)
                    return;
                // Storages are cleared from an array copy of the values, not by enumerating the
                // hashtable.
                object[] lids = new object[documentLids.Count];
                documentLids.CopyTo(lids, 0);
                for (int i = 0; i < lids.Length; ++i)
                {
                    MultiDocumentLidFile current = lids[i] as MultiDocumentLidFile;
                    if (current != null)
                        current.Clear();
                }
            }
            finally
            {
                _FileStorages.Clear();
                _FileStorages = null;
            }
        }

        /// <summary>
        /// Clears navigation fields in every storage but keeps the storages themselves; a null
        /// table means nothing to clear.
        /// </summary>
        public void ClearNavFields()
        {
            if (_FileStorages == null)
                return;
            MultiDocumentLidFile[] lids = new MultiDocumentLidFile[_FileStorages.Count];
            _FileStorages.Values.CopyTo(lids, 0);
            foreach (MultiDocumentLidFile storage in lids)
                storage.ClearNavFields();
        }

        /// <summary>
        /// Looks the storage up by the link's file Name; a null link, a null file or no matching
        /// storage gives false.
        /// </summary>
        public bool ContainsLink(ILinkedIdentifierInfo link)
        {
            if (link == null || link.File == null)
                return false;
            MultiDocumentLidFile storage = GetFileStorage(link.File.Name);
            if (storage == null)
                return false;
            return storage.Contains(link);
        }

        /// <summary>
        /// The guards skip re-entrant calls, null links, links from other containers, links that
        /// cannot propagate, and an empty container. Exceptions during propagation are logged, not
        /// rethrown. The compound action is closed and _Commiting reset in finally blocks before
        /// the ContainterCommit event fires, so a handler may commit again.
        /// </summary>
        public void Commit(ILinkedIdentifierInfo link, string oldText, string linkText)
        {
            if (_Commiting)
                return;

            if (link == null)
                return;
            if (!ContainsLink(link))
                return;
            if (!link.CanPropagate)
                return;
            if (_FileStorages == null)
                return;
            _Commiting = true;
            try
            {
                // When the commit is performed this method can be invoked two or three times:
                //  1. first time when the current link is modified
                //  2. second time if a hot zone is modified in the current link and lid.Commit is invoked
                //  3. the third time also can be invoked if the modified eventcollection has more than one link that is modified the synch changes
                string[] linkTexts = RollbackLidChanges(link);
                // Groups the edits made across files under one compound action; the finally below
                // closes it even after an exception.
                ICompoundAction description = CodeRush.TextBuffers.NewMultiFileCompoundAction("Multi-file linked identifier change");
                try
                {
                    // Puts the rolled-back texts back into the link's own list before the new text
                    // is pushed to the files.
                    ChangeLinkText(link, linkTexts);

                    // Every storage, including the one holding the edited link, receives the
                    // propagation group and the new text.
                    foreach (MultiDocumentLidFile storage in _FileStorages.Values)
                        if (link != null)
                            storage.RecevePropagation(link.PropagationGroup, linkText);
                }
                catch (Exception ex)
                {
                    Log.SendException("Exception occured while commiting in LidContainer:", ex);
                }
                finally
                {
                    description.Close();
                }
            }
            finally
            {
                _Commiting = false;
            }
            // The event is raised outside the commit guard; exceptions from handlers are logged
            // and swallowed.
            try
            {
                OnContainerCommit(oldText, linkText);
            }
            catch (Exception ex)
            {
                Log.SendException("Exception occured while commiting lid container:", ex);
            }
        }

        /// <summary>
        /// Returns false for a null link, during a commit, or when the link is not a contained
        /// LinkedIdentifier, since the cast yields null for other types. Returns true once the
        /// storages were visited, even if one of them threw and the exception was only logged.
        /// </summary>
        public bool InsertAffix(ILinkedIdentifier link)
        {
            if (link == null)
                return false;
            LinkedIdentifier identifier = link as LinkedIdentifier;
            if (_Commiting || !ContainsLink(identifier))
                return false;

            if (_FileStorages == null)
                return false;
            try
            {
                foreach (MultiDocumentLidFile storage in _FileStorages.Values)
                    storage.InsertAffix();
            }
            catch (Exception ex)
            {
                Log.SendException("Exception occured while commiting in LidContainer:", ex);
            }
            return true;
        }

        /// <summary>
        /// Looks the storage up through the link's TextDocument and removes the closed link from
        /// it; links without a storage are ignored.
        /// </summary>
        public void RemoveLink(ILinkedIdentifier link)
        {
            if (link == null)
                return;
            MultiDocumentLidFile storage = GetFileStorage(link.TextDocument);
            if (storage == null)
                return;
            storage.RemoveClosedLink(link);
        }

        #region IMultiFileLinkedIdentifierContainter Members


        public void ActivateLink(ILinkedIdentifier link)
        {
        }


        public void DeactivateLink(ILinkedIdentifier link)
        {
        }

        #endregion

        /// <summary>
        /// Looks the storage up by name; a name with no storage is passed on as null and ignored.
        /// </summary>
        public void RemoveStorage(string fileName)
        {
            MultiDocumentLidFile storage = GetFileStorage(fileName);
            RemoveStorage(storage);
        }

        /// <summary>
        /// Removes the storage's key from both the table and the navigation index; a storage not in
        /// the table changes nothing. Removing the last storage makes the parent drop this
        /// container.
        /// </summary>
        public void RemoveStorage(MultiDocumentLidFile file)
        {
            if (file == null)
                return;

            SourceFile storageKey = file.FileNode;
            if (!FileStorages.ContainsKey(storageKey))
                return;

            string fileName = GetFileName(storageKey);
            FileStorages.Remove(storageKey);
            int index = FilesIndex.IndexOf(storageKey);
            if (index >= 0)
                FilesIndex.RemoveAt(index);

            if (FileStorages.Count == 0)
                _Parent.RemoveContainer(this);
        }

        /// <summary>
        /// May activate the file so the returned list is live.
        /// </summary>
        public ILinkedIdentifierList GetList(string filePath)
        {
            MultiDocumentLidFile storage = GetFileStorage(filePath);
            return ActivateStorageIfClosed(storage);
        }

        /// <summary>
        /// Moves to the next file, wrapping from the last back to the first, and may activate that
        /// file.
        /// </summary>
        public ILinkedIdentifierList GetNextList(ILinkedIdentifierList current)
        {
            if (current == null || current.TextDocument == null)
                return null;
            MultiDocumentLidFile storage = GetNextStorage(current.TextDocument, true);
            return ActivateStorageIfClosed(storage);
        }
        //  For Lid3438
        public ILinkedIdentifierList GetPreviousList(ILinkedIdentifierList current)
        {
            // Moves to the previous file, wrapping from the first to the last, and may activate
            // that file.
            if (current == null || current.TextDocument == null)
                return null;
            MultiDocumentLidFile storage = GetPreviousStorage(current.TextDocument, true);
            return ActivateStorageIfClosed(storage);
        }

        /// <summary>
        /// Returns the name of the file before the document in FilesIndex. Example with [A,B,C]:
        /// from B the result is A; from A it is C when useCircle is set and null otherwise. A
        /// document not in the index gives null.
        /// </summary>
        public string GetPreviousFilePath(TextDocument document, bool useCircle)
        {
            if (document == null)
                return null;

            SourceFile fileNode = GetFileNode(document);
            int index = FilesIndex.IndexOf(fileNode);


            if (index < 0)
                return null;

            if (index == 0)
            {
                if (useCircle)
                    index = FilesIndex.Count - 1;
                else
                    return null;
            }
            else
                --index;

            SourceFile previousFile = FilesIndex[index] as SourceFile;
            return previousFile.Name;
        }

        /// <summary>
        /// Returns the name of the next file in FilesIndex whose FileSize is greater than 0,
        /// skipping empty files. With a single file its own name is returned. Example with [A,B,C]
        /// where B is empty: from A the result is C; from C with useCircle the result is A. Without
        /// useCircle, reaching the end gives null.
        /// </summary>
        public string GetNextFilePath(TextDocument document, bool useCircle)
        {
            if (document == null)
                return null;

            SourceFile nextFile = null;
            SourceFile fileNode = GetFileNode(document);
            int index = FilesIndex.IndexOf(fileNode);
            if (FilesIndex.Count == 1)
                return ((SourceFile)FilesIndex[0]).Name;

            int startIndex = index;
            bool valid = false;
            while (!valid)
            {
                // A document not in the index is detected here, on the first pass, and gives null.
                if (index < 0)
                    return null;

                if (index == FilesIndex.Count - 1)
                {
                    if (useCircle)
                        index = 0;
                    else
                        return null;
                }
                else
                    ++index;

                nextFile = FilesIndex[index] as SourceFile;
                valid = nextFile.FileSize > 0;
                // The walk stops after a full circle: landing on the start again returns null
                // unless the start file itself has a size greater than 0.
                if (!valid && index == startIndex)
                    return null;
            }
            if (nextFile == null)
                return null;
            return nextFile.Name;
        }

        public bool HasLinksInFile(string filePath)
        {
            // We have links in a closed file:
            //  If a file is visited, it will come up here with an active storage. If it does
            //  not come up here with a storage we know that we have no links in the same.
            //  If we do have a storage for the file we have to examine the number of
            //  closedlids.
            if (string.IsNullOrEmpty(filePath))
                return false;
            MultiDocumentLidFile storage = GetFileStorage(filePath);
            return (storage != null && storage.HasLinksOrClosedLinks());
        }

        //  For Lid3434
        public ILinkedIdentifier GetFirstIdentifier(string filePath, bool takeUnTouchedIdentifier)
        {
            // GetList may activate the file so its list is live; an empty or missing list gives
            // null.
            LinkedIdentifierList list = GetList(filePath) as LinkedIdentifierList;
            if (list == null || list.Count == 0)
                return null;

            LinkedIdentifier identifier = list[0];
            // If an untouched identifier is requested and the first one has been touched,
            // the next identifier after its start is taken.
            if (takeUnTouchedIdentifier)
            {
                if (identifier.Touched)
                    identifier = list.GetNextIdentifier(identifier.Range.Start, takeUnTouchedIdentifier) as LinkedIdentifier;
            }
            return identifier;
        }

        /// <summary>
        /// Asks each storage to remove itself if its file is closed. The loop runs over an array
        /// copy, so changes to the table during the loop do not affect the enumeration.
        /// </summary>
        public void RemoveClosedStorages()
        {
            // Get current storages
            Hashtable storages = _FileStorages;
            if (storages == null)
                return;

            MultiDocumentLidFile[] lids = new MultiDocumentLidFile[_FileStorages.Count];
            _FileStorages.Values.CopyTo(lids, 0);

            foreach (MultiDocumentLidFile storage in lids)
                storage.RemoveIfClosed();
        }

        /// <summary>
        /// Searches only the first storage whose FileNode.FilePath equals the path ignoring case.
        /// An empty array, never null, is returned when the table is null or no storage matches.
        /// </summary>
        public ILinkedIdentifierInfo[] Find(string filePath, SourceRange range, LinkedIdentifierFindOptions options)
        {
            if (_FileStorages == null)
                return new ILinkedIdentifierInfo[] { };
            MultiDocumentLidFile[] lids = new MultiDocumentLidFile[_FileStorages.Count];
            _FileStorages.Values.CopyTo(lids, 0);
            foreach (MultiDocumentLidFile storage in lids)
            {
                if (String.Compare(storage.FileNode.FilePath, filePath, true) != 0)
                    continue;
                return storage.Find(range, options);
            }
            return new ILinkedIdentifierInfo[] { };
        }

        /// <summary>
        /// Concatenates the group's links from every storage in hashtable order; storages returning
        /// null are skipped, and an empty array comes back when there are none.
        /// </summary>
        public ILinkedIdentifierInfo[] GetLinksInGroup(string groupName)
        {
            List<ILinkedIdentifierInfo> result = new List<ILinkedIdentifierInfo>();
            if (_FileStorages == null)
                return result.ToArray();
            foreach (MultiDocumentLidFile storage in _FileStorages.Values)
            {
                ILinkedIdentifierInfo[] links = storage.GetLinksInGroup(groupName);
                if (links != null)
                    result.AddRange(links);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Same collection as GetLinksInGroup but without the group filter.
        /// </summary>
        public ILinkedIdentifierInfo[] GetAllLinks()
        {
            List<ILinkedIdentifierInfo> result = new List<ILinkedIdentifierInfo>();
            if (_FileStorages == null)
                return result.ToArray();
            foreach (MultiDocumentLidFile storage in _FileStorages.Values)
            {
                ILinkedIdentifierInfo[] links = storage.GetAllLinks();
                if (links != null)
                    result.AddRange(links);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Takes the first link Find reports for the range with default options, or null when none
        /// is found.
        /// </summary>
        private ILinkedIdentifierInfo GetLinkFromLocation(string filePath, SourceRange range)
        {
            ILinkedIdentifierInfo[] result = Find(filePath, range, LinkedIdentifierFindOptions.None);
            if ((result == null) || (result.Length == 0))
                return null;
            return result[0];
        }

        /// <summary>
        /// Enables the link at the location only if one exists and it is currently disabled.
        /// </summary>
        public void EnableLink(string filePath, SourceRange range)
        {
            ILinkedIdentifierInfo identifier = GetLinkFromLocation(filePath, range);
            if ((identifier != null) && !identifier.IsEnabled)
                identifier.Enable();
        }

        /// <summary>
        /// Disables the link at the location only if one exists and it is currently enabled.
        /// </summary>
        public void DisableLink(string filePath, SourceRange range)
        {
            ILinkedIdentifierInfo identifier = GetLinkFromLocation(filePath, range);
            if ((identifier != null) && identifier.IsEnabled)
                identifier.Disable();
        }

        /// <summary>
        /// Identifier given at construction, or the empty string from the one-argument constructor.
        /// </summary>
        public string ID
        {
            get { return _ID; }
        }
    }
}
