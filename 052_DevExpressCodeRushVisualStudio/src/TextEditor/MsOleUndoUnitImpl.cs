/*
 * Adapts a foundation UndoUnit to an OLE undo unit. Do runs the owner's action, then, when given
 * an undo manager, asks the owner for a reverse unit and adds that unit's OLE object to the
 * manager, so undoing records a matching redo entry. A reverse unit whose UnitObject is not an
 * IOleUndoUnit is not recorded.
 */
using System;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.Foundation.Undo;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	internal class MsOleUndoUnitImpl : IUndoUnitObject, IOleUndoUnit
	{
		public MsOleUndoUnitImpl(UndoUnit owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			_Owner = owner;
		}
		private const int S_OK = 0;
		private UndoUnit _Owner = null;
		#region IOleUndoUnit Members
		void IOleUndoUnit.Do(IOleUndoManager pUndoManager)
		{
            _Owner.OnExecute();
			if (pUndoManager != null)
			{
				UndoUnit reverseUnit = _Owner.OnReverseUnit();
				if (reverseUnit != null)
				{
					IOleUndoUnit reverseOleUndoUnit = reverseUnit.UnitObject as IOleUndoUnit;
					if (reverseOleUndoUnit != null)
						pUndoManager.Add(reverseOleUndoUnit);
				}
			}
		}
		void IOleUndoUnit.GetDescription(out string pBstr)
		{
			pBstr = _Owner.GetDescription();
		}
		void IOleUndoUnit.GetUnitType(out Guid pClsid, out int plID)
		{
			pClsid = Guid.Empty;
			plID = 0;
		}
		void IOleUndoUnit.OnNextAdd()
		{
		}
		#endregion
		public IUndoUnit Owner { get { return _Owner; } }
	}
}
