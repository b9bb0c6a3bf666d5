using System.Windows.Controls;
using System.Windows.Data;

namespace DevExpress.CodeRush.VisualStudio {
	/// <summary>The preview of an operation: the IDE's view of the changed document (its model's NativeView).</summary>
	public class PreviewOperationView : ContentControl {
		public PreviewOperationView() {
			SetBinding(ContentProperty, new Binding(nameof(PreviewOperationViewModel.NativeView)));
		}
	}
}
