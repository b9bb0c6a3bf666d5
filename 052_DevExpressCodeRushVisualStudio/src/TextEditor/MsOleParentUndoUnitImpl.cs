/*
 * Wraps a CRParentUndoUnit as an OLE parent undo unit that collects child undo units and replays
 * them as one group. Add and Open go to the nested parent that is currently open, if any, so
 * deeper nesting is handled by that unit; otherwise Add stores the unit here and Open makes the
 * new parent the open one. Close puts a nested parent into the child list when it is committed. Do
 * closes any still-open nested parent without committing it, opens a fresh parent from the owner
 * on the undo manager, replays the children in reverse, and closes that parent committed; the
 * owner's OnBeforeDo and OnAfterDo bracket all of this, even if a step throws.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	internal class MsOleParentUndoUnitImpl : IUndoUnitObject, IOleUndoUnit, IOleParentUndoUnit
	{
		public MsOleParentUndoUnitImpl(CRParentUndoUnit owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			_Owner = owner;
		}
		private const int S_OK = 0;
		private const int S_FALSE = 1;
		private const int E_INVALIDARG = unchecked((int) 0x80070057L);
		private CRParentUndoUnit _Owner;
		/// <summary>
		/// The one nested parent open at this level, or null; a nested parent opened inside it is
		/// stored by that unit, not here.
		/// </summary>
		private object _OpenParentUndoUnit;
		/// <summary>
		/// Child units in the order they were added, including nested parents committed by Close.
		/// </summary>
		private ArrayList _ChildUnits = new ArrayList();
		private T[] GetChildren<T>()
		{
			if ((_ChildUnits == null) || (_ChildUnits.Count == 0))
				return new T[0];
			return (T[]) _ChildUnits.ToArray(typeof(T));
		}
		private T GetOpenParentUnit<T>() where T : class
		{
			// Also yields null when the stored object does not implement T.
			if ((_OpenParentUndoUnit == null) || !(_OpenParentUndoUnit is T)) return null;
			return (T) _OpenParentUndoUnit;
		}
		private int Do(IOleUndoManager pUndoManager)
		{
			_Owner.OnBeforeDo();
			try
			{
				IOleParentUndoUnit oleParentUndoUnit = GetOpenParentUnit<IOleParentUndoUnit>();
				if (oleParentUndoUnit != null)
				{
					// Passing fCommit 0 closes it uncommitted, and clearing the field drops it, so
					// it is not replayed below.
					oleParentUndoUnit.Close(oleParentUndoUnit, 0);
					_OpenParentUndoUnit = null;
				}

				IOleParentUndoUnit undoManagerParentUnit = null;
				if (pUndoManager != null)
				{
					// The new instance shares this unit's description; if its UnitObject is not a
					// parent unit, no group is opened and the children's reverse units reach the
					// manager directly.
					undoManagerParentUnit = ((IUndoUnit) _Owner.CreateNewInstance(_Owner.GetDescription())).UnitObject as IOleParentUndoUnit;
					if (undoManagerParentUnit != null)
						pUndoManager.Open(undoManagerParentUnit);
				}
				ProcessChildUnits(pUndoManager);

				if (undoManagerParentUnit != null)
					pUndoManager.Close(undoManagerParentUnit, 1);
			}
			finally
			{
				_Owner.OnAfterDo();
			}
			return S_OK;
		}
		private int GetDescription(out string pbstr)
		{
			pbstr = _Owner.GetDescription();
			return S_OK;
		}
		private int GetUnitType(out Guid pClsid, out int plID)
		{
			pClsid = Guid.Empty;
			plID = 0;
			return S_OK;
		}
		private int OnNextAdd()
		{
			return S_OK;
		}

		private void ProcessChildUnits(IOleUndoManager pUndoManager)
		{
			IOleUndoUnit[] children = GetChildren<IOleUndoUnit>();
			if (children == null) return;
			// Runs from last to first, so children A, B, C run as C, B, A.
			for (int i = children.Length - 1; i >= 0; i--)
			{
				IOleUndoUnit oleUndoUnit = children[i];
				if (oleUndoUnit != null)
					oleUndoUnit.Do(pUndoManager);
			}
		}
		void IOleUndoUnit.Do(IOleUndoManager pUndoManager)
		{
			Do(pUndoManager);
		}
		void IOleUndoUnit.GetDescription(out string pBstr)
		{
			GetDescription(out pBstr);
		}
		void IOleUndoUnit.GetUnitType(out Guid pClsid, out int plID)
		{
			GetUnitType(out pClsid, out plID);
		}
		void IOleUndoUnit.OnNextAdd()
		{
		}
		void IOleParentUndoUnit.Add(IOleUndoUnit pUU)
		{
			if (pUU == null) return;
			IOleParentUndoUnit openParentUnit = GetOpenParentUnit<IOleParentUndoUnit>();
			if (openParentUnit != null)
				openParentUnit.Add(pUU);
			else
				_ChildUnits.Add(pUU);
		}
		/// <summary>
		/// A nested parent that answers S_OK has already closed something deeper. An S_FALSE answer
		/// from the open unit itself means it is the one being closed here: with fCommit above 0 it
		/// joins the children, otherwise it is discarded.
		/// </summary>
		int IOleParentUndoUnit.Close(IOleParentUndoUnit pPUU, int fCommit)
		{
			if (pPUU == null) return E_INVALIDARG;
			// No nested parent is open at this level.
			if (_OpenParentUndoUnit == null) return S_FALSE;
			int result = GetOpenParentUnit<IOleParentUndoUnit>().Close(pPUU, fCommit);
			if (result == S_OK) return S_OK;
			if ((result == S_FALSE) && (_OpenParentUndoUnit == pPUU))
			{
				if (fCommit > 0)
					_ChildUnits.Add(_OpenParentUndoUnit);
				_OpenParentUndoUnit = null;
				return S_OK;
			}
			if (this == pPUU)
				return S_FALSE;
			return E_INVALIDARG;
		}
		void IOleParentUndoUnit.Do(IOleUndoManager pUndoManager)
		{
			Do(pUndoManager);
		}
		int IOleParentUndoUnit.FindUnit(IOleUndoUnit pUU)
		{
			if (pUU == null) return E_INVALIDARG;
			for (int i = 0; i < _ChildUnits.Count; i++)
			{
				if (_ChildUnits[i] == pUU)
					return S_OK;
				// Searches committed nested parents recursively; a parent still open is not
				// searched until Close commits it.
				if ((_ChildUnits[i] is IOleParentUndoUnit) && (((IOleParentUndoUnit) _ChildUnits[i]).FindUnit(pUU) == S_OK))
					return S_OK;
			}
			return S_FALSE;
		}
		void IOleParentUndoUnit.GetDescription(out string pBstr)
		{
			GetDescription(out pBstr);
		}
		void IOleParentUndoUnit.GetParentState(out uint pdwState)
		{
			IOleParentUndoUnit openParentUnit = GetOpenParentUnit<IOleParentUndoUnit>();
			if (openParentUnit != null)
			{
				openParentUnit.GetParentState(out pdwState);
				return;
			}
			// Zero is reported when no nested parent is open here.
			pdwState = 0;
		}
		void IOleParentUndoUnit.GetUnitType(out Guid pClsid, out int plID)
		{
			GetUnitType(out pClsid, out plID);
		}
		void IOleParentUndoUnit.OnNextAdd()
		{
		}
		void IOleParentUndoUnit.Open(IOleParentUndoUnit pPUU)
		{
			if (pPUU == null) return;
			IOleParentUndoUnit openParentUnit = GetOpenParentUnit<IOleParentUndoUnit>();
			if (openParentUnit != null)
				openParentUnit.Open(pPUU);
			else
				_OpenParentUndoUnit = pPUU;
		}
		public IUndoUnit Owner { get { return _Owner; } }
	}
}
