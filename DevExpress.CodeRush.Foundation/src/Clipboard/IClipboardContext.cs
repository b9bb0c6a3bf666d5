namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>Where a clipboard change came from, as the one who reports it to the ClipboardService describes it.</summary>
	public interface IClipboardContext {
	}
}
