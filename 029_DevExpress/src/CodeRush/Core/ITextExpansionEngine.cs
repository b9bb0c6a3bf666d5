/*
 * Inserts expansion text into a document, either at one point or at an array of points. It returns
 * the SourceRange covered by each insertion and takes allowCancel and format flags.
 */
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core {
  public interface ITextExpansionEngine {
    SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel, bool format);
    SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format);
    /// <summary>
    /// BeginExpansion, EndExpansion and CancelExpansion bracket an expansion. IsExpanding reports
    /// whether one is open, and CurrentHelper exposes its TextExpansionHelper state.
    /// </summary>
    void BeginExpansion();
    void CancelExpansion();
    void EndExpansion();
    [EditorBrowsable(EditorBrowsableState.Never)]
    void ClearTextFieldsInActiveDocument();
    bool IsExpanding { get; }
    [EditorBrowsable(EditorBrowsableState.Never)]
    TextExpansionHelper CurrentHelper { get; }
  }
}
