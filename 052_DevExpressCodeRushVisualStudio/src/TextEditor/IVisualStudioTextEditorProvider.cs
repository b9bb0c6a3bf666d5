/*
 * Gets the Visual Studio ITextBuffer for a CodeRush text buffer.
 */
using Microsoft.VisualStudio.Text;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
    public interface IVisualStudioTextEditorProvider {
        ITextBuffer GetVisualStudioTextBuffer(DevExpress.CodeRush.TextEditor.ITextBuffer crTextBuffer);
    }
}
