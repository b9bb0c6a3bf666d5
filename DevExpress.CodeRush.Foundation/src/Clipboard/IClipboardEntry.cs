namespace DevExpress.CodeRush.Foundation.Clipboard {
	/// <summary>
	/// What a clipboard history keeps of one clipboard content (made by an IClipboardEntryFactory). An entry that is
	/// also IEquatable&lt;IClipboardEntry&gt; tells the history which entries repeat one another.
	/// </summary>
	public interface IClipboardEntry {
	}
}
