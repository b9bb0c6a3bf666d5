using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>Binds spans of a buffer to adornments (exported by the IDE integration).</summary>
	public interface IBindingManager {
		IAdornmentTextSpanBinding CreateCodeBinding(ITextBuffer buffer, LinePositionSpan span, TextSpanTrackingMode trackingMode);
	}
}
