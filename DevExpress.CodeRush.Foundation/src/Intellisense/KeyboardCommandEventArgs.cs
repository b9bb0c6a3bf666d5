using System;

namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>A keyboard command for the completion list, with the character typed (null for none) and the editor command it came from; a handler that takes it sets Handled.</summary>
	public class KeyboardCommandEventArgs : EventArgs {
		public KeyboardCommandEventArgs(KeyboardCommand command, string typedString) {
			Command = command;
			TypedString = typedString;
		}
		public KeyboardCommand Command { get; }
		public string TypedString { get; }
		public uint CmndId { get; set; }
		public bool Handled { get; set; }
	}
}
