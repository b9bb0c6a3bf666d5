namespace DevExpress.CodeRush.Foundation.Undo {
	/// <summary>A step of a text buffer's own undo transaction: Execute runs it for both undo and redo.</summary>
	public abstract class UndoPrimitive {
		public abstract bool CanUndo { get; }
		public abstract bool CanRedo { get; }
		public abstract void Execute();
	}
}
