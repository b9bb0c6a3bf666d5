/*
 * Carries what a completion commit needs: the sub-completion model, the chosen method, the typed
 * text and whether the typed character is inserted as well.
 */
using Microsoft.VisualStudio.Text.Editor;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.CodeRush.StructuralParser;
using System.Windows.Input;
using Key = System.Windows.Input.Key;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
  public class CommitExpansionArgs {
    public SubCompletionModel Model { get; set; }
    public IMethod Method { get; set; }
    public string TypedString { get; set; }
    public bool InsertCharacter { get; set; }
    /// <summary>
    /// Every property starts null or false, so callers set only what their commit uses.
    /// </summary>
    public CommitExpansionArgs() {
      Model = null;
      Method = null;
      TypedString = null;
      InsertCharacter = false;
    }
  }
}
