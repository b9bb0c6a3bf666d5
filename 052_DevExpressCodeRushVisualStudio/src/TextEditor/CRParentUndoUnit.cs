using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// A group of undo steps opened on a buffer's undo manager: the units added while it is open are undone as one
	/// step once Close commits it. Its IDE side is an OLE parent undo unit.
	/// </summary>
	class CRParentUndoUnit : IParentUndoUnit {
		readonly CRUndoManager manager;
		readonly string description;
		MsOleParentUndoUnitImpl unitObject;

		public CRParentUndoUnit(CRUndoManager manager, string description) {
			this.manager = manager;
			this.description = description;
		}

		/// <summary>A new, empty group of the same manager, which undoing this one opens to gather the redo steps.</summary>
		public CRParentUndoUnit CreateNewInstance(string description) {
			return new CRParentUndoUnit(manager, description);
		}
		public string GetDescription() {
			return description;
		}
		/// <summary>Told before and after the group's units are undone (or redone): the manager knows an undo runs.</summary>
		public void OnBeforeDo() {
			manager?.OnBeforeDo();
		}
		public void OnAfterDo() {
			manager?.OnAfterDo();
		}
		public void Close() {
			manager?.Close(this);
		}
		public IUndoUnitObject UnitObject {
			get {
				if (unitObject == null)
					unitObject = new MsOleParentUndoUnitImpl(this);
				return unitObject;
			}
		}
	}
}
