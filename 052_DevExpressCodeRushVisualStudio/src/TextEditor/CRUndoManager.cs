using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Text.Operations;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// The undo history of one editor buffer, over the IDE's OLE undo manager of its document (units, groups, undo,
	/// redo, roll back) and the editor's undo history (transactions). A call the IDE refuses is logged and reported
	/// as false or nothing.
	/// </summary>
	class CRUndoManager {
		readonly IOleUndoManager oleUndoManager;
		readonly ITextBufferUndoManager textBufferUndoManager;
		int doCount;

		public CRUndoManager(IOleUndoManager oleUndoManager, ITextBufferUndoManager textBufferUndoManager) {
			this.oleUndoManager = oleUndoManager;
			this.textBufferUndoManager = textBufferUndoManager;
		}

		/// <summary>True while the units of a group are being undone or redone.</summary>
		public bool IsDoing => doCount > 0;
		internal void OnBeforeDo() {
			doCount++;
		}
		internal void OnAfterDo() {
			if (doCount > 0)
				doCount--;
		}

		public DevExpress.CodeRush.TextEditor.ITextUndoTransaction StartUndoTransaction(string description) {
			ITextUndoHistory history = textBufferUndoManager?.TextBufferUndoHistory;
			if (history == null)
				return null;
			return new CRTextUndoTransaction(history.CreateTransaction(description));
		}
		public bool Open(string description, out IParentUndoUnit parentUnit) {
			parentUnit = null;
			CRParentUndoUnit unit = new CRParentUndoUnit(this, description);
			try {
				oleUndoManager.Open((IOleParentUndoUnit)unit.UnitObject);
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return false;
			}
			parentUnit = unit;
			return true;
		}
		/// <summary>Commits an open group: its units become one step of the history.</summary>
		public bool Close(IParentUndoUnit parentUnit) {
			IOleParentUndoUnit unit = parentUnit?.UnitObject as IOleParentUndoUnit;
			if (unit == null)
				return false;
			try {
				return oleUndoManager.Close(unit, 1) == 0;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return false;
			}
		}
		public bool Add(IUndoUnit unit) {
			IOleUndoUnit oleUnit = unit?.UnitObject as IOleUndoUnit;
			if (oleUnit == null)
				return false;
			try {
				oleUndoManager.Add(oleUnit);
				return true;
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return false;
			}
		}
		public void Undo() {
			try {
				oleUndoManager.UndoTo(null);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		public void Redo() {
			try {
				oleUndoManager.RedoTo(null);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>Undoes every step down to the given one, that one included.</summary>
		public void Rollback(IUndoUnit undoUnit) {
			IOleUndoUnit oleUnit = undoUnit?.UnitObject as IOleUndoUnit;
			if (oleUnit == null)
				return;
			try {
				oleUndoManager.UndoTo(oleUnit);
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>The undoable steps, the latest first.</summary>
		List<IOleUndoUnit> GetUndoUnits() {
			List<IOleUndoUnit> units = new List<IOleUndoUnit>();
			IEnumOleUndoUnits enumerator;
			try {
				oleUndoManager.EnumUndoable(out enumerator);
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return units;
			}
			if (enumerator == null)
				return units;
			IOleUndoUnit[] next = new IOleUndoUnit[1];
			uint fetched;
			while (enumerator.Next(1, next, out fetched) == 0 && fetched == 1)
				units.Add(next[0]);
			return units;
		}
		public int GetUndoUnitCount() {
			return GetUndoUnits().Count;
		}
		public string GetTopUndoDescription() {
			try {
				string description;
				oleUndoManager.GetLastUndoDescription(out description);
				return description;
			}
			catch {
				return null;
			}
		}
		/// <summary>The description of the undoable step at the index, 0 being the latest; null past the last.</summary>
		public string GetUndoDescription(int index) {
			List<IOleUndoUnit> units = GetUndoUnits();
			if (index < 0 || index >= units.Count)
				return null;
			string description;
			units[index].GetDescription(out description);
			return description;
		}
	}
}
