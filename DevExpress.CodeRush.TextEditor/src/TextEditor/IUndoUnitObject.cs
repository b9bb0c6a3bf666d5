namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The IDE side of an undo unit: the object its undo manager holds, made for the unit that owns it.</summary>
	public interface IUndoUnitObject {
		IUndoUnit Owner { get; }
	}
}
