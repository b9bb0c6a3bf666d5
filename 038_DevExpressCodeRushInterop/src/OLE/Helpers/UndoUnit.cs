namespace DevExpress.CodeRush.Interop.OLE.Helpers
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.OLE.Interop;

    /// <summary>
    /// A unit of the IDE's undo stack written in managed code: undoing it runs Execute, and the
    /// unit ReverseUnit returns then goes on the other stack (redo for an undo). UnitObject is the
    /// COM object the IDE's undo manager holds.
    /// </summary>
    public abstract class UndoUnit : IUndoUnit
    {
        readonly UndoUnitObject _UnitObject;

        protected UndoUnit()
        {
            _UnitObject = CreateUnitObject();
        }

        internal virtual UndoUnitObject CreateUnitObject()
        {
            return new UndoUnitObject(this);
        }

        protected abstract void Execute();
        /// <summary>The unit that undoes what Execute did, or null when nothing can redo it.</summary>
        protected abstract UndoUnit ReverseUnit();
        protected abstract string Description { get; }

        /// <summary>Undoes the unit inside the given manager; its reverse unit is added to the manager.</summary>
        internal virtual void Do(IOleUndoManager undoManager)
        {
            Execute();
            UndoUnit reverse = ReverseUnit();
            if (reverse != null && undoManager != null)
                undoManager.Add((IOleUndoUnit)reverse.UnitObject);
        }
        internal string GetDescription()
        {
            return Description ?? string.Empty;
        }

        public IUndoUnitObject UnitObject { get { return _UnitObject; } }

        /// <summary>The COM face of a managed undo unit.</summary>
        [ComVisible(true)]
        internal class UndoUnitObject : IOleUndoUnit, IUndoUnitObject
        {
            readonly UndoUnit _Owner;

            public UndoUnitObject(UndoUnit owner)
            {
                _Owner = owner;
            }

            public IUndoUnit Owner { get { return _Owner; } }

            public void Do(IOleUndoManager pUndoManager)
            {
                _Owner.Do(pUndoManager);
            }
            public void GetDescription(out string pBstr)
            {
                pBstr = _Owner.GetDescription();
            }
            public void GetUnitType(out Guid pClsid, out int plID)
            {
                pClsid = _Owner.GetType().GUID;
                plID = 0;
            }
            public void OnNextAdd()
            {
            }
        }
    }
}
