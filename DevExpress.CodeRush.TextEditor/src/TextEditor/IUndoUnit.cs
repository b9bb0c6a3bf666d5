namespace DevExpress.CodeRush.TextEditor {
	/// <summary>A step of the editor's undo history; UnitObject is the form the IDE's undo manager takes it in.</summary>
	public interface IUndoUnit {
		IUndoUnitObject UnitObject { get; }
	}
}
