namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Represents the event handler of the TextDocument.TextChanged event.
	/// </summary>
	public delegate void TextChangedEventHandler(TextChangedEventArgs ea);
}
