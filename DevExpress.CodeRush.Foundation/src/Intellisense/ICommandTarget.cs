namespace DevExpress.CodeRush.Foundation.Intellisense {
	/// <summary>What takes a keyboard command (the smart-tag menu's entries and their presenters); true when it handled it.</summary>
	public interface ICommandTarget {
		bool ExecuteCommand(KeyboardCommand command, string typedString);
	}
}
