/*
 * Pending text changes for one document, reachable as a TextDocument, a parsed SourceFile and a
 * full name. ApplyChanges applies them, either plainly or under a DocChangeContext, and
 * FormFileChanges builds the change set for a context; RefreshDocument rebinds the element to a
 * new TextDocument.
 */
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE80;

namespace DevExpress.CodeRush.Core.Replacement {
  public interface IDocChangeElement {
    TextDocument Document { get; }
    SourceFile FileNode { get; }
    bool IsDiscChange { get; }
    string DocumentFullName { get; }
    bool DocumentIsValid { get; }
    /// <summary>
    /// Apply the changes.
    /// </summary>
    void ApplyChanges();
    /// <summary>
    /// Apply the changes to Active Document Under the specified DocChangeContext.
    /// </summary>
    void ApplyChanges(DocChangeContext context);
    void RefreshDocument(TextDocument newDocument);
    ArrayList GetEditPoints();
    TextChangeArgs GetTextChangeArgs();
    [EditorBrowsable(EditorBrowsableState.Never)]
    FileChangeCollection FormFileChanges(DocChangeContext context);

    void MakeTotallyPushable();

    void RestoreDefaultPushOptions();
  }
}
