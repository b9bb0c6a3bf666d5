/*
 * Tracks the linked identifiers of one source file for a multi-document container, in two forms: a
 * live LinkedIdentifierList built from the open document's storage, and a ClosedFileLid collection
 * that keeps links while no live list exists. Most public methods use the live list first and fall
 * back to the closed collection, editing the file through an opened text buffer and file changes
 * when no document is open. Text-buffer events shift closed links that have no buffer binding, and
 * removing the last closed link asks the parent container to drop this file's storage. Activate
 * builds the live list from the closed links, and CloseDocument copies live ranges back only when
 * the document was saved.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
  /// <summary>
  /// Created for one SourceFile. The closed collection is created empty in the constructor and is
  /// never replaced. _LinkedIdentifierList is a cache that stays null until it is built and is
  /// reset to null on close, clear or when it loses its last nav field.
  /// </summary>
  internal class MultiDocumentLidFile
  {
    /// <summary>
    /// Owning container. It receives RemoveStorage calls, is assigned to each live list as
    /// MultiDocumentContainer, and its Commiting flag suppresses buffer-change tracking.
    /// </summary>
    private MultiDocumentLidContainer _Parent;

    private SourceFile _FileNode;
    public SourceFile FileNode
    {
      get { return _FileNode; }
    }

    /// <summary>
    /// Links kept in file coordinates without an open editor. TransformToClosedLinks and RemoveLink
    /// pair live and closed links by position, so the two collections' orders matter.
    /// </summary>
    private ClosedFileLidCollection _ClosedIdentifierCollection;
    public MultiDocumentLidContainer Parent
    {
      get { return _Parent; }
    }

    public MultiDocumentLidFile(MultiDocumentLidContainer parent, SourceFile fileNode)
    {
      _Parent = parent;
      _FileNode = fileNode;
      _ClosedIdentifierCollection = new ClosedFileLidCollection();
    }

    /// <summary>
    /// Looks the path up among the open documents and returns it only when it is a TextDocument.
    /// Null or empty paths and other document kinds give null.
    /// </summary>
    private TextDocument GetTextDocument(string path)
    {
      //If the path is null or empty, then a Text Document would not be found
      if (CodeRush.StrUtil.IsNullOrEmpty(path))
        return null;

      object document = CodeRush.Documents.Get(path);

      TextDocument textDocument = document as TextDocument;
      if (textDocument != null)
        return textDocument;

      return null;
    }

    /// <summary>
    /// Prefers the document already attached to the source file and looks it up by file name only
    /// when none is attached. An attached document that isn't a TextDocument gives null without
    /// that lookup.
    /// </summary>
    private TextDocument GetTextDocument(SourceFile fileNode)
    {
      IDocument document = fileNode.Document;
      if (document == null)
      {
        //Document property on the source file is not set
        return GetTextDocument(fileNode.Name);
      }

      return document as TextDocument;
    }

    /// <summary>
    /// Null or empty paths give null without consulting the buffer indexer.
    /// </summary>
    private ITextBuffer GetTextBuffer(string path)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(path))
        return null;

      return CodeRush.TextBuffers[path];
    }

    private ITextBuffer GetTextBuffer(SourceFile fileNode)
    {
      return GetTextBuffer(fileNode.Name);
    }

    /// <summary>
    /// Unlike GetTextBuffer this calls Open, which is why it is used wherever the file's contents
    /// must be read or changed while no live list exists.
    /// </summary>
    private ITextBuffer OpenTextBuffer(string path)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty(path))
        return null;

      return CodeRush.TextBuffers.Open(path);
    }

    /// <summary>
    /// The document argument acts only as a gate: a null document or null text aborts before
    /// anything changes.
    /// </summary>
    private void ChangeTextDocument(TextDocument document, string propagationGroup, string linkText)
    {
      if (document == null)
        return;
      if (linkText == null)
        return;

      // Builds the live list if needed, because UpdateLinks returns early when it is null.
      GetLinkedIdentifierList(_FileNode);
      UpdateLinks(propagationGroup, linkText);
    }

    /// <summary>
    /// Applies propagated text to this file. Live links are used when a document is open; otherwise
    /// the closed links' text is rewritten on disk.
    /// </summary>
    private void ChangeFile(string propagationGourp, string linkText)
    {
      TextDocument document = GetTextDocument(_FileNode);
      if (document != null)
      {
        ChangeTextDocument(document, propagationGourp, linkText);
        return;
      }

      // The closed collection builds the change set from the link text and group, with the flag
      // passed as true to exclude disabled links, and the result is applied to the file as one
      // batch.
      FileSourceRangeCollection fileRanges =
        ChangeFileOnDisk(_FileNode.Name, linkText, propagationGourp, true);

      // After the disk edit each closed link recalculates its own range, and then the source file
      // node is invalidated.
      for (int i = 0; i < _ClosedIdentifierCollection.Count; i++)
      {
        _ClosedIdentifierCollection[i].UpdateRange();
      }

      _FileNode.Invalidate();
    }

    /// <summary>
    /// With an open document, affixes are inserted through a live list built from the closed links.
    /// Otherwise the file is opened as a buffer and each closed link inserts its own affix into it.
    /// </summary>
    private void InsertAffixForClosedLids()
    {
      if (_ClosedIdentifierCollection == null)
        return;

      TextDocument document = GetTextDocument(_FileNode);
      if (document != null)
      {
        GetLinkedIdentifierList(_FileNode);
        _LinkedIdentifierList.InsertAffix();
      }
      else
      {  
        ITextBuffer buffer = OpenTextBuffer(_FileNode.Name);
        if (buffer == null)
          return;

        // Binding comes before the affix loop so each closed link is attached to the buffer it
        // writes into.
        BindClosedLinks(buffer);

        for (int i = 0; i < _ClosedIdentifierCollection.Count; i++)
        {            
            _ClosedIdentifierCollection[i].InsertAffix(buffer);
        }  
      }

      // Runs on both paths so every closed link refreshes its stored range after affix text was
      // inserted.
      for (int i = 0; i < _ClosedIdentifierCollection.Count; i++)
        _ClosedIdentifierCollection[i].UpdateRange();

      _FileNode.Invalidate();

    }

    /// <summary>
    /// Makes one FileChange per range, all writing the same text. For example, two ranges and "Foo"
    /// give two changes that each write "Foo". No ranges or null text give an empty collection, so
    /// ChangeFile has nothing to apply.
    /// </summary>
    private FileChangeCollection GetFileChanges(string path, SourceRange[] ranges, string text)
    {
      FileChangeCollection changeCollection = new FileChangeCollection();
      if (ranges == null || ranges.Length == 0)
      {
        return changeCollection;
      }
      if (text == null)
      {
        return changeCollection;
      }

      int rangeCount = ranges.Length;
      for (int i = 0; i < rangeCount; i++)
      {
        FileChange fileChange = new FileChange(path, ranges[i], text);
        changeCollection.Add(fileChange);
      }
      return changeCollection;
    }

    /// <summary>
    /// Opening the buffer only checks that the file can be opened. If it can't, an empty range
    /// collection is returned and no change is attempted.
    /// </summary>
    private FileSourceRangeCollection ChangeFileOnDisk(string path, SourceRange[] ranges, string text)
    {
      ITextBuffer buffer = OpenTextBuffer(path);
      if (buffer == null)
        return new FileSourceRangeCollection();

      FileChangeCollection changeCollection = GetFileChanges(path, ranges, text);
      return CodeRush.File.ChangeFile(path, changeCollection);
    }

    /// <summary>
    /// Uses the same open check as the range overload, but the changes come from the closed
    /// collection, built from the link text and propagation group.
    /// </summary>
    private FileSourceRangeCollection ChangeFileOnDisk(string path, string linkText, string propagationGourp, bool excludeDisabledLinks)
    {
      ITextBuffer buffer = OpenTextBuffer(path);
      if (buffer == null)
        return new FileSourceRangeCollection();

      FileChangeCollection changeCollection = _ClosedIdentifierCollection.GetChanges(path,
        linkText, propagationGourp, excludeDisabledLinks);

      return CodeRush.File.ChangeFile(path, changeCollection);
    }

    /// <summary>
    /// Called at the end of each removal path, so a file left with no closed links is dropped from
    /// the parent container.
    /// </summary>
    private void RemoveStorageIfNeeded()
    {
      if(_ClosedIdentifierCollection.Count == 0)
        RemoveStorage();
    }

    private void RemoveStorage()
    {
      _Parent.RemoveStorage(this);
    }

    /// <summary>
    /// Copies each live link's current range into the closed link at the same position, so
    /// positions moved in the editor survive the close. This requires the closed collection to hold
    /// at least as many entries as the live list.
    /// </summary>
    private void TransformToClosedLinks()
    {
      if (_LinkedIdentifierList == null || _LinkedIdentifierList.Count == 0)
        return;

      int index = 0;
      foreach (ILinkedIdentifier link in _LinkedIdentifierList)
      {
        _ClosedIdentifierCollection[index++].Range = link.Range;
      }
    }

    /// <summary>
    /// Accepts a disk-change result only when it has exactly one range per closed link, then
    /// assigns the ranges by position. Null or a count mismatch leaves every range unchanged.
    /// </summary>
    private void UpdateRanges(FileSourceRangeCollection fileRanges)
    {
      if (fileRanges == null || fileRanges.Count != _ClosedIdentifierCollection.Count)
        return;

      for (int i = 0; i < fileRanges.Count; i++)
      {
        _ClosedIdentifierCollection[i].Range = fileRanges[i].Range;
      }
    }

    private void BindClosedLinks(ITextBuffer buffer)
    {
      if (buffer == null || _ClosedIdentifierCollection == null)
        return;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < count; i++)
      {
        _ClosedIdentifierCollection[i].BindToBuffer(buffer);
      }
    }

    /// <summary>
    /// Detaches every closed link from its buffer. RemoveTextBuffer calls it when this file's
    /// buffer goes away while no live list exists.
    /// </summary>
    private void UnbindClosedLinks()
    {
      if (_ClosedIdentifierCollection == null)
        return;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < count; i++)
      {
        _ClosedIdentifierCollection[i].RemoveBinding();
      }
    }

    #region _LinkedIdentifierList
    private ILinkedIdentifierStorage GetLinkedIdentifierStorage(TextDocument document)
    {
      return CodeRush.LinkedIdentifiers.GetStorage(document);
    }

    private LinkedIdentifierList _LinkedIdentifierList;
    /// <summary>
    /// Lazily builds and caches the live list. It returns null without caching when the document
    /// isn't open or has no storage, so a later call can try again.
    /// </summary>
    private LinkedIdentifierList GetLinkedIdentifierList(SourceFile fileNode)
    {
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
    /// Rebuilds live links from the closed ones in order, copying range, type, propagation, group,
    /// nav-field flag, affix and enabled state. A closed link that the list does not return as a
    /// LinkedIdentifier gets no affix or enabled state.
    /// </summary>
    private LinkedIdentifierList CreateLinkedIdentifiers(ILinkedIdentifierStorage storage)
    {
      LinkedIdentifierList lidList =
        storage.NewList(LinkedIdentifierListOptions.Propagating) as LinkedIdentifierList;
      if (lidList == null)
        return null;

      lidList.MultiDocumentContainer = _Parent;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < count; i++)
      {
        ClosedFileLid lid = _ClosedIdentifierCollection[i];
        LinkedIdentifier li = lidList.Add(
          lid.Range,
          lid.Type,
          lid.Propagation,
          lid.PropagationGroup,
          lid.IsNavField
          ) as LinkedIdentifier;

        if (li == null)
          continue;

        li.Affix = lid.Affix;
        if (lid.IsEnabled)
          li.Enable();
        else
          li.Disable();

      }

      return lidList;
    }

    /// <summary>
    /// Drops only the cached reference. Callers that need the live links removed call Clear on the
    /// list first, as Clear does.
    /// </summary>
    private void ClearLinkedIdentifiersList()
    {
      _LinkedIdentifierList = null;
    }

    /// <summary>
    /// Sends the text to every live link whose text differs and skips entries that aren't
    /// LinkedIdentifier. For example, links holding "a", "b", "b" with linkText "b" mean only the
    /// first receives the propagation.
    /// </summary>
    private void UpdateLinks(string propagationGourp, string linkText)
    {
      if (_LinkedIdentifierList == null)
        return;

      foreach(ILinkedIdentifier identifier in _LinkedIdentifierList)
      {
        LinkedIdentifier lid = identifier as LinkedIdentifier;
        if (lid == null)
          continue;

        if (lid.Text == linkText)
          continue;

        lid.ReceivePropagation(propagationGourp, linkText);
      }  

      _FileNode.Invalidate();
    }

    /// <summary>
    /// Returns the zero-based position of this exact instance in the live list, or -1 for a null
    /// link, no list or no match. RemoveLink uses that position as a closed-collection index.
    /// </summary>
    private int FindLink(ILinkedIdentifier link)
    {
      if (link == null)
        return -1;

      if (_LinkedIdentifierList == null)
        return -1;

      int index = 0;
      foreach (ILinkedIdentifier currentLink in _LinkedIdentifierList)
      {
        if (currentLink == link)
          return index;

        index++;
      }

      return -1;
    }
    #endregion

    /// <summary>
    /// A file counts as closed when it has no source node or its project is a closed
    /// ProjectElement. A project of any other type counts as open.
    /// </summary>
    private bool IsClosed()
    {
      if (_FileNode == null)
        return true;

      ProjectElement project = _FileNode.Project as ProjectElement;
      if (project != null && project.IsClosed)
        return true;

      return false;
    }

    /// <summary>
    /// Compares the full paths ignoring case, so "C:\A.cs" and "c:\a.cs" match.
    /// </summary>
    private bool IsActiveDocument(SourceFile fileNode)
    {
      if (fileNode == null)
        return false;

      TextDocument document = CodeRush.Documents.ActiveTextDocument;
      if (document == null)
        return false;

      return string.Compare(document.FullName, fileNode.Name, true) == 0;
    }

    /// <summary>
    /// Adds to the live list only when this file is the active document, but always adds to the
    /// closed collection. The returned LinkedIdentifier is null whenever no live link was created.
    /// </summary>
    private LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation,
      string propagationGroup, LinkedIdentifierAffix affix, bool isNavField, bool undoable)
    {
      LinkedIdentifier lid = null;
      if (IsActiveDocument(this.FileNode))
      {
        LinkedIdentifierList linkedList = GetLinkedIdentifierList(this.FileNode);
        if (linkedList != null)
        {
          lid = linkedList.Add(range, type, propagation, propagationGroup, isNavField, undoable) as LinkedIdentifier;
          if (lid != null)
            lid.Affix = affix;
        }
      }

      if (isNavField)
      {
        // In closed form a nav field keeps only its range and type.
        _ClosedIdentifierCollection.AddNavField(this, range, type);
      }
      else
      {
        _ClosedIdentifierCollection.Add(this, range, type, propagation, propagationGroup, affix);
      }

      return lid;
    }

    /// <summary>
    /// Links inside the deleted text are broken first. Then a history slice describing the deletion
    /// shifts the remaining unbound closed links.
    /// </summary>
    private void HandleDeletion(TextBufferChangedEventArgs ea)
    {
      BreakAllLinksInRange(ea.DeletionRange);
      DocumentHistory history = new DocumentHistory();
      history.Delete(ea.DeletionRange);
      UpdateClosedFileLinks(history.Current);
    }

    /// <summary>
    /// A replacement is a deletion followed by an insertion in one history, so later positions move
    /// by the net change in length.
    /// </summary>
    private void HandleReplacement(TextBufferChangedEventArgs ea)
    {
      BreakAllLinksInRange(ea.DeletionRange);
      DocumentHistory history = new DocumentHistory();
      history.Delete(ea.DeletionRange);
      history.Insert(ea.InsertionRange);
      UpdateClosedFileLinks(history.Current);
    }

    private void HandleInsertion(TextBufferChangedEventArgs ea)
    {
      DocumentHistory history = new DocumentHistory();
      history.Insert(ea.InsertionRange);
      UpdateClosedFileLinks(history.Current);
    }

    /// <summary>
    /// Moves each closed link without a buffer binding through the slice's transform. Bound links
    /// are left as they are.
    /// </summary>
    private void UpdateClosedFileLinks(DocumentHistorySlice slice)
    {
      if (slice == null || _ClosedIdentifierCollection == null)
        return;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < count; i++)
      {
        ClosedFileLid lid = _ClosedIdentifierCollection[i];
        if(lid.HasBinding)
          continue;

        lid.Range = (SourceRange)slice.Transform(lid.Range);
      }
    }

    /// <summary>
    /// Reads through a buffer opened from disk. It returns an empty string when there is no source
    /// node or the file can't be opened.
    /// </summary>
    internal string GetText(SourceRange range)
    {
      if (_FileNode == null)
        return string.Empty;

      ITextBuffer buffer = OpenTextBuffer(_FileNode.Name);
      if (buffer == null)
        return string.Empty;

      return buffer.GetText(range);
    }

    /// <summary>
    /// Writes one range on disk through a single FileChange. Nothing happens without a source node
    /// or when the file can't be opened.
    /// </summary>
    internal void SetText(SourceRange range, string text)
    {
      if (_FileNode == null)
        return;

      ChangeFileOnDisk(_FileNode.Name, new SourceRange[] { range }, text);
    }

    /// <summary>
    /// Creates a general link with default propagation, no group, no affix and undoable false.
    /// </summary>
    public LinkedIdentifier Add(SourceRange range)
    {
      return Add(range, LinkType.General, Propagation.Default);
    }

    /// <summary>
    /// Nav fields are added with NavField propagation and no group or affix. Undoable defaults to
    /// false here.
    /// </summary>
    public LinkedIdentifier AddNavField(SourceRange range, LinkType type)
    {
      return Add(range, type, Propagation.NavField, null, null, true, false);
    }

    public LinkedIdentifier AddNavField(SourceRange range, LinkType type, bool undoable)
    {
      return Add(range, type, Propagation.NavField, null, null, true, undoable);
    }

    public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation)
    {      
      return Add(range, type, propagation, null, null, false, false);
    }

    /// <summary>
    /// These overloads all route to the private Add with isNavField false and undoable false unless
    /// it is given.
    /// </summary>
    public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation,
      LinkedIdentifierAffix affix)
    {
      return Add(range, type, propagation, null, affix);
    }

    public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup,
      LinkedIdentifierAffix affix)
    {
      return Add(range, type, propagation, propagationGroup, affix, false, false);
    }

    public LinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, string propagationGroup,
      LinkedIdentifierAffix affix, bool undoable)
    {
      return Add(range, type, propagation, propagationGroup, affix, false, undoable);
    }

    /// <summary>
    /// Uses the live list when one exists. Otherwise it takes the closed-link path, which still
    /// builds a live list if the document turns out to be open.
    /// </summary>
    public void InsertAffix()
    {
      if (_LinkedIdentifierList != null)
      {
        _LinkedIdentifierList.InsertAffix();
        return;
      }

      InsertAffixForClosedLids();
    }

    /// <summary>
    /// True when either form holds at least one link.
    /// </summary>
    public bool HasLinksOrClosedLinks()
    {
      bool hasLinks =
        _LinkedIdentifierList != null &&
        _LinkedIdentifierList.Count > 0;
      bool hasClosedLinks =
        _ClosedIdentifierCollection != null &&
        _ClosedIdentifierCollection.Count > 0;
      return hasLinks || hasClosedLinks;
    }

    /// <summary>
    /// Builds and caches the live list from the closed links when the document is open. It does
    /// nothing once a list is cached.
    /// </summary>
    public void Activate()
    {
      GetLinkedIdentifierList(this.FileNode);
    }

    /// <summary>
    /// Empties both forms, so RemoveStorageIfNeeded sees no closed links and drops this file from
    /// the parent.
    /// </summary>
    public void Clear()
    {
      if (_LinkedIdentifierList != null)
      {
        _LinkedIdentifierList.Clear();
        ClearLinkedIdentifiersList();
      }

      if (_ClosedIdentifierCollection != null)
      {
        _ClosedIdentifierCollection.Clear();
      }

      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// Null text is ignored. A live list takes the text directly; otherwise ChangeFile checks again
    /// for an open document before editing the file on disk.
    /// </summary>
    public void RecevePropagation(string propagationGroup, string linkText)
    {
      if (linkText == null)
        return;

      if (_LinkedIdentifierList != null)
      {        
        UpdateLinks(propagationGroup, linkText);
        return;
      }

      ChangeFile(propagationGroup, linkText);
    }

    /// <summary>
    /// Closed ranges are refreshed from the live list only when the document was saved, and the
    /// cache is dropped in either case.
    /// </summary>
    public void CloseDocument(bool saved)
    {
      if (saved)
        TransformToClosedLinks();
      ClearLinkedIdentifiersList();
    }

    /// <summary>
    /// Tracks edits only for this file's buffer, only while no live list is cached, and not while
    /// the parent is committing. Simple deletes, replaces and simple inserts are handled; other
    /// change types are ignored.
    /// </summary>
    public void ChangeTextBuffer(TextBufferChangedEventArgs ea)
    {
      if (ea.TextBuffer == null || string.Compare(ea.TextBuffer.FullName, _FileNode.Name, true) != 0)
        return;

      if (_LinkedIdentifierList != null)
        return;

      if (_Parent != null && _Parent.Commiting)
        return;

      if (ea.TextChangeType == TextChangeType.DeleteSimple)
      {
        HandleDeletion(ea);
        return;
      }

      if (ea.TextChangeType == TextChangeType.Replace)
      {
        HandleReplacement(ea);
        return;
      }

      if (ea.TextChangeType == TextChangeType.InsertSimple)
      {
        HandleInsertion(ea);
        return;
      }

    }

    /// <summary>
    /// When this file's buffer is removed and no live list exists, the closed links are unbound so
    /// they no longer refer to that buffer.
    /// </summary>
    public void RemoveTextBuffer(TextBufferRemovedEventArgs ea)
    {
      if (ea.TextBuffer == null || string.Compare(ea.TextBuffer.FullName, _FileNode.Name, true) != 0)
        return;

      if (_LinkedIdentifierList != null)
        return;

      UnbindClosedLinks();
    }

    /// <summary>
    /// Removes nav fields from both forms, walking backwards so that removals don't shift indexes
    /// still to be visited. A live list left empty is dropped from the cache, and the file is
    /// removed from the parent if no closed link remains.
    /// </summary>
    public void ClearNavFields()
    {
      if (_LinkedIdentifierList != null)
      {
        int count = _LinkedIdentifierList.Count;
        for (int i = count - 1; i >= 0; i--)
        {
          if (_LinkedIdentifierList[i].IsNavField)
          {
            _LinkedIdentifierList.Remove(_LinkedIdentifierList[i]);
          }
        }

        if(_LinkedIdentifierList != null &&_LinkedIdentifierList.Count == 0)
        {
          ClearLinkedIdentifiersList();
        }
      }


      if (_ClosedIdentifierCollection != null)
      {
        int count = _ClosedIdentifierCollection.Count;
        for (int i = count - 1; i >= 0; i--)
        {
          if(_ClosedIdentifierCollection[i].IsNavField)
          {
            _ClosedIdentifierCollection.RemoveAt(i);
          }
        }

        if (_ClosedIdentifierCollection.Count == 0)
        {
          _ClosedIdentifierCollection.Clear();
        }
      }

      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// Out-of-range indexes, including the -1 from IndexOf or FindLink, are ignored. A valid index
    /// removes one closed link and may remove this file's storage.
    /// </summary>
    public void RemoveClosedLink(int linkIndex)
    {
      if (_ClosedIdentifierCollection == null)
        return;

      if (linkIndex < 0 || linkIndex > _ClosedIdentifierCollection.Count - 1)
        return;

      _ClosedIdentifierCollection.RemoveAt(linkIndex);

      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// Links that are already disposing or disposed are ignored.
    /// </summary>
    public void RemoveClosedLink(ClosedFileLid lid)
    {
      if (_ClosedIdentifierCollection == null)
        return;

      if (lid.IsDisposing || lid.IsDisposed)
        return;

      int linkIndex = _ClosedIdentifierCollection.IndexOf(lid);
      RemoveClosedLink(linkIndex);
    }

    /// <summary>
    /// Maps a live link to the closed link at the same position. The live link itself is not
    /// removed here.
    /// </summary>
    public void RemoveLink(ILinkedIdentifier link)
    {
      RemoveClosedLink(FindLink(link));
    }

    /// <summary>
    /// Drops this file's storage when it counts as closed, however many links it still holds.
    /// </summary>
    public void RemoveIfClosed()
    {
      if (IsClosed())
      {
        RemoveStorage();
      }
    }

    /// <summary>
    /// Checks the live list first, then compares each closed link by reference.
    /// </summary>
    public bool Contains(ILinkedIdentifierInfo link)
    {
      if (_LinkedIdentifierList != null)
      {
        bool result = _LinkedIdentifierList.Contains(link);
        if (result)
          return result;
       }

      foreach (ILinkedIdentifierInfo currentLink in _ClosedIdentifierCollection)
      {
        if (currentLink == link)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Non-empty live results are returned as they are. Otherwise closed links lying fully inside
    /// the range are returned. With IntersectSelection, a link that starts inside the range and
    /// ends past it also matches.
    /// </summary>
    public ILinkedIdentifierInfo[] Find(SourceRange range, LinkedIdentifierFindOptions options)
    {
      bool findIntersectingRanges = (options & LinkedIdentifierFindOptions.IntersectSelection) == LinkedIdentifierFindOptions.IntersectSelection;

      if (_LinkedIdentifierList != null)
      {
        ILinkedIdentifierInfo[] links = _LinkedIdentifierList.Find(range, options);
        if (links != null && links.Length != 0)
        {
          return links;
        }
      }
      List<ILinkedIdentifierInfo> infos = new List<ILinkedIdentifierInfo>();

      foreach (ILinkedIdentifierInfo closedIdentifier in _ClosedIdentifierCollection)
      {
        SourceRange closedIdentifierRange = closedIdentifier.Range;
        if (range.Contains(closedIdentifierRange)
          || (findIntersectingRanges && range.IntersectsWith(closedIdentifierRange)))
          infos.Add(closedIdentifier);
      }

      return infos.ToArray();
    }

    public void BreakAllLinksInRange(SourceRange range)
    {
      BreakAllLinksInRange(range, LinkedIdentifierFindOptions.None);
    }

    /// <summary>
    /// An empty range does nothing. Otherwise the live list breaks its own links, and closed links
    /// inside the range are removed. With IntersectSelection, closed links that only overlap it are
    /// removed too. The loop runs from the back so that indexes stay valid.
    /// </summary>
    public void BreakAllLinksInRange(SourceRange range, LinkedIdentifierFindOptions options)
    {
      if (range.IsEmpty)
        return;

      if (_LinkedIdentifierList != null)
      {
        _LinkedIdentifierList.BreakLinksInRange(range, options);
      }

      bool allowIntersecting =
        (options & LinkedIdentifierFindOptions.IntersectSelection) == LinkedIdentifierFindOptions.IntersectSelection;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = count - 1; i >= 0; i--)
      {
        SourceRange closedRange = _ClosedIdentifierCollection[i].Range;
        if (range.Contains(closedRange)
          || (allowIntersecting && range.IntersectsWith(closedRange)))
        {
          ClosedFileLid lid = _ClosedIdentifierCollection[i];
          _ClosedIdentifierCollection.RemoveAt(i);
        }
      }

      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// Answers from the live list when one is cached, else from the closed collection. An empty
    /// array comes back only when neither exists.
    /// </summary>
    public ILinkedIdentifierInfo[] GetLinksInGroup(string groupName)
    {
      if (_LinkedIdentifierList != null)
      {
        return _LinkedIdentifierList.GetLinksInGroup(groupName);
      }

      if (_ClosedIdentifierCollection != null)
      {
        return _ClosedIdentifierCollection.GetLinksInGroup(groupName);
      }

      return new ILinkedIdentifierInfo[0];
    }

    /// <summary>
    /// Returns one form only: the live links when a list is cached, otherwise the closed ones,
    /// never both mixed.
    /// </summary>
    internal ILinkedIdentifierInfo[] GetAllLinks()
    {
      List<ILinkedIdentifierInfo> list = new List<ILinkedIdentifierInfo>();
      if (_LinkedIdentifierList != null)
      {
        foreach (LinkedIdentifier  lid in _LinkedIdentifierList)
          list.Add(lid);
      }
      else if (_ClosedIdentifierCollection != null)
      {
        foreach (ClosedFileLid lid in _ClosedIdentifierCollection)
          list.Add(lid);
      }

      return list.ToArray();
    }

    /// <summary>
    /// Always read from the closed collection, even while a live list holds newer positions that
    /// are copied back only by a saved close.
    /// </summary>
    public SourceRangeCollection Ranges
    {
      get
      {
        if (_ClosedIdentifierCollection == null)
          return null;

        return _ClosedIdentifierCollection.Ranges;
      }
    }

    /// <summary>
    /// Null whenever no live list is cached.
    /// </summary>
    public ILinkedIdentifierList LinkList
    {
      get { return _LinkedIdentifierList; }
    }
  }
}
