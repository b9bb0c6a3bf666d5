/*
 * Keeps an ordered list of code ranges for one source file and drives them through binding, change
 * and link-restore passes; a separate comparer orders ranges by the start of their saved text
 * range. CodeEditor finds the file node by path, first through the project and then through the
 * open document, and creates ranges from text read there. Linked identifiers are rebuilt through a
 * map from each original link list to a fresh list: RestoreLink fills that map, and
 * RestoreFreeLinks moves links still left in the old lists into their new ones. ClearFields drops
 * the range list, so range methods need a new list assigned through CodeRanges afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_ReorderParams {
  /// <summary>
  /// Sorts CodeRange objects by SaveTextRange.Start, ascending. Two nulls, or any object that is
  /// not a CodeRange, compare as equal.
  /// </summary>
  public class CodeRangeComparer : IComparer {

    public int Compare(object x, object y) {
      CodeRange cx = x as CodeRange;
      CodeRange cy = y as CodeRange;
      if (cx == null && cy == null)
        return 0;
      else if (cx != null && cy != null) {
        if (cx.SaveTextRange.Start < cy.SaveTextRange.Start)
          return -1;
        else if (cx.SaveTextRange.Start == cy.SaveTextRange.Start)
          return 0;
        else if (cx.SaveTextRange.Start > cy.SaveTextRange.Start)
          return 1;
      }
      // Reached when exactly one side is null, so that item ranks equal to the range rather than
      // first or last.
      return 0;
    }
  }
  public class CodeEditor {
    private MethodChanger _Changer;
    /// <summary>
    /// Holds CodeRange items in the order they were added; ClearFields sets it to null.
    /// </summary>
    private ArrayList _CodeRanges;
    private string _ActiveLanguage;
    private string _Path;
    /// <summary>
    /// Searched for the file at _Path before the open documents are tried.
    /// </summary>
    private ProjectElement _Project;

    public CodeEditor(MethodChanger changer, string activeLanguage, ProjectElement project, string filePath) {
      _Changer = changer;
      _LinkLists = new Hashtable();
      _ActiveLanguage = activeLanguage;
      _Project = project;
      _Path = filePath;
      _CodeRanges = new ArrayList();
    }
    #region LinkedIdentifier methods
    /// <summary>
    /// Maps each original ILinkedIdentifierList to the replacement list that RestoreLink creates
    /// for it.
    /// </summary>
    private Hashtable _LinkLists;
    private void ClearLinkInformation() {
      _LinkLists.Clear();
    }

    /// <summary>
    /// Copies the range of every linked identifier from oldList to newList. The finally clears
    /// oldList even if an Add throws partway through.
    /// </summary>
    private void MoveLinks(ILinkedIdentifierList oldList, ILinkedIdentifierList newList) {
      if (oldList == null || newList == null)
        return;
      try {
        foreach (object obj in oldList) {
          ILinkedIdentifier link = obj as ILinkedIdentifier;
          if (link == null)
            continue;
          newList.Add(link.Range);
        }
      } finally {
        oldList.Clear();
      }
    }

    /// <summary>
    /// Moves the links still held in each original list into its mapped replacement, skipping
    /// entries whose key or value is not a list.
    /// </summary>
    private void RestoreFreeLinks() {
      if (_LinkLists == null || _LinkLists.Count == 0)
        return;
      IDictionaryEnumerator e = _LinkLists.GetEnumerator();
      while (e.MoveNext()) {
        DictionaryEntry entry = (DictionaryEntry)e.Current;
        ILinkedIdentifierList oldList = entry.Key as ILinkedIdentifierList;
        ILinkedIdentifierList newList = entry.Value as ILinkedIdentifierList;
        if (oldList == null || newList == null)
          continue;
        MoveLinks(oldList, newList);
      }
    }
    #endregion

    /// <summary>
    /// Falls back to the parsed file of the open text document, and returns null when no such
    /// document is open.
    /// </summary>
    private SourceFile TryGetFileNodeFromDocument(string path) {
      if (string.IsNullOrEmpty(path))
        return null;

      TextDocument textDocument = CodeRush.Documents.Get(_Path) as TextDocument;
      if (textDocument == null)
        return null;
      else
        return textDocument.FileNode as SourceFile;
    }

    public void SaveReferences() {
      for (int i = 0; i < _CodeRanges.Count; i++) {
        ((CodeRange)_CodeRanges[i]).SaveReferences();
      }
    }

    public void RestoreState() {
      for (int i = 0; i < _CodeRanges.Count; i++) {
        ((CodeRange)_CodeRanges[i]).RestoreState();
      }
    }

    public void RestoreInitialLinks() {
      RestoreInitialLinks(LinkRestoreMode.ChangeLinks);
    }

    /// <summary>
    /// The link map is cleared first, so the free-link move at the end only sees lists mapped
    /// during this pass. ChangeLinks re-creates and RefreshLinks refreshes each range's links at
    /// its saved text range; any other mode touches no range.
    /// </summary>
    public void RestoreInitialLinks(LinkRestoreMode linkRestoreMode) {
      ClearLinkInformation();

      for (int i = 0; i < _CodeRanges.Count; i++) {
        CodeRange codeRange = (CodeRange)_CodeRanges[i];
        if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
          codeRange.ChangeLinksInDocument(codeRange.SaveTextRange);
        else if (linkRestoreMode == LinkRestoreMode.RefreshLinks)
          codeRange.RefreshLinksInDocument(codeRange.SaveTextRange);
      }
      if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
        RestoreFreeLinks();
    }

    /// <summary>
    /// Returns null for a null argument and for a list that was never mapped.
    /// </summary>
    public ILinkedIdentifierList GetNewLinkList(ILinkedIdentifierList oldList) {
      if (oldList == null || _LinkLists == null)
        return null;

      if (!_LinkLists.ContainsKey(oldList))
        return null;

      return _LinkLists[oldList] as ILinkedIdentifierList;
    }

    /// <summary>
    /// Adds the link's range, restored relative to fromPoint, to the replacement for the link's
    /// original list. The first time a list is seen, its replacement is created with its first
    /// reference as the main one. A link with no list or an empty range is ignored.
    /// </summary>
    public void RestoreLink(LinkReference link, SourcePoint fromPoint) {
      if (link == null || link.List == null || link.Range == SourceRange.Empty)
        return;

      ILinkedIdentifierList oldList = link.List;
      if (!_LinkLists.ContainsKey(oldList)) {
        ILinkedIdentifierList newList = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
        newList.Options = LinkedIdentifierListOptions.FirstReferenceIsMainReference;
        _LinkLists.Add(oldList, newList);
      }

      ILinkedIdentifierList parentList = _LinkLists[oldList] as ILinkedIdentifierList;
      if (parentList == null)
        return;

      SourceRange range = link.Range.RestoreToDocument(fromPoint);
      parentList.Add(range);
    }

    /// <summary>
    /// Bindings are made before any range changes code, and the finally removes them even if a
    /// change throws. Only ChangeLinks then moves the remaining free links.
    /// </summary>
    public void ChangeInCode(bool isFinalChange, LinkRestoreMode linkRestoreMode) {
      MakeCodeRangeBindings();
      try {
        for (int i = 0; i < _CodeRanges.Count; i++) {
          ((CodeRange)_CodeRanges[i]).ChangeInCode(isFinalChange, linkRestoreMode);
        }
        if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
          RestoreFreeLinks();
      } finally {
        RemoveCodeRangeBindings();
      }
    }

    public void MakeCodeRangeBindings() {
      for (int i = 0; i < _CodeRanges.Count; i++) {
        ((CodeRange)_CodeRanges[i]).BindToCode();
      }
    }

    public void RemoveCodeRangeBindings() {
      for (int i = 0; i < _CodeRanges.Count; i++) {
        ((CodeRange)_CodeRanges[i]).RemoveBinding();
      }
    }

    /// <summary>
    /// Each range clears its own fields before the list is dropped; the link map is cleared even if
    /// one of those calls throws.
    /// </summary>
    public void ClearFields() {
      try {
        for (int i = 0; i < _CodeRanges.Count; i++) {
          ((CodeRange)_CodeRanges[i]).ClearFields();
        }
        _CodeRanges.Clear();
        _CodeRanges = null;
      } finally {
        ClearLinkInformation();
      }
    }

    public void AddCodeRange(CodeRange codeRange) {

      if (codeRange == null)
        return;

      _CodeRanges.Add(codeRange);
    }

    public CodeRange CreateCodeRange(SourceRange textRange) {
      return CreateCodeRange(textRange, true);
    }

    /// <summary>
    /// An empty range returns null and adds nothing. Otherwise the range's current text is read
    /// from the document, stored in the new CodeRange and appended to the list.
    /// </summary>
    public CodeRange CreateCodeRange(SourceRange textRange, bool useLinkDefinition) {
      if (textRange == SourceRange.Empty)
        return null;

      string s = RefactorUtils.GetText(TextDocument, FileNode, textRange);
      CodeRange codeRange = new CodeRange(this, s, textRange, useLinkDefinition);
      
      AddCodeRange(codeRange);
      return codeRange;
    }

    /// <summary>
    /// Compares by reference and returns the position of the range, or -1 when it is absent.
    /// </summary>
    public int FindCodeRange(CodeRange codeRange) {
      for (int i = 0; i < _CodeRanges.Count; i++) {
        if (codeRange == _CodeRanges[i]) 
          return i;
      }
      return -1;
    }

    public MethodChanger Changer {
      get { return _Changer; }
    }

    public bool UseLinkTags {
      // False when there is no changer.
      get { return _Changer != null && _Changer.UseLinkTags; }
    }

    public string ActiveLanguage {
      get { return _ActiveLanguage; }
    }

    /// <summary>
    /// Returns null for an empty path. A disk file found through the project takes priority over
    /// the open document.
    /// </summary>
    public SourceFile FileNode {
      get {
        if (CodeRush.StrUtil.IsNullOrEmpty(_Path))
          return null;
        SourceFile file = null;
        if (_Project != null)
          file = _Project.FindDiskFile(_Path);
        if (file == null) 
          return TryGetFileNodeFromDocument(_Path);
        else
          return file;
      }
    }

    public TextDocument TextDocument {
      get {
        SourceFile file = FileNode;
        if (file == null)
          return null;
        else
          return file.Document as TextDocument;
      }
    }

    public TextView TextView {
      get {
        TextDocument document = TextDocument;
        return document == null ? null : document.FirstView;
      }
    }

    public ArrayList CodeRanges {
      get { return _CodeRanges; }
      // Assigning the list already held does nothing; a different list replaces the current one
      // without clearing it.
      set {
        if (_CodeRanges == value)
          return;
        _CodeRanges = value;
      }
    }

    public Hashtable LinkLists {
      get { return _LinkLists; }
    }
  }
}
