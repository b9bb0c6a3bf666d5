/*
 * Picks the replacement range closest to the user's current position. It first takes the group of
 * ranges in the active document's file, then the range in that group whose start lies nearest the
 * caret. GetNearestReplacementRange chains the two steps.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CybeNia {
class FileSourceRangeHelper {

  public static FileSourceRangeCollection GetNearestFileRanges(FileSourceRangeCollection ranges) {
    TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
    if (activeDocument == null || activeDocument.FileNode == null)
      return ranges;

    SourceFile src = activeDocument != null ? activeDocument.FileNode as SourceFile : null;
    String activeDocumentPath = src != null ? src.FilePath : string.Empty;

    // Groups come out in Hashtable order, which is unspecified, so falling back to the first group
    // when no file matches the active path picks an arbitrary one; an empty input returns null.
    Hashtable files = ranges.GroupByFile();
    FileSourceRangeCollection firstRanges = null;

    foreach (DictionaryEntry item in files) {
      SourceFile key = item.Key as SourceFile;
      FileSourceRangeCollection rangesFromFile = item.Value as FileSourceRangeCollection;
      if (firstRanges == null)
        firstRanges = rangesFromFile;
      // File names are compared to the active document path case-insensitively.
      if (!string.IsNullOrEmpty(activeDocumentPath) &&
        key != null && string.Compare(key.Name, activeDocumentPath, true) == 0) {
        return rangesFromFile;   
      }    
    }
    return firstRanges;
    
  }
  public static FileSourceRange GetNearestRange(FileSourceRangeCollection ranges) {
    TextView view = CodeRush.TextViews.Active;
    if (view == null || view.Caret == null)
      return null;
    SourcePoint caretSource = view.Caret.SourcePoint;
    if (caretSource.IsEmpty)
      return null;

    int minLine = -1;
    int minOffset = -1;
    FileSourceRange result = null;

    for (int index = 0; index < ranges.Count; index ++) {
      FileSourceRange range = ranges[index];
      SourcePoint start = range.Range.Start;
      if (start.IsEmpty)
        continue;
      int curLine = Math.Abs(caretSource.Line - start.Line);
      int curOffset = Math.Abs(caretSource.Offset - start.Offset);
      if (result == null || curLine < minLine || (curLine == minLine && curOffset < minOffset)) {
        minLine = curLine;
        minOffset = curOffset;
        result = range; 
      }
    }
    return result;
  }

  public static FileSourceRange GetNearestReplacementRange(FileSourceRangeCollection replacements) {
    FileSourceRangeCollection ranges = GetNearestFileRanges(replacements);
    if (ranges == null)
      return null;
    return GetNearestRange(ranges);
  }
}
}
