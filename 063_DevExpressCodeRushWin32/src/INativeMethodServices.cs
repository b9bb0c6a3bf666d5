namespace DevExpress.CodeRush.Win32 {
	using System.Text;
	using System.Windows.Forms;

	/// <summary>
	/// The keyboard calls of KeyboardUtils, replaceable so key names can be built without the
	/// native keyboard layout.
	/// </summary>
	internal interface INativeMethodServices {
		int GetKeyNameText(int aParam, StringBuilder aText, int aMaxCount);
		uint MapVirtualKey(uint Code, uint aMapType);
	}

	/// <summary>
	/// The clipboard calls of ClipboardWindow and the clipboard users.
	/// </summary>
	public interface INativeMethodsService {
		bool AddClipboardFormatListener(IWin32Window window);
		bool RemoveClipboardFormatListener(IWin32Window window);
		string GetClipboardText();
		bool SetClipboardText(string text);
	}

	/// <summary>
	/// Told by ClipboardWindow each time the clipboard content changes.
	/// </summary>
	public interface IClipboardMonitor {
		void DoChange();
	}
}
