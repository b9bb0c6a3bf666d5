using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// One change to the structure of a file: the file, the element as it was and as it is now, and
  /// the kind of change.
  /// </summary>
  public class StructureChangedEventArgs : EventArgs {
    readonly SourceFile _File;
    readonly CodeDifference _Difference;

    public StructureChangedEventArgs(SourceFile file, CodeDifference difference) {
      _File = file;
      _Difference = difference;
    }
    /// <summary>
    /// Args for one difference the source tree monitor found in file.
    /// </summary>
    public static StructureChangedEventArgs FromCodeDifference(SourceFile file, CodeDifference difference) {
      return new StructureChangedEventArgs(file, difference);
    }

    public SourceFile File { get { return _File; } }
    public string Path { get { return _File == null ? null : _File.FilePath; } }
    public CodeDifference Difference { get { return _Difference; } }
    public IElement ModifiedElement { get { return _Difference == null ? null : _Difference.Element; } }
    public IElement NewElement { get { return _Difference == null ? null : _Difference.NewElement; } }
  }
}
