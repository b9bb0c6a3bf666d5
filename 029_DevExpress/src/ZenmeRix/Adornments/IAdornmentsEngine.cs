/*
 * Adornment engine: updates everything or one holder, reads a view's selected-text background
 * color, maps a Visual Studio text buffer to its file name, and exposes the adornment factory and
 * binding manager.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IAdornmentsEngine {
    void Update();
    void Update(IAdornmentsHolder holder);
    object GetSelectedTextBackgroundColor(TextView view);
    [EditorBrowsable(EditorBrowsableState.Never)]
    string GetVSTextDocumentFileName(IVsTextBuffer bufferAdaprter);
    AdornmentFactory AdornmentFactory { get; }
    BindingManager BindingManager { get; }
  }
}
