/*
 * Creates adornment bindings to a line-position span of a CodeRush text buffer by converting the
 * buffer to its Visual Studio counterpart and wrapping it, with the given tracking mode, in a
 * BufferCodeBinding.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
	[Export(typeof(IBindingManager))]
	public class BindingManager : IBindingManager {
		public IAdornmentTextSpanBinding CreateCodeBinding(ITextBuffer buffer, LinePositionSpan span, TextSpanTrackingMode trackingMode) {
			return new BufferCodeBinding(buffer.ToVisualStudioTextBuffer(), span, trackingMode);
		}
	}
}
