/*
 * Runs the shared steps of a refactoring that gives one assignment of a temporary variable its own
 * new variable, while subclasses supply the declaration, active assignment, paste range, new name
 * and inserted declaration. Initialize must run first: it captures the view, document and active
 * member, lets the subclass pick the declaration, computes a unique new name, and collects
 * references and assignment descriptions. Execute then defines the paste range, builds and filters
 * reference descriptions, clears existing linked identifiers on the declaration and rewrites the
 * code. Whether it succeeds or fails, it resets the fields at the end. ReferenceRanges runs the
 * same early steps without editing, to report which ranges would change.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
  public abstract class RefactorExecutor
  {
    protected TextView _ActiveView;
    protected TextDocument _ActiveDocument;
    protected LanguageElement _ActiveMember;
    protected BaseVariable _Declaration;
    protected string _NewVariableName;
    protected ILinkedIdentifierList _NewLinksList;
    protected SourceRange _PasteRange;
    protected ArrayList _References;
    protected ArrayList _ReferenceDescriptions;
    protected ArrayList _AssignmentDescriptions;
    protected AssignmentDescription _ActiveAssignment;
    /// <summary>
    /// True only after a successful Initialize found an active assignment; ClearFields resets it,
    /// so after Execute it is false until Initialize runs again.
    /// </summary>
    protected virtual bool GetAvailability()
    {
      return _ActiveAssignment != null;
    }

    protected abstract bool DefineDeclaration(LanguageElement element);
    protected abstract AssignmentDescription GetActiveAssignment();
    protected abstract void DefinePasteRange();
    protected abstract string ProcessDeclarationName(string oldName);
    protected abstract void   AddDeclaration(ArrayList ranges, out SourceRange nameRange, out bool firstAssignmentWasTransformed);
    
    public RefactorExecutor()
    {
    }

    /// <summary>
    /// This overload rejects a null, disposing or disposed view.
    /// </summary>
    public virtual bool Initialize(TextView textView, bool considerReassignments)
    {
      return Initialize(textView, false, considerReassignments);
    }
    
    public virtual bool Initialize(TextView textView, bool allowNullTextView, bool considerReassignments)
    {
      // Resetting first means an early false return leaves no references or assignments from a
      // previous run.
      ClearFields();
      
      if (CodeRush.Source == null)
        return false;

      _ActiveView = textView;
      
      // When a null view is allowed, the view is not checked at all, so a disposed view is also
      // accepted.
      if (!allowNullTextView)
      {
        if (_ActiveView == null || _ActiveView.IsDisposing || _ActiveView.IsDisposed)
          return false;
      }
      
      _ActiveDocument = CodeRush.Documents.ActiveTextDocument;

      if (_ActiveDocument == null || _ActiveDocument.IsDisposing || _ActiveDocument.IsDisposed)
        return false;

      _ActiveMember = InformationUtils.GetActiveMember(CodeRush.Source.CodeActive);

      if (_ActiveMember == null)
          return false;

      LanguageElement activeElement = CodeRush.Source.CodeActive;

      if (activeElement == null)
        return false;

      // The subclass sets _Declaration here; a false result stops initialisation before names or
      // references are computed.
      if (!DefineDeclaration(activeElement))
        return false;

      DefineNewVariableName(_ActiveMember);

      _References = InformationUtils.GetReferencesFromMember(_ActiveMember, _Declaration);
      // The reassignment flag is passed through unchanged to decide which assignments are
      // described.
      _AssignmentDescriptions = AssignmentQualifier.GetAssignmentDescriptions(_ActiveMember, _Declaration, _References, considerReassignments);
      _ActiveAssignment = GetActiveAssignment();

      return true;
    }

    void ClearFields()
    {
      _ActiveDocument = null;
      _ActiveView = null;
      _ActiveMember = null;
      _ActiveAssignment = null;
      _NewLinksList = null;
      _PasteRange = SourceRange.Empty;

      // Clear empties the list objects themselves, not only the fields, so any other holder of
      // these lists sees them empty.
      if (_References != null)
      {
        _References.Clear();
        _References = null;
      }

      if (_ReferenceDescriptions != null)
      {
        _ReferenceDescriptions.Clear();
        _ReferenceDescriptions = null;
      }

      if (_AssignmentDescriptions != null)
      {
        _AssignmentDescriptions.Clear();
        _AssignmentDescriptions = null;
      }
    }

    protected virtual void FilterReferenceDescriptions()
    {
      // Without an active assignment nothing is filtered, so every description keeps
      // MakeReplacement true as constructed.
      if (_ActiveAssignment == null)
        return;

      ReferenceFilter.Execute(_PasteRange, _Declaration, _AssignmentDescriptions, _ReferenceDescriptions, _ActiveAssignment.Assignment);
    }

    protected virtual void DefineReferenceDescriptions()
    {
      _ReferenceDescriptions = new ArrayList();

      if (_References == null || _References.Count == 0)
        return;

      // One description per reference, each given the current new name; during Execute the links
      // list is still null here, since MakeCodeChanges creates it later.
      for (int i = 0; i < _References.Count; i++)
        _ReferenceDescriptions.Add(new ReferenceDescription((LanguageElement)_References[i], _NewVariableName, _NewLinksList));
    }

    void DefineNewLinksList()
    {
      _NewLinksList = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
    }

    void DefineNewVariableName(LanguageElement scope)
    {
      // The subclass turns the old name into a candidate, which is then made unique within the
      // given scope.
      _NewVariableName = NameCollision.GetUniqueNameInsideScope(scope, ProcessDeclarationName(OldVariableName));
    }

    ArrayList GetReferenceRanges()
    {
      return GetReferenceRanges(true);
    }

    /// <summary>
    /// Only descriptions marked for replacement yield ranges. Binding lets a range follow edits
    /// made earlier in the document, so Execute binds while the preview path does not, as it edits
    /// nothing.
    /// </summary>
    ArrayList GetReferenceRanges(bool bindRanges)
    {
      ArrayList result = new ArrayList();
      if (_ReferenceDescriptions == null || _ReferenceDescriptions.Count == 0)
        return result;
      for (int i = 0; i < _ReferenceDescriptions.Count; i++)
      {
        ReferenceDescription reference = (ReferenceDescription)_ReferenceDescriptions[i];
        if (reference.MakeReplacement)
        {
          SourceRange range = reference.Reference.NameRange;
          if (bindRanges)
            range.BindToCode(_ActiveDocument);
          result.Add(range);
        }
      }
      return result;
    }

    ILinkedIdentifier GetTopLink(ILinkedIdentifierList list)
    {
      ILinkedIdentifier result = null;
      if (list == null)
        return result;

      foreach (object obj in list)
      {
        ILinkedIdentifier link = obj as ILinkedIdentifier;
        if (link != null)
        {
          // The link with the smallest start position wins; on equal starts the first one met is
          // kept.
          if (result == null || result.Range.Start > link.Range.Start)
            result = link;
        }
      }
      return result;
    }

    void SelectTopLink(ILinkedIdentifierList list)
    {
      ILinkedIdentifier topLink = GetTopLink(list);
      if (topLink == null || topLink.TextDocument == null || topLink.TextDocument.ActiveView == null)
        return;
      topLink.TextDocument.ActiveView.Selection.Set(topLink.Range);
    }

    void SetupLinks(ILinkedIdentifierList list, ArrayList ranges, string newLinkText)
    {
      if (list == null || ranges == null || ranges.Count == 0)
        return;
      for (int i = 0; i < ranges.Count; i++)
      {
        // Each range's text is replaced with the new name, and the range returned by SetText, not
        // the original, joins the linked list.
        SourceRange documentRange = list.TextDocument.SetText((SourceRange)ranges[i], newLinkText);
        list.Add(documentRange);
        if (((SourceRange)ranges[i]).IsBoundToCode)
          ((SourceRange)ranges[i]).RemoveBinding();
      }
      list.Invalidate();
    }

    protected virtual void MakeCodeChanges()
    {
      DefineNewLinksList();
      DefineNewVariableName(_ActiveMember);
      // Binding the member's range lets it track the inserted declaration and renamings, so
      // formatting covers the whole changed member.
      SourceRange range = _ActiveMember.Range;
      range.BindToCode(_ActiveDocument);

      try
      {
        ArrayList pasteRanges = GetReferenceRanges();
        SourceRange declarationName;
        bool firstAssignmentWasTransformed;
        AddDeclaration(pasteRanges, out declarationName, out firstAssignmentWasTransformed);
        if (firstAssignmentWasTransformed && pasteRanges.Count > 0)
        {
          // the first assignment does not change its position which we compare it with.
          // We have to avoid excess renamings here
          if (((SourceRange)pasteRanges[0]).IsBoundToCode)
            ((SourceRange)pasteRanges[0]).RemoveBinding();
          pasteRanges.RemoveAt(0);
        }
        // The new declaration's name is linked with the renamed references when the subclass
        // reported one.
        if (!declarationName.IsEmpty)
          pasteRanges.Add(declarationName);
        SetupLinks(_NewLinksList, pasteRanges, _NewVariableName);
      }
      finally
      {
        // Formatting, unbinding and selecting the first link run even if an edit step throws.
        _ActiveDocument.Format(range);
        range.RemoveBinding();
        SelectTopLink(_NewLinksList);
      }
    }

    void RepleaceOldLinks()
    {
      if (_Declaration == null)
        return;

      // Only the list of the first link found over the declaration is cleared.
      ILinkedIdentifier[] links = CodeRush.LinkedIdentifiers.Find(_ActiveDocument, _Declaration.Range);

      if (links == null || links.Length == 0)
          return;

      links[0].List.Clear();

      if (_ActiveMember != null && _ActiveView != null)
          _ActiveView.Invalidate();
    }

    public virtual void Execute()
    {
      try
      {
        DefinePasteRange();
        // Paste range is empty if caret isn't inside active declaration.
        // No reference corrections are needed in such case.
        if (_PasteRange.IsEmpty)
          return;

        DefineReferenceDescriptions();
        FilterReferenceDescriptions();
        RepleaceOldLinks();
        MakeCodeChanges();
      }
      finally
      {
        // Fields are reset after every run, so a new Initialize is needed before the next Execute.
        ClearFields();
      }
    }

    protected virtual string OldVariableName
    {
      get
      {
        if (_Declaration == null)
          return string.Empty;
        return _Declaration.Name;
      }
    }

    public TextView ActiveView
    {
      get
      {
        return _ActiveView;
      }
    }

    public TextDocument ActiveDocument
    {
      get
      {
        return _ActiveDocument;
      }
    }
    
    public bool IsAvailable
    {
      get
      {
        return GetAvailability();
      }
    }

    public ArrayList ReferenceRanges
    {
      get
      {
        // Reading this property also redefines the paste range and rebuilds the reference
        // descriptions, replacing those from any earlier read.
        DefinePasteRange();
        // Paste range is empty if caret isn't inside active declaration.
        // No reference corrections are needed in such case.
        if (_PasteRange.IsEmpty)
          return new ArrayList();
        DefineReferenceDescriptions();
        FilterReferenceDescriptions();
        return GetReferenceRanges(false);
      }
    }

  }
}
