using System.ComponentModel.Composition;
using System.Windows;

namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>The system clipboard, through WPF's Clipboard.</summary>
	[Export(typeof(IClipboardAccessor))]
	public class SystemClipboardAccessor : IClipboardAccessor {
		public IDataObject GetDataObject() {
			return System.Windows.Clipboard.GetDataObject();
		}
		public string GetText() {
			return System.Windows.Clipboard.ContainsText() ? System.Windows.Clipboard.GetText() : string.Empty;
		}
	}
}
