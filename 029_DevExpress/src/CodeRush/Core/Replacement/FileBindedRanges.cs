/*
 * Collects two lists of ranges for one file's text buffer: ranges to reformat and ranges to turn
 * into linked identifiers. Each range is wrapped in a BindedRange together with the buffer, and
 * Format and AddMultiLinks later read each wrapper's Range. Format sorts its list first and widens
 * multi-line ranges to whole lines. The FormatRanges and LinkRanges properties copy the ranges out
 * as new arrays, or return null when a list is empty.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.CodeRush.Core.Replacement {
  public class FileBindedRanges {
    private ArrayList _FormatRanges;
    private ArrayList _LinkRanges;
    private ITextBuffer _Buffer;

    /// <summary>
    /// The file must exist on disk. A buffer already loaded for the path is reused; otherwise the
    /// file is opened into a new one.
    /// </summary>
    public FileBindedRanges(string path){
      if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)){
        throw new ArgumentException("file path should be assigned", "path");
      }
      _FormatRanges = new ArrayList();
      _LinkRanges = new ArrayList();
      _Buffer = CodeRush.TextBuffers[path];
      if (_Buffer == null){
        _Buffer = CodeRush.TextBuffers.Open(path);
      }
    }

    /// <summary>
    /// Empty ranges are dropped silently. Duplicates are not checked, so adding the same range
    /// twice stores it twice.
    /// </summary>
    private void AddRange(ArrayList array, SourceRange range){
      if (array == null || range.IsEmpty || _Buffer == null){
        return;
      }
      array.Add(new BindedRange(_Buffer, range));
    }

    /// <summary>
    /// Returns null rather than an empty array when the list holds nothing, so callers such as
    /// ToFileSourceRangeCollection test for null.
    /// </summary>
    private SourceRange[] ArrayToSourceRanges(ArrayList array){
      if (array == null || array.Count == 0){
        return null;
      }
      ArrayList rangeArr = new ArrayList();
      for (int i = 0; i < array.Count; i++){
        rangeArr.Add(((BindedRange)array[i]).Range);
      }
      return (SourceRange[])rangeArr.ToArray(typeof(SourceRange));
    }

    private SourceRange GetFormatRange(SourceRange range){
      if (range.LineCount <= 1){
        return range;
      }
      string lastLineText = _Buffer.GetLine(range.End.Line);
      int columnNumber = lastLineText.Length + 1;
      return new SourceRange(range.Start.Line, 1, range.End.Line, columnNumber);      
    }

    public void AddFormatRanges(SourceRangeCollection ranges){
      if (ranges == null){
        return;
      }
      foreach (SourceRange range in ranges){
        AddFormatRange(range);
      }
    }
    public void AddFormatRanges(SourceRange[] ranges){
      if (ranges == null){
        return;
      }
      foreach (SourceRange range in ranges){
        AddFormatRange(range);
      }
    }
    public void AddFormatRange(SourceRange range){
      AddRange(_FormatRanges, range);
    }
    public void AddLinkRanges(SourceRangeCollection ranges){
      if (ranges == null){
        return;
      }
      foreach (SourceRange range in ranges){
        AddLinkRange(range);
      }
    }
    public void AddLinkRanges(SourceRange[] ranges){
      if (ranges == null){
        return;
      }
      foreach (SourceRange range in ranges){
        AddLinkRange(range);
      }
    }
    public void AddLinkRange(SourceRange range){
      AddRange(_LinkRanges, range);
    }

    public void Format(){
      if (_Buffer == null || _FormatRanges == null || _FormatRanges.Count == 0){
        return;
      }
      // Sorting by start and then end makes the ranges get formatted in file order.
      _FormatRanges.Sort(new BindedRangesSorter());
      for (int i = 0; i < _FormatRanges.Count; i++){
        BindedRange bindedRange = (BindedRange)_FormatRanges[i];
        SourceRange formatRange = GetFormatRange(bindedRange.Range);
        // A range that collapses to a single point has nothing to format and is skipped.
        if (!formatRange.IsPoint){
          _Buffer.Format(formatRange);
        }
      }
    }
    public void AddMultiLinks(){
      if (_Buffer == null || _LinkRanges == null || _LinkRanges.Count == 0){
        return;
      }
      for (int i = 0; i < _LinkRanges.Count; i++){
        BindedRange bindedRange = (BindedRange)_LinkRanges[i];
        // The current text of each range becomes the text of its multi-link.
        string rangeText = _Buffer.GetText(bindedRange.Range);
        CodeRush.LinkedIdentifiers.AddMultiLink(_Buffer, bindedRange.Range, rangeText);
      }
    }

    public SourceRange[] LinkRanges{
      get { return ArrayToSourceRanges(_LinkRanges); }
    }
    public SourceRange[] FormatRanges{
      get { return ArrayToSourceRanges(_FormatRanges); }
    }
    /// <summary>
    /// This value is also the key that FileBindedRangesCollection matches entries against.
    /// </summary>
    public string File{
      get { if(_Buffer == null){ return null; } return _Buffer.FullName; }
    }
  }
}
