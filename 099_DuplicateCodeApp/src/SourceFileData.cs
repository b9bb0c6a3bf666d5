/*
 * Read-only record of one extracted code fragment: its source file, the file's name, the range and
 * the text.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DuplicateCodeApp {
  public class SourceFileData {
    private SourceFile _SourceFile;
    private string _FileName;
    private SourceRange _Range;
    private string _Code;

    /// <summary>
    /// The file name is read here, so a null sourceFile throws during construction.
    /// </summary>
    public SourceFileData(SourceFile sourceFile, SourceRange range, string code) {
      _SourceFile = sourceFile;
      _FileName = sourceFile.Name;
      _Range = range;
      _Code = code;
    }

    public SourceFile SourceFile {
      get { return _SourceFile; }
    }
    public string FileName {
      get { return _FileName; }
    }
    public SourceRange Range {
      get { return _Range; }
    }
    public string Code {
      get { return _Code; }
    }
  }
}
