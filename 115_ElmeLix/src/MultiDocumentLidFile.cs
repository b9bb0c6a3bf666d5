/*
 * Keeps the linked identifiers of one source file in two forms: a live LinkedIdentifierList while
 * the file has an open text document, and a closed-entry collection that records range, type,
 * propagation, group, affix and nav-field state for every link. Add always records the link as a
 * closed entry, and also in the live list when the file is the active document.
 * CreateLinkedIdentifiers rebuilds the live list from the closed entries in index order.
 * CloseDocument copies live ranges back when the file was saved, then drops the live list. While
 * no live list exists, buffer events shift or remove closed ranges, and propagation writes
 * straight to the file through CodeRush.File.ChangeFile. Once no closed entries remain, the parent
 * container is asked to drop this storage.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix {
	internal class MultiDocumentLidFile {
		/// <summary>
		/// The owning container: RemoveStorage hands this object back to it,
		/// CreateLinkedIdentifiers gives it to the live list, and its Commiting flag stops buffer
		/// changes from being applied here.
		/// </summary>
		MultiDocumentLidContainer _Parent;
		/// <summary>
		/// Non-null only between a successful GetLinkedIdentifierList and
		/// ClearLinkedIdentifiersList; while it is set, buffer events are ignored here and most
		/// operations go to this list instead of the closed entries.
		/// </summary>
		LinkedIdentifierList _LinkedIdentifierList;
		SourceFile _FileNode;
		/// <summary>
		/// Created once in the constructor and kept index-aligned with the live list, so ranges can
		/// be copied between the two by position.
		/// </summary>
		ClosedFileLidCollection _ClosedIdentifierCollection;

		public MultiDocumentLidFile(MultiDocumentLidContainer parent, SourceFile fileNode) {
			_Parent = parent;
			_FileNode = fileNode;
			_ClosedIdentifierCollection = new ClosedFileLidCollection();
		}
		/// <summary>
		/// Returns null for a null or empty path, and when the document found is not a
		/// TextDocument.
		/// </summary>
		TextDocument GetTextDocument(string path) {
			if (CodeRush.StrUtil.IsNullOrEmpty(path))
				return null;
			TextDocument result = CodeRush.Documents.Get(path) as TextDocument;
			if (result != null)
				return result;
			return null;
		}
		/// <summary>
		/// Prefers the document already attached to the node and falls back to a lookup by Name
		/// only when none is attached; an attached document that is not a TextDocument yields null.
		/// </summary>
		TextDocument GetTextDocument(SourceFile fileNode) {
			IDocument document = fileNode.Document;
			return document == null ? GetTextDocument(fileNode.Name) : document as TextDocument;
		}
		ITextBuffer GetTextBuffer(string path) {
			if (CodeRush.StrUtil.IsNullOrEmpty(path))
				return null;
			return CodeRush.TextBuffers[path];
		}
		ITextBuffer GetTextBuffer(SourceFile file) {
			if (file == null)
				return null;
			return GetTextBuffer(file.FilePath);
		}
		/// <summary>
		/// Unlike GetTextBuffer, this asks CodeRush to open the buffer, so a file with no editor
		/// can still be read and written; every disk edit and GetText go through it.
		/// </summary>
		ITextBuffer OpenTextBuffer(string path) {
			if (CodeRush.StrUtil.IsNullOrEmpty(path))
				return null;
			return CodeRush.TextBuffers.Open(path);
		}
		/// <summary>
		/// The document is only a presence check; the live list is built from the closed entries if
		/// needed, so the text can be propagated to its group in memory.
		/// </summary>
		void ChangeTextDocument(TextDocument document, string propagationGroup, string linkText) {
			if (document == null || linkText == null)
				return;
			GetLinkedIdentifierList(FileNode);
			UpdateLinks(propagationGroup, linkText);
		}
		/// <summary>
		/// Open files are updated in memory. Otherwise the group's closed ranges are rewritten on
		/// disk (true excludes disabled links), each closed entry runs UpdateRange, and the node is
		/// invalidated so it is parsed again.
		/// </summary>
		void ChangeFile(string propagationGourp, string linkText) {
			TextDocument document = GetTextDocument(_FileNode);
			if (document != null) {
				ChangeTextDocument(document, propagationGourp, linkText);
				return;
			}
			ChangeFileOnDisk(_FileNode.Name, linkText, propagationGourp, true);
			foreach (ClosedFileLid item in _ClosedIdentifierCollection) {
				item.UpdateRange();
			}
			_FileNode.Invalidate();
		}
		/// <summary>
		/// The same open/closed split applies to affixes: an open document lets the live list
		/// insert them, and otherwise each closed entry writes its affix into a buffer opened by
		/// path. If that buffer cannot be opened, the method returns before refreshing ranges.
		/// </summary>
		void InsertAffixForClosedLids() {
			if (_ClosedIdentifierCollection == null)
				return;
			TextDocument document = GetTextDocument(_FileNode);
			if (document != null) {
				GetLinkedIdentifierList(FileNode);
				_LinkedIdentifierList.InsertAffix();
			}
			else {
				ITextBuffer buffer = OpenTextBuffer(_FileNode.Name);
				if (buffer == null)
					return;
				foreach (ClosedFileLid item in _ClosedIdentifierCollection) {
					item.InsertAffix(buffer);
				}
			}
			foreach (ClosedFileLid item in _ClosedIdentifierCollection) {
				item.UpdateRange();
			}
			_FileNode.Invalidate();
		}
		/// <summary>
		/// Builds one FileChange per range, all with the same text; for example, two ranges and
		/// "Foo" give two changes that both write "Foo". Null or empty ranges, or null text, give
		/// an empty collection.
		/// </summary>
		FileChangeCollection GetFileChanges(string path, SourceRange[] ranges, string text) {
			FileChangeCollection  result = new FileChangeCollection();
			if (ranges == null || ranges.Length == 0 || text == null)
				return result;
			int count = ranges.Length;
			for (int i = 0; i < count; i++) {
				FileChange change = new FileChange(path, ranges[i], text);
				result.Add(change);
			}
			return result;
		}
		/// <summary>
		/// Returns an empty collection when the buffer cannot be opened; otherwise it returns the
		/// ranges reported by ChangeFile.
		/// </summary>
		FileSourceRangeCollection ChangeFileOnDisk(string path, SourceRange[] ranges, string text) {
			var buffer = OpenTextBuffer(path);
			if (buffer == null)
				return new FileSourceRangeCollection();
			FileChangeCollection changes = GetFileChanges(path, ranges, text);
			return CodeRush.File.ChangeFile(path, changes);
		}
		/// <summary>
		/// The change set comes from the closed entries in the given propagation group rather than
		/// from explicit ranges.
		/// </summary>
		FileSourceRangeCollection ChangeFileOnDisk(string path, string linkText, string propagationGourp, bool excludeDisabledLinks) {
			var buffer = OpenTextBuffer(path);
			if (buffer == null)
				return new FileSourceRangeCollection();
			FileChangeCollection changes = _ClosedIdentifierCollection.GetChanges(path, linkText, propagationGourp, excludeDisabledLinks);
			return CodeRush.File.ChangeFile(path, changes);
		}
		/// <summary>
		/// Only the closed collection is checked, so storage is dropped even if a live list still
		/// exists.
		/// </summary>
		void RemoveStorageIfNeeded() {
			if (_ClosedIdentifierCollection.Count == 0)
				RemoveStorage();
		}
		void RemoveStorage() {
			Parent.RemoveStorage(this);
		}
		/// <summary>
		/// Copies live ranges onto closed entries by position, assuming both collections hold
		/// matching links at each index.
		/// </summary>
		void TransformToClosedLinks() {
			if (_LinkedIdentifierList == null || _LinkedIdentifierList.Count == 0)
				return;
			int index = 0;
			foreach (ILinkedIdentifier linkInfo in _LinkedIdentifierList) {
				_ClosedIdentifierCollection[index++].Range = linkInfo.Range;
			}
		}
		/// <summary>
		/// Applies the ranges returned by a disk change to the closed entries by index, and only
		/// when the two counts are equal.
		/// </summary>
		void UpdateRanges(FileSourceRangeCollection fileRanges) {
			if (fileRanges == null || fileRanges.Count != _ClosedIdentifierCollection.Count)
				return;
			for (int index = 0; index < fileRanges.Count; index++) {
				_ClosedIdentifierCollection[index].Range = fileRanges[index].Range;
			}
		}
		/// <summary>
		/// Once bound, an entry is skipped by UpdateClosedFileLinks, so its range is no longer
		/// shifted by this class.
		/// </summary>
		void BindClosedLinks(ITextBuffer buffer) {
			if (buffer == null || _ClosedIdentifierCollection == null)
				return;
			int count = _ClosedIdentifierCollection.Count;
			for (int i = 0; i < count; i++) {
				_ClosedIdentifierCollection[i].BindToBuffer(buffer);
			}
		}
		void UnbindClosedLinks() {
			if (_ClosedIdentifierCollection == null)
				return;
			int count = _ClosedIdentifierCollection.Count;
			for (int i = 0; i < count; i++) {
				_ClosedIdentifierCollection[i].RemoveBinding();
			}
		}
		ILinkedIdentifierStorage GetLinkedIdentifierStorage(TextDocument document) {
			return CodeRush.LinkedIdentifiers.GetStorage(document);
		}
		/// <summary>
		/// The list is cached on first success and returned on later calls whatever node is passed.
		/// A missing document or storage returns null and leaves the cache empty, so the next call
		/// tries again.
		/// </summary>
		LinkedIdentifierList GetLinkedIdentifierList(SourceFile fileNode) {
			if (_LinkedIdentifierList != null)
				return _LinkedIdentifierList;
			TextDocument document = GetTextDocument(fileNode);
			if (document == null)
				return null;
			ILinkedIdentifierStorage storage = GetLinkedIdentifierStorage(document);
			if (storage == null)
				return null;
			_LinkedIdentifierList = CreateLinkedIdentifiers(storage);
			return _LinkedIdentifierList;
		}
		/// <summary>
		/// Duplicates are allowed. Each closed entry, in index order, becomes a live link with the
		/// same affix and enabled state; an Add result that is not a LinkedIdentifier is skipped.
		/// </summary>
		LinkedIdentifierList CreateLinkedIdentifiers(ILinkedIdentifierStorage storage) { 
			LinkedIdentifierList result = storage.NewList(LinkedIdentifierListOptions.AllowDuplicates) as LinkedIdentifierList;
			if (result == null)
				return null;
			result.MultiDocumentContainer = _Parent;
			int n = _ClosedIdentifierCollection.Count;
			for (int i = 0; i < n; i++) {
				ClosedFileLid lid = _ClosedIdentifierCollection[i];
				LinkedIdentifier linkInfo = result.Add(lid.Range, lid.Type, lid.Propagation, lid.PropagationGroup, lid.IsNavField) as LinkedIdentifier;
				if (linkInfo == null) continue;
				linkInfo.Affix = lid.Affix;
				if (lid.IsEnabled) linkInfo.Enable();
				else linkInfo.Disable();
			}
			return result;
		}
		void ClearLinkedIdentifiersList() {
			_LinkedIdentifierList = null;
		}
		/// <summary>
		/// The node is invalidated only when ReseavePropagation reports a change.
		/// </summary>
		void UpdateLinks(string propagationGourp, string linkText) {
			if (_LinkedIdentifierList == null)
				return;
			if (_LinkedIdentifierList.ReseavePropagation(propagationGourp, linkText))
				_FileNode.Invalidate();
		}
		/// <summary>
		/// Finds the position by reference equality; it is -1 for a null link, a missing list or no
		/// match. RemoveClosedLink(ILinkedIdentifier) uses this live-list index against the closed
		/// collection.
		/// </summary>
		int FindLink(ILinkedIdentifier link) {
			if (link == null)
				return -1;
			if (_LinkedIdentifierList == null)
				return -1;
			int index = 0;
			foreach (ILinkedIdentifier info in _LinkedIdentifierList) {
				if (info == link)
					return index;
				index++;
			}
			return -1;
		}
		/// <summary>
		/// A missing node counts as closed, and so does a project that is a ProjectElement
		/// reporting IsClosed; a project of any other type counts as open.
		/// </summary>
		bool IsClosed() {
			if (_FileNode == null)
				return true;
			var project = _FileNode.Project as ProjectElement;
			if (project != null && project.IsClosed)
				return true;
			return false;
		}
		/// <summary>
		/// Compares the active document's FullName with the node's Name, ignoring case.
		/// </summary>
		bool IsActiveDocument(SourceFile fileNode) {
			if (fileNode == null)
				return false;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return false;
			return (String.Compare(document.FullName, fileNode.Name, true) == 0);
		}
		/// <summary>
		/// Links lying wholly inside the deleted text are removed first (None means containment
		/// only), then the remaining closed ranges are mapped through a one-step history.
		/// </summary>
		void HandleDeletion(TextBufferChangedEventArgs ea) {
			BreakAllLinksInRange(ea.DeletionRange);
			DocumentHistory history = new DocumentHistory();
			history.Delete(ea.DeletionRange);
			UpdateClosedFileLinks(history.Current);
		}
		/// <summary>
		/// Skipped while CodeRush is formatting, so formatting edits neither break nor shift closed
		/// links. The delete is recorded before the insert, so the slice maps positions through
		/// both in order.
		/// </summary>
		void HandleReplacement(TextBufferChangedEventArgs ea) {
			if (CodeRush.Documents.Formatting)
				return;
			BreakAllLinksInRange(ea.DeletionRange);
			DocumentHistory history = new DocumentHistory();
			history.Delete(ea.DeletionRange);
			history.Insert(ea.InsertionRange);
			UpdateClosedFileLinks(history.Current);
		}
		void HandleInsertion(TextBufferChangedEventArgs ea) {
			DocumentHistory history = new DocumentHistory();
			history.Insert(ea.InsertionRange);
			UpdateClosedFileLinks(history.Current);
		}
		/// <summary>
		/// Bound entries are skipped, and every other closed range is mapped through the slice.
		/// </summary>
		void UpdateClosedFileLinks(DocumentHistorySlice slice) {
			if (slice == null || _ClosedIdentifierCollection == null)
				return;
			int count = _ClosedIdentifierCollection.Count;
			for (int i = 0; i < count; i++) {
				ClosedFileLid lid = _ClosedIdentifierCollection[i];
				if (lid.HasBinding)
					continue;
				lid.Range = (SourceRange) slice.Transform(lid.Range);
			}
		}
		/// <summary>
		/// Reads through a buffer opened by path, so this works without an editor; it returns an
		/// empty string when there is no node or no buffer.
		/// </summary>
		internal string GetText(SourceRange range) { 
			if (_FileNode == null)
				return String.Empty;
			ITextBuffer buffer = OpenTextBuffer(_FileNode.Name);
			if (buffer == null)
				return String.Empty;
			return buffer.GetText(range);
		}
		/// <summary>
		/// Overwrites one range through the disk-change path, and the resulting ranges are
		/// discarded.
		/// </summary>
		internal void SetText(SourceRange range, string text) {
			if (_FileNode == null)
				return;
			ChangeFileOnDisk(_FileNode.Name, new[] { range }, text);
		}
		/// <summary>
		/// Every Add and AddNavField overload ends in the seven-parameter Add. Defaults are
		/// LinkType.None, Propagation.Always, no group or affix, not a nav field and not undoable.
		/// </summary>
		public LinkedIdentifier Add(SourceRange range) {
			return Add(range, LinkType.None, Propagation.Always);
		}
		public LinkedIdentifier AddNavField(SourceRange range, LinkType type) {
			return AddNavField(range, type, false);
		}
		/// <summary>
		/// Nav fields always use Propagation.OnNewLine and have no group or affix.
		/// </summary>
		public LinkedIdentifier AddNavField(SourceRange range, LinkType type, bool undoable) {
			return Add(range, type, Propagation.OnNewLine, null, null, true, undoable);
		}
		public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation) {
			return Add(range, type, propagation, null, null);
		}
		public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, LinkedIdentifierAffix affix) {
			return Add(range, type, propagation, null, affix);
		}
		public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, LinkedIdentifierAffix affix) {
			return Add(range, type, propagation, propagationGroup, affix, false);
		}
		public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, LinkedIdentifierAffix affix, bool undoable) {
			return Add(range, type, propagation, propagationGroup, affix, false, undoable);
		}
		/// <summary>
		/// The live list receives the link only when this file is the active document and a list
		/// can be obtained, so the result is null for links kept only as closed entries. The closed
		/// collection records the link every time, and for a nav field only its range and type are
		/// kept.
		/// </summary>
		public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup, LinkedIdentifierAffix affix, bool isNavField, bool undoable) {
			LinkedIdentifier result = null;
			if (IsActiveDocument(FileNode)) {				
				LinkedIdentifierList list = GetLinkedIdentifierList(FileNode);
				if (list != null) {
					result = list.Add(range, type, propagation, propagationGroup, isNavField, undoable) as LinkedIdentifier;
					if (result != null)
						result.Affix = affix;
				}
			}
			if (isNavField)
				_ClosedIdentifierCollection.AddNavField(this, range, type);
			else
				_ClosedIdentifierCollection.Add(this, range, type, propagation, propagationGroup, affix);
			return result;
		}
		public ITextBuffer GetTextBuffer() { 
			return GetTextBuffer(_FileNode);
		}
		/// <summary>
		/// Without a live list this falls to InsertAffixForClosedLids, which may still build one if
		/// a document is open.
		/// </summary>
		public void InsertAffix() {
			if (_LinkedIdentifierList == null)
				InsertAffixForClosedLids();
			else
				_LinkedIdentifierList.InsertAffix();
		}
		public bool HasLinksOrClosedLinks() {
			bool hasLinkedIdentifiers = _LinkedIdentifierList != null && _LinkedIdentifierList.Count > 0;
			bool hasClosedIdentifiers = _ClosedIdentifierCollection != null && _ClosedIdentifierCollection.Count > 0;
			return hasLinkedIdentifiers || hasClosedIdentifiers;
		}
		/// <summary>
		/// Builds the live list from the closed entries when the file has a text document;
		/// otherwise, or if the list is already built, nothing changes.
		/// </summary>
		public void Activate() {
			GetLinkedIdentifierList(FileNode);
		}
		/// <summary>
		/// Empties both collections, and then removes the storage if the closed collection ends up
		/// empty.
		/// </summary>
		public void Clear() {
			if (_LinkedIdentifierList != null) {
				_LinkedIdentifierList.Clear();
				ClearLinkedIdentifiersList();
			}
			if (_ClosedIdentifierCollection != null)
				_ClosedIdentifierCollection.Clear();
			RemoveStorageIfNeeded();
		}
		/// <summary>
		/// Null text is ignored. With no live list, ChangeFile picks between building one for an
		/// open document and editing the file on disk.
		/// </summary>
		public void RecevePropagation(string propagationGroup, string linkText) {
			if (linkText == null)
				return;
			if (_LinkedIdentifierList == null)
				ChangeFile(propagationGroup, linkText);
			else
				UpdateLinks(propagationGroup, linkText);
		}
		/// <summary>
		/// Live ranges are copied back only on a saved close, because an unsaved close leaves the
		/// old text on disk, and the closed entries keep their earlier ranges.
		/// </summary>
		public void CloseDocument(bool saved) {
			if (saved)
				TransformToClosedLinks();
			ClearLinkedIdentifiersList();
		}
		/// <summary>
		/// A change is applied only when the buffer is this file (ignoring case), no live list
		/// exists and the parent is not committing. Change types other than deletion, replacement
		/// and insertion are ignored.
		/// </summary>
		public void ChangeTextBuffer(TextBufferChangedEventArgs ea) {
			if (ea.TextBuffer == null)
				return;
			if (String.Compare(ea.TextBuffer.FullName, FileNode.Name, true) != 0)
				return;
			if (_LinkedIdentifierList != null)
				return;
			if (_Parent != null && _Parent.Commiting)
				return;
			if (ea.TextChangeType == TextChangeType.Deletion) {
				HandleDeletion(ea);
				return;
			}
			if (ea.TextChangeType == TextChangeType.Replacement) {
				HandleReplacement(ea);
				return;
			}
			if (ea.TextChangeType == TextChangeType.Insertion) {
				HandleInsertion(ea);
				return;
			}
		}
		/// <summary>
		/// Binds the closed entries when a buffer for this file appears and no live list exists.
		/// </summary>
		public void AddTextBuffer(ITextBuffer buffer) {
			if (buffer == null)
				return;
			if (String.Compare(buffer.FullName, FileNode.Name, true) != 0)
				return;
			if (_LinkedIdentifierList != null)
				return;
			BindClosedLinks(buffer);
		}
		public void RemoveTextBuffer(ITextBuffer buffer) {
			if (buffer == null)
				return;
			if (String.Compare(buffer.FullName, FileNode.Name, true) != 0)
				return;
			if (_LinkedIdentifierList != null)
				return;
			UnbindClosedLinks();
		}
		/// <summary>
		/// Both collections are walked backward so that removals don't shift unvisited indexes; an
		/// emptied live list is dropped.
		/// </summary>
		public void ClearNavFields() {
			if (_LinkedIdentifierList != null) {
				int count = _LinkedIdentifierList.Count;
				for (int index = count - 1; index >= 0; index--) {
					if (_LinkedIdentifierList[index].IsNavField)
						_LinkedIdentifierList.Remove(_LinkedIdentifierList[index]);
				}
				if (_LinkedIdentifierList != null && _LinkedIdentifierList.Count == 0)
					ClearLinkedIdentifiersList();
			}
			if (_ClosedIdentifierCollection != null) {
				int count = _ClosedIdentifierCollection.Count;
				for (int index = count - 1; index >= 0; index--) {
					if (_ClosedIdentifierCollection[index].IsNavField)
						_ClosedIdentifierCollection.RemoveAt(index);
				}
				if (_ClosedIdentifierCollection.Count == 0)
					_ClosedIdentifierCollection.Clear();
			}
			RemoveStorageIfNeeded();
		}
		/// <summary>
		/// Negative indexes, including -1 from FindLink or IndexOf, and indexes past the end are
		/// ignored.
		/// </summary>
		void RemoveClosedLink(int linkIndex) {
			if (_ClosedIdentifierCollection == null || linkIndex < 0 || linkIndex > _ClosedIdentifierCollection.Count - 1)
				return;
			_ClosedIdentifierCollection.RemoveAt(linkIndex);
			RemoveStorageIfNeeded();
		}
		/// <summary>
		/// Entries already disposing or disposed are ignored.
		/// </summary>
		public void RemoveClosedLink(ClosedFileLid lid) {
			if (lid == null)
				return;
			if (_ClosedIdentifierCollection == null || lid.IsDisposing || lid.IsDisposed)
				return;
			int linkIndex = _ClosedIdentifierCollection.IndexOf(lid);
			RemoveClosedLink(linkIndex);
		}
		/// <summary>
		/// The link's position in the live list is used as an index into the closed collection,
		/// which relies on the two staying aligned.
		/// </summary>
		public void RemoveClosedLink(ILinkedIdentifier link) {
			if (link == null)
				return;
			RemoveClosedLink(FindLink(link));
		}
		void RemoveLinkedIdentifier(ILinkedIdentifier link) {
			if (link == null)
				return;
			if (_LinkedIdentifierList != null && _LinkedIdentifierList.Contains(link)) {
				_LinkedIdentifierList.Remove(link);
				if (_LinkedIdentifierList.Count == 0)
					ClearLinkedIdentifiersList();
			}
		}
		/// <summary>
		/// The info may be either kind of link; the cast that fails gives null, which the matching
		/// method ignores.
		/// </summary>
		internal void RemoveLinkInfo(ILinkedIdentifierInfo info) {
			RemoveClosedLink(info as ClosedFileLid);
			RemoveLinkedIdentifier(info as ILinkedIdentifier);
		}
		public void RemoveIfClosed() {
			if (IsClosed())
				RemoveStorage();
		}
		/// <summary>
		/// The live list is asked first; closed entries are then matched by reference.
		/// </summary>
		public bool Contains(ILinkedIdentifierInfo link) {
			if (_LinkedIdentifierList != null) {
				bool result = _LinkedIdentifierList.Contains(link);
				if (result)
					return result;
			}
			foreach (ILinkedIdentifierInfo info in _ClosedIdentifierCollection) {
				if (info == link)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Non-empty live results win. Otherwise a closed entry matches when the query contains its
		/// range or, with Intersects set, when the two overlap, as when a link begins inside the
		/// query and ends after it.
		/// </summary>
		public ILinkedIdentifierInfo[] Find(SourceRange range, LinkedIdentifierFindOptions options) {
			bool intersects = ((options & LinkedIdentifierFindOptions.Intersects) == LinkedIdentifierFindOptions.Intersects);;
			if (_LinkedIdentifierList != null) {
				ILinkedIdentifierInfo[] result = _LinkedIdentifierList.Find(range, options);
				if (result != null && result.Length > 0)
					return result;
			}
			List<ILinkedIdentifierInfo> res = new List<ILinkedIdentifierInfo>();
			foreach (ILinkedIdentifierInfo lid in _ClosedIdentifierCollection) {
				SourceRange lidRange = lid.Range;
				if (range.Contains(lidRange) || (intersects && range.Intersects(lidRange)))
					res.Add(lid);
			}
			return res.ToArray();
		}
		public void BreakAllLinksInRange(SourceRange range) {
			BreakAllLinksInRange(range, LinkedIdentifierFindOptions.None);
		}
		/// <summary>
		/// An empty range does nothing. Closed entries are removed backward by the same containment
		/// or overlap test used by Find.
		/// </summary>
		public void BreakAllLinksInRange(SourceRange range, LinkedIdentifierFindOptions options) {
			if (range.IsEmpty)
				return;
			if (_LinkedIdentifierList != null)
				_LinkedIdentifierList.BreakLinksInRange(range, options);
			bool intersects = ((options & LinkedIdentifierFindOptions.Intersects) == LinkedIdentifierFindOptions.Intersects);;
			int count = _ClosedIdentifierCollection.Count;
			for (int i = count - 1; i >= 0; i--) {
				SourceRange lidRange = _ClosedIdentifierCollection[i].Range;
				if (range.Contains(lidRange) || (intersects && range.Intersects(lidRange))) {
					_ClosedIdentifierCollection.RemoveAt(i);
				}
			}
			RemoveStorageIfNeeded();
		}
		/// <summary>
		/// The live list is preferred, and an empty array is returned when neither collection
		/// exists.
		/// </summary>
		public ILinkedIdentifierInfo[] GetLinksInGroup(String groupName) {
			if (_LinkedIdentifierList != null)
				return _LinkedIdentifierList.GetLinksInGroup(groupName);
			if (_ClosedIdentifierCollection != null)
				return _ClosedIdentifierCollection.GetLinksInGroup(groupName);
			return new ILinkedIdentifierInfo[0];
		}
		/// <summary>
		/// Returns one source only: the live list if present, otherwise the closed entries.
		/// </summary>
		internal ILinkedIdentifierInfo[] GetAllLinks() {
			List<ILinkedIdentifierInfo> res = new List<ILinkedIdentifierInfo>();
			if (_LinkedIdentifierList != null) {
				foreach (LinkedIdentifier info in _LinkedIdentifierList) {
					res.Add(info);
				}
			}
			else if (_ClosedIdentifierCollection != null) {
				foreach (ClosedFileLid info in _ClosedIdentifierCollection) {
					res.Add(info);
				}
			}
			return res.ToArray();
		}
		public MultiDocumentLidContainer Parent { 
			get { return _Parent; } 
		}
		public SourceFile FileNode { 
			get { return _FileNode; } 
		}
		/// <summary>
		/// Null when there is no closed collection.
		/// </summary>
		public SourceRangeCollection Ranges { 
			get {
				if (_ClosedIdentifierCollection == null)
					return null;
				return _ClosedIdentifierCollection.Ranges;
			}
		}
		/// <summary>
		/// Null whenever no live list is built.
		/// </summary>
		public ILinkedIdentifierList LinkList {
			get { return _LinkedIdentifierList; }
		}
	}
}
