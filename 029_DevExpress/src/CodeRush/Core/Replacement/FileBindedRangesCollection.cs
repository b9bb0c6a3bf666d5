/*
 * Keeps one FileBindedRanges per file path and routes each added format or link range to the entry
 * for its file, creating that entry on first use. Format and AddMultiLinks then run over the
 * entries in the order they were added, and AddMultiLinks refreshes the active document's linked
 * identifiers once at the end. ToFileSourceRangeCollection flattens the format ranges into
 * FileSourceRange objects for the solution's source files. It hands each file's link ranges along
 * on that file's first range.
 */
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Replacement {
  public class FileBindedRangesCollection : CollectionBase {
    public FileBindedRangesCollection(){
    }

    /// <summary>
    /// Looks up an entry by comparing the path with each entry's buffer FullName and adds a new
    /// entry when none matches. The FileBindedRanges constructor throws ArgumentException when the
    /// file does not exist on disk.
    /// </summary>
    private FileBindedRanges GetFileBindedRanges(string file){
      if (string.IsNullOrEmpty(file)){
        return null;
      }
      FileBindedRanges fileBindedRanges = this[file];
      if (fileBindedRanges == null){
        // Add returns the list index, which is then used to read the new entry back.
        int index = Add(new FileBindedRanges(file));
        fileBindedRanges = this[index];
      }
      return fileBindedRanges;
    }
    /// <summary>
    /// Resolves a path to a SourceFile by searching the active solution first. The result is null
    /// when neither the solution nor an open document knows the file.
    /// </summary>
    private SourceFile GetSourceFile(string fileName){
      SolutionElement solution = CodeRush.Source.ActiveSolution;
      SourceFile file = solution == null ? null : solution.FindSourceFile(fileName);
      // A file of no project of the solution (a lone file) is the one its open document holds.
      TextDocument document = file == null ? CodeRush.Documents.GetTextDocument(fileName) : null;
      return document != null ? document.FileNode as SourceFile : file;
    }

    /// <summary>
    /// A null entry is refused with -1 and never stored.
    /// </summary>
    public int Add(FileBindedRanges bindedRanges){
      if (bindedRanges == null){
        return -1;
      }
      return List.Add(bindedRanges);
    }
    public void AddFormatRanges(string file, SourceRangeCollection ranges){
      if (string.IsNullOrEmpty(file) || ranges == null){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddFormatRanges(ranges);
    }
    public void AddFormatRanges(string file, SourceRange[] ranges){
      if (string.IsNullOrEmpty(file) || ranges == null){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddFormatRanges(ranges);
    }
    /// <summary>
    /// Unlike the overloads that take several ranges, this one rejects an empty range before any
    /// entry is created for the file.
    /// </summary>
    public void AddFormatRange(string file, SourceRange range){
      if (string.IsNullOrEmpty(file) || range.IsEmpty){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddFormatRange(range);
    }
    public void AddLinkRanges(string file, SourceRangeCollection ranges){
      if (string.IsNullOrEmpty(file) || ranges == null){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddLinkRanges(ranges);
    }
    public void AddLinkRanges(string file, SourceRange[] ranges){
      if (string.IsNullOrEmpty(file) || ranges == null){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddLinkRanges(ranges);
    }
    public void AddLinkRange(string file, SourceRange range){
      if (string.IsNullOrEmpty(file) || range.IsEmpty){
        return;
      }
      FileBindedRanges fileBindedRanges = GetFileBindedRanges(file);
      if (fileBindedRanges == null){
        return;
      }
      fileBindedRanges.AddLinkRange(range);
    }

    /// <summary>
    /// Each entry formats only its own format ranges.
    /// </summary>
    public void Format(){
      foreach (FileBindedRanges bindedRanges in this){
        bindedRanges.Format();
      }
    }
    public void AddMultiLinks(){
      foreach (FileBindedRanges bindedRanges in this){
        bindedRanges.AddMultiLinks();
      }
      // Invalidation happens once, for the active document only, after the links for every file
      // have been added.
      TextDocument document = CodeRush.Documents.Active as TextDocument;
      CodeRush.LinkedIdentifiers.Invalidate(document);
    }
    /// <summary>
    /// An entry with no format ranges contributes nothing, not even its link ranges.
    /// </summary>
    public FileSourceRangeCollection ToFileSourceRangeCollection(){
      FileSourceRangeCollection frc = new FileSourceRangeCollection();
      foreach (FileBindedRanges bindedRanges in this){
        if (bindedRanges == null){
          continue;
        } 
        SourceRange[] ranges = bindedRanges.FormatRanges;
        if (ranges == null){
          continue;
        }
        // The SourceFile may be null here and is passed on as it is.
        SourceFile file = GetSourceFile(bindedRanges.File);
        for (int i = 0; i < ranges.Length; i++){
          FileSourceRange fsr = new FileSourceRange(file, ranges[i]);
          // A file's link ranges go only on the Data of its first FileSourceRange, so a consumer
          // reads them once per file.
          if (i == 0){
            fsr.Data = bindedRanges.LinkRanges;
          }
          frc.Add(fsr);
        }
      }
      return frc;
    }
    /// <summary>
    /// Linear search that compares each entry's buffer FullName with the given string and returns
    /// null when none is equal.
    /// </summary>
    public FileBindedRanges this[string file]{
      get {
        foreach (FileBindedRanges range in this){
          if (range.File == file){
            return range;
          }
        }
        return null;
      }
    }
    public FileBindedRanges this[int index]{
      get { return (FileBindedRanges)List[index]; }
    }
  }
}
