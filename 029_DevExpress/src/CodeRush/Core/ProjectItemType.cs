using EnvDTE;
namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the project item type.
  /// </summary>
  public enum ProjectItemType {
    /// <summary>
    /// The parent project item corresponds to a nonstandard file object, or the corresponding file type cannot be identified.
    /// </summary>
    Undefined,
    /// <summary>
    /// The parent project item corresponds to a file.
    /// </summary>
    File,
    /// <summary>
    /// The parent project item corresponds to a folder.
    /// </summary>
    Folder,
    /// <summary>
    /// A file named by its full path (106's MVC searcher: an action's view): the same kind as File.
    /// </summary>
    FilePath = File
  }
}
