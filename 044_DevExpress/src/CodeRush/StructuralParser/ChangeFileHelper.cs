/*
 * Replaces text at a set of source ranges in a file and reports the ranges the new text occupies
 * afterwards. ChangeFile picks the route: when ParserServices.DocumentServices supplies an
 * IDocument for the path, the edits go through that document, otherwise the file on disk is
 * rewritten. The document route queues one replace per range, binds each to the document, applies
 * them all in one step and reads the bound ranges back. The disk route reads the file while
 * keeping its detected encoding, lets StringService.SetText rewrite the ranges, clears the
 * read-only attribute and writes the text back in that encoding.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser {
  public class ChangeFileHelper {
    /// <summary>
    /// Clears the read-only flag so the StreamWriter in SaveFile can overwrite the file; any
    /// exception while reading or setting the attributes, such as for a missing file, is swallowed
    /// and the write is left to succeed or throw on its own.
    /// </summary>
    static void MakeFileWritableIfNeeded(string path) {
      FileInfo fileInfo = new FileInfo(path);
      try {
        FileAttributes attributes = fileInfo.Attributes;
        if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
          fileInfo.Attributes &= ~FileAttributes.ReadOnly;
          fileInfo.Refresh();
        }
      } catch {
      }
    }
    static string ReadFile(string path, out Encoding encoding) {
      // Encoding.Default is only what the caller gets when no file is read; for a real file it is
      // replaced by the reader's detected encoding below.
      encoding = Encoding.Default;
      if (path == null || path.Length == 0)
        return string.Empty;
      string text = string.Empty;
      // Encoding detection from a byte order mark is on, so the file is saved back in the encoding
      // it was read with; the reader knows it only once it has read.
      using (StreamReader sr = new StreamReader(path, true)) {
        text = sr.ReadToEnd();
        encoding = sr.CurrentEncoding;
      }
      return text;
    }
    static void SaveFile(string path, string text, Encoding encoding) {
      // Nothing is written when the text is null or empty, so an edit that would leave the file
      // empty leaves the disk copy untouched.
      if (path == null || path.Length == 0 || text == null || text.Length == 0)
        return;
      // The read-only flag must be cleared before the writer opens the file, since opening for
      // overwrite comes first.
      MakeFileWritableIfNeeded(path);
      using (StreamWriter sw = new StreamWriter(path, false, encoding)) {
        sw.Write(text);
      }
    }
    static IDocument GetTextDocument(string path) {
      if (path == null || path.Length == 0)
        return null;
      IDocument textDocument = ParserServices.DocumentServices.GetIDocumentImplementor(path);
      if (textDocument != null)
        return textDocument;
      return null;
    }
    static string[] ToStrings(object[] values) {
      if (values == null || values.Length == 0)
        return new string[0];
      string[] strings = new string[values.Length];
      for (int i = 0; i < strings.Length; i++)
        strings[i] = (string)values[i];
      return strings;
    }
    /// <summary>
    /// Single-text overload: builds a ranges.Length-sized array from text with
    /// StringService.FillArray and passes it to the per-range overload, which needs one entry per
    /// range.
    /// </summary>
    static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
      newRanges = null;
      if (ranges == null || ranges.Length == 0)
        return;
      if (text == null)
        text = string.Empty;
      string[] texts = ParserServices.StringService.FillArray(text, ranges.Length);
      ChangeTextDocument(document, ranges, texts, out newRanges);
    }
    static void ChangeTextDocument(IDocument document, SourceRange[] ranges, string[] expansions, out SourceRange[] newRanges) {
      newRanges = null;
      // Ranges and expansions must pair one to one; a null document, empty input or a length
      // mismatch leaves newRanges null and the document unchanged.
      if (document == null || ranges == null || ranges.Length == 0 || expansions == null || expansions.Length == 0 || ranges.Length != expansions.Length)
        return;
      ArrayList queuedReplaces = new ArrayList();
      int count = ranges.Length;
      for (int i = 0; i < count; i++) {
        // Every replace is queued and bound before any edit is applied, so ApplyQueuedEdits
        // performs all of them together and each one's BoundRange can be read afterwards.
        QueuedReplace queuedReplace = document.QueueReplace(ranges[i], expansions[i]);
        queuedReplace.BindToCode(document);
        queuedReplaces.Add(queuedReplace);
      }
      document.ApplyQueuedEdits();
      count = queuedReplaces.Count;
      newRanges = new SourceRange[count];
      for (int i = 0; i < count; i++) {
        QueuedReplace queuedReplace = (QueuedReplace)queuedReplaces[i];
        // The bound range is copied into a new SourceRange before RemoveBinding, so the returned
        // range does not depend on a binding that is removed on the next line.
        newRanges[i] = new SourceRange(queuedReplace.BoundRange);
        queuedReplace.RemoveBinding();
      }
    }
    /// <summary>
    /// Copies ranges by position; both arguments must be non-null, and when the counts differ
    /// nothing is changed.
    /// </summary>
    static void UpdateRanges(FileSourceRangeCollection fileRanges, SourceRange[] newFileRanges) {
      if (fileRanges.Count != newFileRanges.Length)
        return;
      for (int i = 0; i < fileRanges.Count; i++)
        fileRanges[i].Range = newFileRanges[i];
    }
    /// <summary>
    /// Convenience overload that discards the resulting ranges.
    /// </summary>
    public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text) {
      SourceRange[] newRanges;
      ChangeFileOnDisk(path, ranges, text, out newRanges);
    }
    /// <summary>
    /// For an empty path ReadFile yields an empty string and SaveFile writes nothing, so only the
    /// ranges computed by SetText come back.
    /// </summary>
    public static void ChangeFileOnDisk(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
      Encoding encoding;
      string fileText = ReadFile(path, out encoding);
      fileText = ParserServices.StringService.SetText(fileText, ranges, text, out newRanges);
      SaveFile(path, fileText, encoding);
    }
    public static void ChangeFile(string path, SourceRange[] ranges, string text) {
      SourceRange[] newRanges;
      ChangeFile(path, ranges, text, out newRanges);
    }
    public static void ChangeFile(string path, SourceRange[] ranges, string text, out SourceRange[] newRanges) {
      newRanges = null;
      // Empty or null ranges leave newRanges null and touch neither the document nor the disk.
      if (ranges == null || ranges.Length == 0)
        return;
      if (text == null)
        text = string.Empty;
      // An open document is preferred; the disk is written only when no IDocument is found for the
      // path, including when the path is empty.
      IDocument textDocument = GetTextDocument(path);
      if (textDocument != null)
        ChangeTextDocument(textDocument, ranges, text, out newRanges);
      else
        ChangeFileOnDisk(path, ranges, text, out newRanges);
    }
  }
}
