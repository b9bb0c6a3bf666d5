using System;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Provides options for configuring a commit operation.
  /// </summary>
  [Flags]
  public enum TextCommitFlags {
    None = 0,
    /// <summary>
    /// The operation is committed after the file is saved.
    /// </summary>
    FileSave = 0x01,

    /// <summary>
    /// The operation is committed after the insertion or deletion of line(s).
    /// </summary>
    MultilineChange = 0x02,

    /// <summary>
    /// The operation is committed after a "Find and Replace" or "Find and Replace in Files" command is executed.
    /// </summary>
    MassReplace = 0x08,

    /// <summary>
    /// The operation is committed after the caret goes to a new line.
    /// </summary>
    CaretOnNewLine = 0x10,

    /// <summary>
    /// The operation is committed after performing a Find operation.
    /// </summary>
    FindStarting = 0x20,

    /// <summary>
    /// The operation is committed after losing focus to another window.
    /// </summary>
    LostFocus = 0x40,

    /// <summary>
    /// The operation is committed after performing a destructive action.
    /// </summary>
    DestructiveAction = 0x80,

    /// <summary>
    /// The operation is committed after performing a programmatically driven change.
    /// </summary>
    ProgrammaticChange = 0x1000
  }
}
