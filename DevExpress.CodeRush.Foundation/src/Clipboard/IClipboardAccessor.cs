using System.Windows;

namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>Reads the clipboard's content.</summary>
	public interface IClipboardAccessor {
		IDataObject GetDataObject();
		string GetText();
	}
}
