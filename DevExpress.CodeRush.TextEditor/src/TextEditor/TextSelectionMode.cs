namespace DevExpress.CodeRush.TextEditor {
	public enum TextSelectionMode {
		Stream,
		Box
	}
}
