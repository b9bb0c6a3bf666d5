/*
 * Holds an editable copy of a span of source text together with where that span sits in the open
 * file, so the copy can be changed and written back. The constructor saves the original text and
 * range, copies linked identifiers from that range into the buffer as links, and creates two edit
 * points in the file's text buffer that follow the paste range. ChangeInCode writes the buffer's
 * text over the paste range, or over the saved range on a final paste, breaking links in the
 * target first and restoring them afterwards. SaveReferences and RestoreState let callers take a
 * snapshot of the references and later roll the text and references back to it.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.ZenmeRix;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Parser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_ReorderParams
{
  //==============================================================
  public class CodeRange : SmartTextBuffer
  {
    //------------------------------------------------------------
    public CodeRange(CodeEditor parent, string text, SourceRange textRange)
      : this(parent, text, textRange, true)
    {
    }
    //------------------------------------------------------------
    public CodeRange(CodeEditor parent, string text, SourceRange textRange, bool useLinksDefinition)
      : base(text)
    {
      _CodeEditor = parent;

      // Both ranges are rebuilt from coordinates, so the saved range and the paste range are
      // separate values, independent of textRange and of each other.
      _SaveTextRange = new SourceRange(textRange.Start.Line, textRange.Start.Offset, textRange.End.Line, textRange.End.Offset);
      _PasteRange    = new SourceRange(textRange.Start.Line, textRange.Start.Offset, textRange.End.Line, textRange.End.Offset);
      // The text is captured at construction, before any edit, and RestoreText and
      // DisplayCodeChanges compare against or return to it.
      _SaveText      = Text;

      _CodeDiffVisualizer = new CodeDiffVisualizer();
      _NeedToFormat = false;

      if (useLinksDefinition == true)
        DefineLinks();
      
      // The points are created from the paste range only after links are defined; if the range is
      // empty or there is no file node, both points stay null and PasteRange resolves to Empty.
      CreatePastePoints(_PasteRange);
    }
    //------------------------------------------------------------
    private void CreatePastePoints(SourceRange range)
    {
      _PasteStartPoint = null;
      _PasteEndPoint = null;

      if (range.IsEmpty == true)
        return;

      if (_CodeEditor.FileNode != null)
      {
        ITextBuffer fileTextBuffer = CodeRush.TextBuffers.Open(((PathElement)_CodeEditor.FileNode).FilePath);
        _PasteStartPoint = fileTextBuffer.NewEditPoint(range.Start.Line, range.Start.Offset);
        _PasteEndPoint = fileTextBuffer.NewEditPoint(range.End.Line, range.End.Offset);

        // The start point is created non-pushable and the end point pushable; FixRangeBorders and
        // UnFixRangeBorders later change only the end point's flag.
        _PasteStartPoint.IsPushable = false;
        _PasteEndPoint.IsPushable = true;
      }
    }
    //------------------------------------------------------------
    private bool PasteRangeIsEqualToPastePoints()
    {
      // Compares line and offset of both ends, so it must only be called when both edit points are
      // non-null.
      return _PasteRange.Start.Line == _PasteStartPoint.Line     && 
             _PasteRange.Start.Offset == _PasteStartPoint.Offset && 
             _PasteRange.End.Line == _PasteEndPoint.Line         &&
             _PasteRange.End.Offset == _PasteEndPoint.Offset;
    }
    //------------------------------------------------------------
    private bool PasteRangeIsValid()
    {
      // An empty range or a missing point counts as invalid, which makes the PasteRange getter
      // rebuild the range from the points.
      if ((_PasteRange == SourceRange.Empty) ||
          (_PasteStartPoint == null)         ||
          (_PasteEndPoint == null))
        return false;

      return PasteRangeIsEqualToPastePoints();
    }
    //------------------------------------------------------------
    private void RefreshPasteRange()
    {
      if ((_PasteStartPoint == null) || (_PasteEndPoint == null))
        _PasteRange = SourceRange.Empty;
      else
        _PasteRange = new SourceRange(_PasteStartPoint.SourcePoint, _PasteEndPoint.SourcePoint);
    }
    //------------------------------------------------------------
    private void RefreshPastePoints()
    {
      // PasteRangeIsEqualToPastePoints reads both edit points, so it is only reached when they
      // exist.
      if ((_PasteStartPoint == null) || (_PasteEndPoint == null))
        return;

      if (PasteRangeIsEqualToPastePoints())
        return;

      // Setting PasteRange to Empty drops both points, so later reads keep returning Empty rather
      // than being rebuilt from stale points.
      if (_PasteRange == SourceRange.Empty)
      {
        _PasteStartPoint = null;
        _PasteEndPoint = null;
      }
      else
      {
        _PasteStartPoint.Move(_PasteRange.Start);
        _PasteEndPoint.Move(_PasteRange.End);
      }
    }
    //------------------------------------------------------------
    private void DefineLinks()
    { 
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      // Only identifiers inside the saved range are found; navigation fields are skipped, and each
      // kept range is made relative to the saved range's start before it is turned into a link in
      // this buffer.
      IList linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(document, _SaveTextRange);
      foreach(ILinkedIdentifier linkedIdentifier in linkedIdentifiers)
      {
        if (linkedIdentifier.IsNavField == false)
        {
          SourceRange linkRange = linkedIdentifier.Range.ExtractFromDocument(_SaveTextRange.Start);
          CreateLink(linkRange.Start, linkRange.End, linkedIdentifier.List);
        }
      }
    }
    //------------------------------------------------------------
    private void RemoveLinksFromDocument(SourceRange range)
    {
      if (range == SourceRange.Empty)
        return;

      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      // Links in the target range are broken before its text is overwritten;
      // RestoreLinksToDocument then re-creates them from this buffer's link references.
      CodeRush.LinkedIdentifiers.BreakAllLinksInRange(document, range);
    }
    //------------------------------------------------------------
    private void RestoreLinksToDocument(SourcePoint fromPoint, LinkRestoreMode linkRestoreMode)
    {
      if (fromPoint.IsEmpty)
        return;

      for (int i = 0; i < TextReferences.Count; i++)
      {
        LinkReference link = TextReferences[i] as LinkReference;
        if (link != null)
        {
          // Each link range is mapped back to document coordinates relative to fromPoint; with
          // LinkRestoreMode.None the mapping is computed but nothing is applied.
          SourceRange linkRange = link.Range.RestoreToDocument(fromPoint);

          if (linkRestoreMode == LinkRestoreMode.ChangeLinks)
          {
            // ChangeLinks hands the link to the editor, while RefreshLinks only appends the mapped
            // range to the link's own list.
            _CodeEditor.RestoreLink(link, fromPoint);
          }
           else if (linkRestoreMode == LinkRestoreMode.RefreshLinks)
          {
            link.List.Add(linkRange);
          }
        }
      }
    }
    //------------------------------------------------------------
    private void ClearLinks(ArrayList references)
    {
      for (int i = 0; i < references.Count; i++)
      {
        // Only LinkReference entries have their fields cleared; other reference types are just
        // dropped when the list is cleared.
        if (references[i] is LinkReference)
          (references[i] as LinkReference).ClearFields();
      }
    }
    //------------------------------------------------------------
    private void ClearReferences(ArrayList references) 
    {
      // Null is allowed because the two saved lists stay null until SaveReferences is first
      // called.
      if (references == null)
        return;

      ClearLinks(references);
      references.Clear();
    }
    //------------------------------------------------------------
    private void FormatPasteRange()
    {
      // Reads the PasteRange property, so the range may be rebuilt from the edit points before it
      // is formatted.
      FormatPasteRange(PasteRange);
    }
    //------------------------------------------------------------
    private void FormatPasteRange(SourceRange pasteRange)
    {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      // Formatting needs both the NeedToFormat flag and a non-empty range.
      if (_NeedToFormat == true)
        if (pasteRange.IsEmpty == false)
          document.Format(pasteRange);
    }
    //------------------------------------------------------------
    public void BindToCode()
    {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      // Binding is applied only once; RemoveBinding likewise acts only while the range is bound.
      if (_SaveTextRange.IsBoundToCode == false)
        _SaveTextRange.BindToCode(document);
    }
    //------------------------------------------------------------
    public void RemoveBinding()
    {
      if (_SaveTextRange.IsBoundToCode == true)
        _SaveTextRange.RemoveBinding();
    }
    //------------------------------------------------------------
    public void ChangeInCode()
    {
      ChangeInCode(false, LinkRestoreMode.None);
    }
    //------------------------------------------------------------
    public void ChangeInCode(LinkRestoreMode linkRestoreMode)
    {
      ChangeInCode(false, linkRestoreMode);
    }
    //------------------------------------------------------------
    public void ChangeInCode(bool isFinalPaste, LinkRestoreMode linkRestoreMode)
    {
      TextDocument document = _CodeEditor.TextDocument;
      if (document == null)
        return;

      // A final paste overwrites the originally saved range; any other call writes over the
      // current paste range as tracked by the edit points.
      SourceRange rangeToChange = isFinalPaste ? _SaveTextRange : PasteRange;
      if (rangeToChange.IsEmpty == true)
        return;

      RemoveLinksFromDocument(rangeToChange);
      SourceRange resultPasteRange = SourceRange.Empty;
      // If SetText throws, resultPasteRange stays Empty, so the formatting in the finally block
      // does nothing and the exception propagates.
      try
      {
        resultPasteRange = document.SetText(rangeToChange, this.Text);
        // Links are restored from the start of the range the new text actually occupies, which can
        // differ in length from the range it replaced.
        RestoreLinksToDocument(resultPasteRange.Start, linkRestoreMode);
      }
      finally
      {
        FormatPasteRange(resultPasteRange);
      }
    }
    //------------------------------------------------------------
    public void RefreshLinksInDocument(SourceRange range)
    {
      // Unlike ChangeInCode, this and ChangeLinksInDocument leave the document text alone and only
      // re-create the links in the given range.
      if (range == SourceRange.Empty)
        return;

      RemoveLinksFromDocument(range);
      RestoreLinksToDocument(range.Start, LinkRestoreMode.RefreshLinks);
    }
    //------------------------------------------------------------
    public void ChangeLinksInDocument(SourceRange range)
    {
      if (range == SourceRange.Empty)
        return;

      RemoveLinksFromDocument(range);
      RestoreLinksToDocument(range.Start, LinkRestoreMode.ChangeLinks);
    }
    //------------------------------------------------------------
    public void DisplayCodeChanges(int[] forbiddedLines)
    {
      // The visualizer is given the current paste range and the text saved at construction.
      _CodeDiffVisualizer.Show(_CodeEditor.TextView, PasteRange, _SaveText, forbiddedLines);
    }
    //------------------------------------------------------------
    public void ClearCodeChanges() 
    {
      _CodeDiffVisualizer.Hide(true);
    }
    //------------------------------------------------------------
    public void ClearFields()
    {
      ClearReferences(TextReferences);
      ClearReferences(_SaveReferences);
      ClearReferences(_SaveReferencesAddreses);
    }
    //------------------------------------------------------------
    public void RemoveEmptyLine(int line)
    {
      int lineCount = CodeRush.StrUtil.CountLines(Text);
      // Lines are zero-based, so for text of three lines only 0, 1 and 2 are accepted.
      if (line < 0 || line > lineCount - 1)
        return;

      string lineText = CodeRush.StrUtil.GetLineText( Text, line );
      // A line that is null or has no characters at all is left in place; only a line made
      // entirely of whitespace, such as "  \t", is removed.
      if (lineText != null && lineText != string.Empty)
      {
        lineText = lineText.Trim();
        if (lineText != string.Empty)
          return;

        int startIndex = CodeRush.StrUtil.GetLineStartIndex(Text, line);
        int endIndex = CodeRush.StrUtil.GetLineEndIndex(Text, line);
        // SetText is called with an inclusive end index here and in the trim methods.
        SetText(startIndex, endIndex, string.Empty);
      }
    }
    //------------------------------------------------------------
    public void FixRangeBorders()
    {
      if (_PasteEndPoint != null)
        _PasteEndPoint.IsPushable = false;
    }
    //------------------------------------------------------------
    public void UnFixRangeBorders()
    {
      if (_PasteEndPoint != null)
        _PasteEndPoint.IsPushable = true;
    }
    //------------------------------------------------------------
    public void SaveReferences()
    {
      // The first list keeps the reference objects themselves, while the second holds clones of
      // their current state at the same indexes.
      _SaveReferencesAddreses = new ArrayList();
      for (int i = 0; i < TextReferences.Count; i++)
        _SaveReferencesAddreses.Add(TextReferences[i]);

      _SaveReferences = CloneReferences(TextReferences);
    }
    //------------------------------------------------------------
    public void RestoreReferences() 
    {
      // TextReferences is emptied even when nothing was saved, so calling this before
      // SaveReferences leaves the buffer with no references.
      ClearReferences(TextReferences);
      if (_SaveReferencesAddreses == null || _SaveReferences == null )
        return;

      for (int i = 0; i < _SaveReferencesAddreses.Count; i++)
      {
        TextReference originalReference = (TextReference)_SaveReferencesAddreses[i];
        // Properties are copied back onto the original objects, not onto the clones, so any holder
        // of those objects sees the restored state; this depends on both lists having the same
        // length and order.
        originalReference.CopyProperties((TextReference)_SaveReferences[i]);
        TextReferences.Add(originalReference);
      }
    }
    //------------------------------------------------------------
    private void RestoreText() 
    {
      bool prevHandleTextChanges = _HandleTextChanges;
      // Change handling is switched off while the text is replaced, and its earlier value is put
      // back afterwards rather than being forced to true.
      _HandleTextChanges = false;

      Text = _SaveText;

      _HandleTextChanges = prevHandleTextChanges;
    }
    //------------------------------------------------------------
    public void RestoreState() 
    {
      RestoreText();
      // References are restored after the text, so the saved references are laid over the original
      // text.
      RestoreReferences();
    }
    //------------------------------------------------------------
    public string GetTextTerminatorString()
    {
      LineTerminator terminator = CodeRush.StrUtil.GuessLineTerminator(Text);
      string lineTerminator = CodeRush.StrUtil.GetLineTerminatorText(terminator);

      // Falls back to "\r\n" when no terminator is found or the text does not end with the guessed
      // one; for "a\nb" the result is "\r\n", not "\n".
      if (lineTerminator == null || lineTerminator.Length == 0 || Text.EndsWith(lineTerminator) == false)
        lineTerminator = "\r\n";

      return lineTerminator;
    }
    //------------------------------------------------------------
    public char[] GetWhiteSpaceChars()
    {
      string lineTerminator = GetTextTerminatorString();

      // For a "\r\n" terminator the result has four characters: '\r', '\n', space and tab.
      char[] result = new char[lineTerminator.Length + 2];
      for (int i = 0; i < lineTerminator.Length; i++)
        result[i] = lineTerminator[i];
      result[lineTerminator.Length] = (char)' ';
      result[lineTerminator.Length + 1] = (char)'\t';

      return result;
    }
    //------------------------------------------------------------
    public void TrimLeadingWhiteSpaces()
    {
      int whitespaceCharsCount = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(Text);
      if (whitespaceCharsCount == 0)
        return;

      // With three leading whitespace characters, indices 0 through 2 are removed.
      SetText(0, whitespaceCharsCount - 1, string.Empty);
    }
    //------------------------------------------------------------
    public void TrimEndWhiteSpaces()
    {
      char[] whiteSpaceChars = this.GetWhiteSpaceChars();

      string trimmedText = Text.TrimEnd(whiteSpaceChars);
      // For "x  \r\n" with a "\r\n" terminator, TrimEnd leaves "x", so four characters are counted
      // and indices 1 through 4 are removed.
      int trimmedCharCount = Text.Length - trimmedText.Length;
      if (trimmedCharCount > 0)
        SetText(Text.Length - trimmedCharCount, Text.Length - 1, string.Empty);
    }

    //------------------------------------------------------------
    public CodeEditor CodeEditor 
    {
      get { return _CodeEditor; } 
    }
    //------------------------------------------------------------
    public string SaveText 
    {
      get { return _SaveText; }
    }
    //------------------------------------------------------------
    public SourceRange SaveTextRange
    {
      get { return _SaveTextRange; }
    }
    //------------------------------------------------------------
    public SourceRange PasteRange
    {
      get
      {
        // An invalid cached range is rebuilt from the edit points, so reads follow edits made
        // elsewhere in the file.
        if (PasteRangeIsValid() == false)
          RefreshPasteRange();

        return _PasteRange;
      }

      set 
      {
        // Assigning the current value does not move the points; any other value moves them, or
        // drops them when the value is Empty.
        if (_PasteRange == value)
          return;

        _PasteRange = value;
        RefreshPastePoints();
      }
    }
    //------------------------------------------------------------
    public bool NeedToFormat
    {
      get { return _NeedToFormat; }
      set { _NeedToFormat = value; }
    }

    //------------------------------------------------------------
    private CodeEditor   _CodeEditor;

    /// <summary>
    /// Cached copy of the range that the two edit points below track; the PasteRange getter keeps
    /// it in step with them.
    /// </summary>
    private SourceRange       _PasteRange;
    private ITextEditPoint _PasteStartPoint;
    private ITextEditPoint _PasteEndPoint;

    private bool          _NeedToFormat;
    private string        _SaveText;
    private SourceRange   _SaveTextRange;
    private ArrayList     _SaveReferences;
    /// <summary>
    /// Holds the same reference objects that TextReferences held when SaveReferences ran, matched
    /// by index with the clones in _SaveReferences.
    /// </summary>
    private ArrayList     _SaveReferencesAddreses;

    private CodeDiffVisualizer _CodeDiffVisualizer;
    //------------------------------------------------------------
  }
}
