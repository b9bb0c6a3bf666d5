using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Undo;
using DevExpress.ZenmeRix.Parser;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using System.Collections.Generic;

namespace ElmeLix {
	/// <summary>
	/// IMultiDocumentLinkedIdentifierContainter implementation.
	/// LinkContainers may only be created by MultiLidEnginePlugIn.NewContainer().
	/// </summary>
	internal class MultiDocumentLidContainer : IMultiDocumentLinkedIdentifierContainter {
		const string STR_MultifileLinkedIdentifiers = "Multi-file linked identifiers.";

		private MultiDocumentLidEnginePlugIn _Parent;
		/// <summary>
		/// Maps a SourceFile node to its MultiDocumentLidFile. Together with _FilesIndex this must
		/// hold the same set of nodes. _FilesIndex keeps insertion order for navigation.
		/// </summary>
		private Hashtable _FileStorages;
		private ArrayList _FilesIndex;
		private ITextBufferLock _TextBufferLock;
		private bool _Commiting;
		private string _ID;

		public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent)
			: this(parent, string.Empty) { }


		public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent, string id) {
			_Parent = parent;
			this._ID = id;
		}

		/// <summary>
		/// Maps a node to the project's disk-file node when one exists, so that different node
		/// instances for the same file resolve to a single hashtable key. A null node or a missing
		/// project returns the input unchanged.
		/// </summary>
		private SourceFile GetFileNode(SourceFile fileNode) {
			if (fileNode == null)
				return fileNode;
			ProjectElement project = fileNode.Project as ProjectElement;
			if (project != null) {
				SourceFile fileNodeReal = project.FindDiskFile(fileNode);
				if (fileNodeReal != null)
					fileNode = fileNodeReal;
			}
			return fileNode;
		}

		private SourceFile GetFileNode(TextDocument document) {
			SourceFile fileNode = document.FileNode as SourceFile;
			return GetFileNode(fileNode);
		}

		private MultiDocumentLidFile GetFileStorage(TextDocument document) {
			SourceFile fileNode = GetFileNode(document);
			if (fileNode == null)
				return null;
			MultiDocumentLidFile fileStorage = FileStorages[fileNode] as MultiDocumentLidFile;
			if (fileStorage != null)
				return fileStorage;
			ProjectElement project = fileNode.Project as ProjectElement;
			// Only files outside a real project fall back to matching by name. For project files,
			// a miss on the node key means that the file has no storage.
			if (project == null || project.IsMiscProject) {
				return GetFileStorageWithRehash(fileNode);
			}
			return null;

		}
		/// <summary>
		/// A storage keyed by a node with no project can be claimed by a real file node with the
		/// same name (case-insensitive). The key is swapped in both FileStorages and FilesIndex,
		/// and the index position is kept so that navigation order does not change.
		/// </summary>
		private MultiDocumentLidFile GetFileStorageWithRehash(SourceFile fileNode) {
			if (fileNode == null)
				return null;

			SourceFile fileNodeForStorage = FindStorageKey(fileNode.Name);
			if (fileNodeForStorage == null)
				return null;
			// Only project-less keys are rehashed. A key that already belongs to a project is left
			// alone.
			if (fileNodeForStorage.Project != null)
				return null;

			MultiDocumentLidFile fileStorage = FileStorages[fileNodeForStorage] as MultiDocumentLidFile;
			if (fileStorage == null)
				return null;
			FileStorages.Remove(fileNodeForStorage);
			FileStorages.Add(fileNode, fileStorage);
			int index = FilesIndex.IndexOf(fileNodeForStorage);
			if (index >= 0) {
				FilesIndex.RemoveAt(index);
				FilesIndex.Insert(index, fileNode);
			}

			return fileStorage;
		}

		private MultiDocumentLidFile GetFileStorage(string filePath) {
			SourceFile fileNodeForStorage = FindStorageKey(filePath);
			if (fileNodeForStorage == null)
				return null;
			return _FileStorages[fileNodeForStorage] as MultiDocumentLidFile;
		}

		/// <summary>
		/// Returns null for a null or empty path, and when no storages exist yet. A null
		/// _FileStorages map is not created here.
		/// </summary>
		private SourceFile FindStorageKey(string filePath) {
			if (CodeRush.StrUtil.IsNullOrEmpty(filePath))
				return null;

			if (_FileStorages == null)
				return null;

			// The keys are copied before the scan. The match is on full name, case-insensitive,
			// and the first match wins.
			ArrayList keys = new ArrayList(_FileStorages.Keys);
			for (int i = 0; i < keys.Count; i++) {
				SourceFile sourceFile = keys[i] as SourceFile;
				if (sourceFile != null) {
					if (string.Compare(sourceFile.Name, filePath, true) == 0)
						return sourceFile;
				}
			}
			return null;

		}

		private void ReleaseLock() {
			if (_TextBufferLock == null)
				return;
			_TextBufferLock.Release();
			_TextBufferLock = null;
		}

		/// <summary>
		/// Holds at most one lock at a time. Any previous lock is released first, even when the new
		/// link is null or has no buffer.
		/// </summary>
		private void AddLock(ILinkedIdentifier link) {
			ReleaseLock();
			if (link == null)
				return;
			ITextBuffer buffer = CodeRush.TextBuffers[link.TextDocument.FullName];
			if (buffer == null)
				return;
			_TextBufferLock = buffer.AddLock();
		}

		private MultiDocumentLidFile GetNextStorage(TextDocument document, bool useCircle) {
			string nextFile = GetNextFilePath(document, useCircle);
			return GetFileStorage(nextFile);
		}

		private MultiDocumentLidFile GetPreviousStorage(TextDocument document, bool useCircle) {
			string nextFile = GetPreviousFilePath(document, useCircle);
			return GetFileStorage(nextFile);
		}

		/// <summary>
		/// Activates document with specified path if it's really needed
		/// </summary>
		/// <param name="path">Path of document</param>
		private void ActivateDocumentIfNeeded(string path) {
			if (CodeRush.StrUtil.IsNullOrEmpty(path))
				return;
			TextDocument doc = CodeRush.Documents.ActiveTextDocument;
			// ActiveTextDocument is dereferenced without a check, so an active text document is
			// expected to exist.
			if (doc.FullName == path)
				return;
			CodeRush.File.Activate(path);
		}
		#region IMultiDocumentLinkedIdentifierContainer implementation
		void IMultiDocumentLinkedIdentifierContainter.BreakAllLinks() {
			this.Clear();
		}

		void IMultiDocumentLinkedIdentifierContainter.BreakLink(ILinkedIdentifier link, int linkIndex) {
		}

		private void ChangeLinkText(ILinkedIdentifierInfo linkInfo, string[] linksTexts) {
			ILinkedIdentifier currentLink = linkInfo as ILinkedIdentifier;
			if ((currentLink == null) || linksTexts == null)
				return;
			LinkedIdentifierList list = currentLink.List as LinkedIdentifierList;
			if (list == null)
				return;
			if (list.Count != linksTexts.Length)
				return;
			for (int i = 0; i < list.Count; i++) {
				LinkedIdentifier link = list[i];
				if (link == null)
					continue;
				if (link.Text != linksTexts[i])
					link.Text = linksTexts[i];
			}
		}

		private string[] GetLinksTexts(ILinkedIdentifierList list) {
			if (list == null)
				return null;
			ArrayList listTexts = new ArrayList();
			foreach (ILinkedIdentifier link in list) {
				listTexts.Add(link.Text);
			}
			return (string[])listTexts.ToArray(typeof(string));
		}

		private string[] RollbackLidChanges(ILinkedIdentifierInfo linkInfo) {
			string[] linksTexts = new string[] { };
			if (linkInfo == null)
				return linksTexts;
			ILinkedIdentifier link = linkInfo as ILinkedIdentifier;
			if (link == null)
				return linksTexts;

			ITextBuffer textBuffer = link.TextDocument;
			ITextBufferUndoManager undoManager = textBuffer.UndoManager;

			IUndoRedoAction propogatingLidChangeUndoAction = null;
			IUndoRedoAction[] actions = undoManager.GetUndoActions();

			// The loop walks the undo stack from the top and stops at the first action that is not
			// a propagating change of this link. The last match found is the deepest contiguous
			// one, and undoing it rolls back everything above it.
			foreach (IUndoRedoAction action in actions) {
				PropogatingLidChangeUndoUnit unit = action.UndoUnit as PropogatingLidChangeUndoUnit;
				if (unit == null || !unit.ContainsLink(link))
					break;
				propogatingLidChangeUndoAction = action;
			}

			// Undo moves the caret and selection in every view of the document. They are saved
			// here and restored afterwards so that the user's position survives the rollback.
			if (propogatingLidChangeUndoAction != null) {
				// Save selection states
				TextView[] textViews = link.TextDocument.GetTextViews(false);
				ISavedSelection[] selections = new ISavedSelection[textViews.Length];

				for (int i = 0; i < textViews.Length; i++) {
					selections[i] = textViews[i].Selection.Save();
				}

				try {
					linksTexts = GetLinksTexts(link.List);
					// Begin/EndLidChangeRollback bracket the undo, presumably so that it is not
					// treated as a new edit to propagate. End always runs, even if Undo throws.
					CodeRush.LinkedIdentifiers.BeginLidChangeRollback();
					try {
						undoManager.Undo(propogatingLidChangeUndoAction);
					} finally {
						CodeRush.LinkedIdentifiers.EndLidChangeRollback();
					}
				} finally {
					// Restore selection states
					for (int i = 0; i < textViews.Length; i++) {
						selections[i].Restore();
						selections[i].Dispose();
					}
				}
			}
			return linksTexts;
		}

		private string GetFileName(SourceFile fileNode) {
			if (fileNode == null)
				return string.Empty;
			string fileName = fileNode.Name;
			if (fileName == null || fileName.Length == 0)
				return string.Empty;
			// Lower-cased so that file names compare case-insensitively. Null or empty names give
			// an empty string.
			return fileName.ToLower();
		}

		/// <summary>
		/// When the list is null, the storage's file is activated, presumably so that the list can
		/// be rebuilt. The list is then read again, and it may still be null.
		/// </summary>
		private ILinkedIdentifierList ActivateStorageIfClosed(MultiDocumentLidFile storage) {
			if (storage == null)
				return null;
			if (storage.LinkList == null) {
				ActivateDocumentIfNeeded(storage.FileNode.Name);
			}
			return storage.LinkList;
		}

		private void OnContainerCommit(string oldText, string newText) {
			if (ContainterCommit != null) {
				MultiDocumentLidContainerCommittedEventArgs args = new MultiDocumentLidContainerCommittedEventArgs(this, oldText, newText);
				ContainterCommit(args);
			}
		}
		#endregion

		#region IMultiDocumentLinkedIdentifierContainter Members

		public event MultiDocumentLidContainerCommittedEventHandler ContainterCommit;

		#endregion

		#region Private properties

		private ArrayList FilesIndex {
			get {
				if (_FilesIndex == null)
					_FilesIndex = new ArrayList();
				return _FilesIndex;
			}
		}

		void IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range) {
			Add(range, LinkType.Normal, Propagation.Text);
		}

		void IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation) {
			Add(range, type, propagation, false);
		}

		void IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup) {
			Add(range, type, propagation, propagationGroup, false);
		}

		void IMultiDocumentLinkedIdentifierContainter.AddNavField(FileSourceRange range, LinkType type) {
			Add(range, type, Propagation.NavigateOnly, true);
		}

		void IMultiDocumentLinkedIdentifierContainter.Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool undoable) {
			Add(range, type, propagation, propagationGroup, false, undoable);
		}

		#endregion

		/// <summary>
		/// Adds a link to this container
		/// </summary>
		/// <param name="range"></param>
		public LinkedIdentifier Add(FileSourceRange range) {
			return Add(range, LinkType.Normal, Propagation.Text);
		}

		/// <summary>
		/// Adds a link to this container
		/// </summary>
		/// <param name="range"></param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		/// <returns></returns>
		public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation) {
			return Add(range, type, propagation, false);
		}

		public LinkedIdentifier AddNavField(FileSourceRange range, LinkType type) {
			return Add(range, type, Propagation.NavigateOnly, true);
		}

		/// <summary>
		/// Adds a link to this container
		/// </summary>
		/// <param name="range"></param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		/// <param name="isNavField"></param>
		/// <returns></returns>

		public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, bool isNavField) {
			return Add(range, type, propagation, null, isNavField, false);
		}

		/// <summary>
		/// Adds a link to this container
		/// </summary>
		/// <param name="range"></param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		/// <param name="propagationGroup"></param>
		/// <returns></returns>
		public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup) {
			return Add(range, type, propagation, propagationGroup, false, false);
		}
		public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool undoable) {
			return Add(range, type, propagation, propagationGroup, false, undoable);
		}

		/// <summary>
		/// Adds a link to this container
		/// </summary>
		/// <param name="range"></param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		/// <param name="propagationGroup"></param>
		/// <param name="isNavField"></param>
		/// <returns></returns>
		public LinkedIdentifier Add(FileSourceRange range, LinkType type, Propagation propagation, string propagationGroup, bool isNavField, bool undoable) {
			// A new storage is created on the first link for a file and appended to FilesIndex.
			// Insertion order defines the order of file navigation.
			if (range == null)
				return null;
			SourceFile fileNode = range.File;
			fileNode = GetFileNode(fileNode);

			MultiDocumentLidFile fileStorage = null;
			object obj = FileStorages[fileNode];
			if (obj == null) {
				fileStorage = new MultiDocumentLidFile(this, fileNode);
				FileStorages.Add(fileNode, fileStorage);
				FilesIndex.Add(fileNode);
			} else {
				fileStorage = (MultiDocumentLidFile)obj;
			}

			LinkedIdentifier link = null;
			// Affix data is passed only for normal links. Nav fields ignore both the affix and
			// propagation.
			LinkedIdentifierAffix affix = range.Data as LinkedIdentifierAffix;
			if (isNavField) {
				link = fileStorage.AddNavField(range.Range, type, undoable);
			} else {
				link = fileStorage.Add(range.Range, type, propagation, propagationGroup, affix, undoable);
			}
			return link;
		}

		/// <summary>
		/// Adds link wrappers identified by a IParseLocationCollection to this container
		/// </summary>
		/// <param name="collection">Collection of FileLocations</param>
		public void AddRange(FileSourceRangeCollection collection) {
			AddRange(collection, LinkType.Normal, Propagation.Text);
		}

		/// <summary>
		/// Adds link wrappers identified by a IParseLocationCollection to this container
		/// </summary>
		/// <param name="collection">Collection of FileLocations</param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		public void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation) {
			AddRange(collection, type, propagation, false);
		}

		public void AddNavFields(FileSourceRangeCollection collection, LinkType type) {
			AddRange(collection, type, Propagation.NavigateOnly, true);
		}
		/// <summary>
		/// Adds link wrappers identified by a IParseLocationCollection to this container
		/// </summary>
		/// <param name="collection">Collection of FileLocations</param>
		/// <param name="type"></param>
		/// <param name="propagation"></param>
		private void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation, bool isNavLink) {
			if (collection == null)
				return;
			int count = collection.Count;
			for (int i = 0; i < count; i++) {
				Add(collection[i], type, propagation, isNavLink);
			}
			// After a batch add, the active document's storage is activated so that its links
			// appear right away.
			ActivateDocument(CodeRush.Documents.ActiveTextDocument);
		}
		/// <summary>
		/// Activates linkedIdentifierEngine container Text
		/// </summary>
		public void ActivateDocument(TextDocument document) {
			if (document == null)
				return;
			MultiDocumentLidFile fileStorage = GetFileStorage(document);
			if (fileStorage == null)
				return;
			fileStorage.Activate();
		}

		/// <summary>
		/// Puts linkedIdentifierEngine container into collapsed state
		/// </summary>
		public void CloseDocument(TextDocument document) {
			if (document == null)
				return;
			MultiDocumentLidFile fileStorage = GetFileStorage(document);
			if (fileStorage == null)
				return;
			fileStorage.CloseDocument(document.Saved);
		}

		/// <summary>
		/// Change's container behavior when some editor multiFileLidContainer is changed
		/// </summary>
		public void ChangeTextBuffer(TextBufferChangedEventArgs ea) {
			if (ea.TextBuffer == null)
				return;
			MultiDocumentLidFile fileStorage = GetFileStorage(ea.TextBuffer.FullName);
			if (fileStorage != null) {
				fileStorage.ChangeTextBuffer(ea);
			}
		}

		public void RemoveTextBuffer(TextBufferRemovedEventArgs ea) {
			if (ea.TextBuffer == null)
				return;
			MultiDocumentLidFile fileStorage = GetFileStorage(ea.TextBuffer.FullName);
			if (fileStorage != null) {
				fileStorage.RemoveTextBuffer(ea);
			}
		}
		/// <summary>
		/// Removes any IWrappedLink references from this multidocumentLidContainer that are contained in speciafied filePath and range.
		/// </summary>
		/// <param name="filePath">Path to existing or loaded file, file is searched in container file storages</param>
		/// <param name="range">Range and</param>
		public void BreakAllLinksInRange(string filePath, SourceRange range, LinkedIdentifierFindOptions options) {
			MultiDocumentLidFile fileStorage = GetFileStorage(filePath);
			if (fileStorage == null)
				return;
			fileStorage.BreakAllLinksInRange(range, options);
		}

		/// <summary>
		/// Clears this LinkedIdentifierEngine Container
		/// </summary>
		public void Clear() {
			// The index is dropped before the storages are cleared. _FileStorages is cleared and
			// nulled in finally, so the container ends up empty even if a storage's Clear throws.
			if (_FilesIndex != null) {
				_FilesIndex.Clear();
				_FilesIndex = null;
			}
			if (_FileStorages == null)
				return;
			try {
				ICollection items = _FileStorages.Values;
				if (items == null || items.Count == 0)
					return;
				// The values are copied first because a storage's Clear may call back into
				// RemoveStorage and change the hashtable.
				object[] fileStorages = new object[items.Count];
				items.CopyTo(fileStorages, 0);
				for (int i = 0; i < fileStorages.Length; i++) {
					MultiDocumentLidFile fileStorage = fileStorages[i] as MultiDocumentLidFile;
					if (fileStorage != null)
						fileStorage.Clear();
				}

			} finally {
				_FileStorages.Clear();
				_FileStorages = null;
			}
		}

		public void ClearNavFields() {
			if (_FileStorages == null)
				return;
			// The values are snapshotted because each storage may remove itself from the container
			// during the call.
			MultiDocumentLidFile[] storages = new MultiDocumentLidFile[_FileStorages.Count];
			_FileStorages.Values.CopyTo(storages, 0);
			foreach (MultiDocumentLidFile storage in storages) {
				storage.ClearNavFields();
			}
		}


		/// <summary>
		/// Returns true if this container contains this ILinkedIdentifierInfo
		/// </summary>
		/// <param name="link"></param>
		/// <returns></returns>
		public bool ContainsLink(ILinkedIdentifierInfo link) {
			if (link == null || link.File == null)
				return false;
			MultiDocumentLidFile fileStorage = GetFileStorage(link.File.Name);
			if (fileStorage == null)
				return false;
			return fileStorage.Contains(link);
		}

		/// <summary>
		/// Commits changes made to a specific Identifier to all other links.
		/// </summary>
		/// <param name="link">Identifier to commit</param>
		/// <param name="oldText">Old text of identifier</param>
		/// <param name="linkText">New text of identifier</param>
		public void Commit(ILinkedIdentifierInfo link, string oldText, string linkText) {
			// Re-entry guard: propagating text to the other files raises further commits, which
			// must be ignored while _Commiting is set.
			if (_Commiting || (link == null) || !ContainsLink(link) || !link.CanPropagate || _FileStorages == null)
				return;
			_Commiting = true;
			try {

				// The local propagating change is undone first, while its per-link texts are
				// captured, so that the whole edit can be replayed inside one multi-file compound
				// action and undone as a single step.
				string[] linksTexts = RollbackLidChanges(link);

				ICompoundAction compoundUndoAction = CodeRush.TextBuffers.NewMultiFileCompoundAction("Multi-file linked identifier change");

				try {
					// Reapplies the captured texts to the originating list. This is skipped when
					// the list count no longer matches the captured array, for example when
					// nothing was rolled back and the array is empty.
					ChangeLinkText(link, linksTexts);
					foreach (MultiDocumentLidFile storage in _FileStorages.Values) {
						if (link != null)
							storage.RecevePropagation(link.PropagationGroup, linkText);
					}
				} catch (Exception ex) {
					Log.SendException("Exception occured while commiting in LidContainer:", ex);
				} finally {
					// The compound action is always closed, even after an exception, so that the
					// undo stack is not left open.
					compoundUndoAction.Close();
				}
			} finally {
				// The flag is cleared before the commit event is raised, so that handlers can
				// start a new commit.
				_Commiting = false;
			}
			try {
				OnContainerCommit(oldText, linkText);
			} catch (Exception ex) {
				Log.SendException("Exception occured while commiting lid container:", ex);
			}
		}

		/// <summary>
		/// Tells all linkedIdentifierEngine container in storages that user inserted something in specified link position
		/// </summary>
		/// <param name="link"></param>
		public bool InsertAffix(ILinkedIdentifier link) {
			if (link == null)
				return false;
			LinkedIdentifier multiDocLink = link as LinkedIdentifier;
			// While a commit is running, inserts are ignored and false is returned. True means
			// that every storage was notified, even when one of them threw.
			if (_Commiting || !ContainsLink(multiDocLink) || _FileStorages == null)
				return false;
			try {
				foreach (MultiDocumentLidFile storage in _FileStorages.Values) {
					storage.InsertAffix();
				}
			} catch (Exception ex) {
				Log.SendException("Exception occured while commiting in LidContainer:", ex);
			}
			return true;
		}

		/// <summary>
		/// Removes the specified link
		/// </summary>
		/// <param name="link"></param>
		public void RemoveLink(ILinkedIdentifier link) {
			if (link == null)
				return;
			MultiDocumentLidFile fileStorage = GetFileStorage(link.TextDocument);
			if (fileStorage == null)
				return;
			fileStorage.RemoveLink(link);
		}

		/// <summary>
		/// Activates link
		/// </summary>
		/// <param name="link"></param>
		public void ActivateLink(ILinkedIdentifier link) {

		}

		/// <summary>
		/// Deactivates link
		/// </summary>
		/// <param name="link"></param>
		public void DeactivateLink(ILinkedIdentifier link) {
		}

		/// <summary>
		/// Removes file storage for specified file path
		/// </summary>
		/// <param name="fileName"></param>
		public void RemoveStorage(string fileName) {
			MultiDocumentLidFile storage = GetFileStorage(fileName);
			RemoveStorage(storage);
		}

		/// <summary>
		/// Removes specified file storage from container
		/// </summary>
		/// <param name="file"></param>
		public void RemoveStorage(MultiDocumentLidFile file) {
			if (file == null)
				return;
			SourceFile fileNode = file.FileNode;
			if (!FileStorages.ContainsKey(fileNode))
				return;
			// The key is computed here, but removal uses the node itself.
			string key = GetFileName(fileNode);
			FileStorages.Remove(fileNode);
			int index = FilesIndex.IndexOf(fileNode);
			if (index >= 0)
				FilesIndex.RemoveAt(index);
			// An emptied container unregisters itself from the parent plug-in, which ends its
			// lifetime.
			if (FileStorages.Count == 0)
				_Parent.RemoveContainer(this);
		}

		/// <summary>
		/// Gets MultiDocumentLinkedIdentifierList for specified file name
		/// </summary>
		/// <param name="filePath">path where list should be searched</param>
		/// <returns>List for specified file name, null if there is not such list</returns>
		public ILinkedIdentifierList GetList(string filePath) {
			MultiDocumentLidFile fileStorage = GetFileStorage(filePath);
			return ActivateStorageIfClosed(fileStorage);
		}

		/// <summary>
		/// Gets next MultiDocumentLinkedIdentifierList
		/// </summary>
		/// <param name="current"> ILinkedIdentifierList that is string parent of returned value</param>
		/// <returns>Next to the specified list, null if specified list is last</returns>
		public ILinkedIdentifierList GetNextList(ILinkedIdentifierList current) {
			if (current == null || current.TextDocument == null)
				return null;
			MultiDocumentLidFile fileStorage = GetNextStorage(current.TextDocument, true);
			return ActivateStorageIfClosed(fileStorage);
		}

		/// <summary>
		/// Gets previous MultiDocumentLinkedIdentifierList
		/// </summary>
		/// <param name="current">ILinkedIdentifierList that is string parent of returned value</param>
		/// <returns>Previous to the specified list, null if specified list is first</returns>
		public ILinkedIdentifierList GetPreviousList(ILinkedIdentifierList current) {
			if (current == null || current.TextDocument == null)
				return null;
			MultiDocumentLidFile fileStorage = GetPreviousStorage(current.TextDocument, true);
			return ActivateStorageIfClosed(fileStorage);
		}

		/// <summary>
		/// Returns path where previous document could be found
		/// </summary>
		/// <param name="document">Current file</param>
		/// <param name="useCircle">When this is equal true path always exist</param>
		/// <returns>Path pointing to previous document</returns>
		public string GetPreviousFilePath(TextDocument document, bool useCircle) {
			if (document == null)
				return null;
			SourceFile fileNode = GetFileNode(document);
			// Returns null when the current document has no storage in this container.
			int index = FilesIndex.IndexOf(fileNode);
			if (index < 0)
				return null;
			// Wraps from the first file to the last only when useCircle is set. With 3 files and
			// index 0, the result is index 2. Unlike GetNextFilePath, empty files are not skipped
			// here.
			if (index == 0) {
				if (useCircle)
					index = FilesIndex.Count - 1;
				else
					return null;
			} else {
				index--;
			}
			SourceFile fileData = FilesIndex[index] as SourceFile;
			return fileData.Name;
		}

		/// <summary>
		/// Returns path where next document could be found
		/// </summary>
		/// <param name="document">Current file</param>
		/// <param name="useCircle">When this is equal true path always exist</param>
		/// <returns>Path pointing to next document</returns>
		public string GetNextFilePath(TextDocument document, bool useCircle) {
			if (document == null)
				return null;
			SourceFile fileData = null;
			SourceFile fileNode = GetFileNode(document);
			int index = FilesIndex.IndexOf(fileNode);
			// With one file, that file is returned even when the current document is not in the
			// index or useCircle is false.
			if (FilesIndex.Count == 1) {
				// There is only one file to navigate across
				return ((SourceFile)FilesIndex[0]).Name;
			}
			bool exitWhile = false;
			int startIndex = index;
			// Files whose FileSize is 0 are skipped. With useCircle set and every other file
			// empty, this loop ends when it wraps back to the current file, whether or not that
			// file is empty.
			while (!exitWhile) {
				if (index < 0)
					return null;
				if (index == FilesIndex.Count - 1) {
					if (useCircle)
						index = 0;
					else
						return null;
				} else {
					index++;
				}
				fileData = FilesIndex[index] as SourceFile;
				exitWhile = fileData.FileSize > 0 || index == startIndex;
			}
			if (fileData == null)
				return null;
			return fileData.Name;
		}

		/// <summary>
		/// Returns true if container has the links in file with specified name
		/// </summary>
		/// <param name="filePath">File path</param>
		/// <returns>True if file container has a list with at least 1 link</returns>
		public bool HasLinksInFile(string filePath) {
			if (string.IsNullOrEmpty(filePath))
				return false;
			MultiDocumentLidFile fileStorage = GetFileStorage(filePath);
			return fileStorage != null && fileStorage.HasLinksOrClosedLinks();
		}

		/// <summary>
		/// Returns first identifier in file with specified path
		/// </summary>
		/// <param name="filePath">File path</param>
		/// <param name="takeUnTouchedIdentifier"></param>
		/// <returns>Identifier</returns>
		public ILinkedIdentifier GetFirstIdentifier(string filePath, bool takeUnTouchedIdentifier) {
			LinkedIdentifierList list = GetList(filePath) as LinkedIdentifierList;
			if (list == null || list.Count == 0)
				return null;
			LinkedIdentifier link = list[0];
			// When untouched identifiers are requested and the first link is already touched, the
			// search continues from its start for the next untouched one.
			if (!takeUnTouchedIdentifier || !link.Touched)
				return link;
			return list.GetNextIdentifier(link.Range.Start, takeUnTouchedIdentifier);
		}


		/// <summary>
		/// Removes storages that guards closed links
		/// </summary>
		public void RemoveClosedStorages() {
			if (_FileStorages == null)
				return;
			// RemoveIfClosed can remove the storage from FileStorages, so a snapshot is iterated
			// instead of the live values.
			MultiDocumentLidFile[] storages = new MultiDocumentLidFile[_FileStorages.Count];
			_FileStorages.Values.CopyTo(storages, 0);
			foreach (MultiDocumentLidFile storage in storages) {
				storage.RemoveIfClosed();
			}
		}

		public ILinkedIdentifierInfo[] Find(string filePath, SourceRange range, LinkedIdentifierFindOptions options) {
			if (_FileStorages == null)
				return new ILinkedIdentifierInfo[] { };
			MultiDocumentLidFile[] storages = new MultiDocumentLidFile[_FileStorages.Count];
			_FileStorages.Values.CopyTo(storages, 0);
			foreach (MultiDocumentLidFile storage in storages){
				// Matches on FilePath, case-insensitive, unlike the Name-based lookups elsewhere.
				// Only the first matching storage is searched.
				if (string.Compare(storage.FileNode.FilePath, filePath, true) == 0)
					return storage.Find(range, options);
			}
			return new ILinkedIdentifierInfo[] { };
		}

		public ILinkedIdentifierInfo[] GetLinksInGroup(string groupName) {
			List<ILinkedIdentifierInfo> links = new List<ILinkedIdentifierInfo>();
			if (_FileStorages == null)
				return links.ToArray();
			foreach (MultiDocumentLidFile storage in _FileStorages.Values){
				ILinkedIdentifierInfo[] localLinks = storage.GetLinksInGroup(groupName);
				if (localLinks != null)
					links.AddRange(localLinks);
			}
			return links.ToArray();
		}

		public ILinkedIdentifierInfo[] GetAllLinks() {
			List<ILinkedIdentifierInfo> links = new List<ILinkedIdentifierInfo>();
			if (_FileStorages == null)
				return links.ToArray();
			foreach (MultiDocumentLidFile storage in _FileStorages.Values){
				ILinkedIdentifierInfo[] localLinks = storage.GetAllLinks();
				if (localLinks != null)
					links.AddRange(localLinks);
			}
			return links.ToArray();
		}

		private ILinkedIdentifierInfo GetLinkFromLocation(string filePath, SourceRange range) {
			ILinkedIdentifierInfo[] foundLinks = Find(filePath, range, LinkedIdentifierFindOptions.None);
			if ((foundLinks == null) || (foundLinks.Length == 0))
				return null;
			return foundLinks[0];
		}

		public void EnableLink(string filePath, SourceRange range) {
			ILinkedIdentifierInfo link = GetLinkFromLocation(filePath, range);
			if ((link != null) && (!link.IsEnabled))
				link.Enable();
		}

		public void DisableLink(string filePath, SourceRange range) {
			ILinkedIdentifierInfo link = GetLinkFromLocation(filePath, range);
			if ((link != null) && (link.IsEnabled))
				link.Disable();
		}

		#region Internal proeprties

		/// <summary>
		/// Provides access to options associated with this container.
		/// </summary>
		internal MultiDocumentLidEnginePlugIn Parent {
			get { return _Parent; }
		}
		#endregion

		#region IMultiDocumentLinkedIdentifierContainter Members

		public string ID {
			get { return _ID; }
		}

		#endregion

		#region Private properties
		/// <summary>
		/// This is public but created lazily. Reading it creates an empty map, while FilesCount and
		/// the null checks on _FileStorages do not.
		/// </summary>
		public Hashtable FileStorages {
			get {
				if (_FileStorages == null)
					_FileStorages = new Hashtable();
				return _FileStorages;
			}
		}

		public int FilesCount {
			get {
				if (_FileStorages == null)
					return 0;
				return _FileStorages.Count;
			}
		}

		public bool Commiting {
			get { return _Commiting; }
		}

		#endregion
	}
}
