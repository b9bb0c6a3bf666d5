namespace DevExpress.CodeRush.Diagnostics.UserInterface {
	/// <summary>
	/// The kind of a message in the master log, shown as its image in the message window: the
	/// kinds the logs send (ImageTypeClass names them the same way).
	/// </summary>
	public enum ImageType {
		Success, Failure, Window, Note, Warning, Error, Clock, PlugIn, Options, Red, Green, Blue, Cyan, Magenta, Yellow, Lime, Violet, Message, Info
	}
}
