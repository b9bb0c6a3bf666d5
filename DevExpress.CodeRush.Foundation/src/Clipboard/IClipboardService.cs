using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>The clipboard's text now, and the histories its changes were kept in, one per entry type.</summary>
	public interface IClipboardService {
		string GetText();
		IEnumerable<IClipboardEntry> GetHistory<T>() where T : IClipboardEntry;
	}
}
