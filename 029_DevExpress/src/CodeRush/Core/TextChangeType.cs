namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Specifies the type of change.
  /// </summary>
  public enum TextChangeType {
    /// <summary>
    /// Indicates the document is loaded, or that nothing has changed.
    /// </summary>
    None,
    /// <summary>
    /// Indicates text was removed.
    /// </summary>
    Deletion,
    /// <summary>
    /// Indicates text was inserted.
    /// </summary>
    Insertion,
    /// <summary>
    /// Indicates text was removed, then replaced.
    /// </summary>
    Replacement,
    // The names the duplicate-code engine counts changed lines by.
    RemoveRange = Deletion,
    InsertRange = Insertion,
    EditRange = Replacement,
    // The text field engine's (138) names for deletions of a line, a character or several characters.
    LineDeletion = Deletion,
    CharacterDeletion = Deletion,
    MultipleCharacterDeletion = Deletion,
    // The names the linked-identifier engine (116) gives the same kinds.
    Delete = Deletion, DeleteSimple = Deletion,
    Insert = Insertion, InsertSimple = Insertion,
    Replace = Replacement, Substitution = Replacement,
    // The later linked-identifier engine's (115) name.
    DeletionAndInsertion = Replacement
  }
}
