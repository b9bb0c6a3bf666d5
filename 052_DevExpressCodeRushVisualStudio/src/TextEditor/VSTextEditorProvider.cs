/*
 * Exported through MEF to map a CodeRush text buffer to its Visual Studio ITextBuffer via
 * ToVisualStudioTextBuffer. A null buffer gives null without that call.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	[Export(typeof(IVisualStudioTextEditorProvider))]
	public class VSTextEditorProvider : IVisualStudioTextEditorProvider
	{
		public Microsoft.VisualStudio.Text.ITextBuffer GetVisualStudioTextBuffer(ITextBuffer crTextBuffer)
		{
			if (crTextBuffer == null)
				return null;

			return crTextBuffer.ToVisualStudioTextBuffer();
		}
	}
}
