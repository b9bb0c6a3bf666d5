namespace DevExpress.CodeRush.Interop.OLE.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.OLE.Interop;

    /// <summary>
    /// An undo unit that holds other units, so that a group of edits undoes as one step. While it
    /// is open on an undo manager, the units the IDE adds go into it (or into the parent unit open
    /// inside it).
    /// </summary>
    public interface IParentUndoUnit : IUndoUnit
    {
    }

    public class ParentUndoUnit : UndoUnit, IParentUndoUnit
    {
        const int S_OK = 0;
        const int S_FALSE = 1;
        const int E_INVALIDARG = unchecked((int)0x80070057);

        readonly string _Description;
        readonly List<IOleUndoUnit> _Children = new List<IOleUndoUnit>();
        IOleParentUndoUnit _OpenChild;

        public ParentUndoUnit()
            : this(string.Empty)
        {
        }
        public ParentUndoUnit(string description)
        {
            _Description = description ?? string.Empty;
        }

        /// <summary>Runs before the group's units are undone (or redone).</summary>
        protected virtual void BeforeDo()
        {
        }
        /// <summary>Runs after the group's units are undone (or redone), also when one of them threw.</summary>
        protected virtual void AfterDo()
        {
        }
        /// <summary>The group that collects the reverse units: a unit of the same kind.</summary>
        protected virtual IParentUndoUnit NewInstance(string description)
        {
            return new ParentUndoUnit(description);
        }

        internal override UndoUnitObject CreateUnitObject()
        {
            return new ParentUndoUnitObject(this);
        }

        /// <summary>The units of the group, in the order they were added.</summary>
        public int Count { get { return _Children.Count; } }

        protected override string Description { get { return _Description; } }
        protected override void Execute()
        {
            Do(null);
        }
        protected override UndoUnit ReverseUnit()
        {
            return null;
        }

        /// <summary>
        /// Undoes the children from the last to the first inside a new parent unit of the same name,
        /// which collects their reverse units, so the whole group redoes as one step too.
        /// </summary>
        internal override void Do(IOleUndoManager undoManager)
        {
            IParentUndoUnit reverse = NewInstance(_Description);
            IOleParentUndoUnit reverseObject = (IOleParentUndoUnit)reverse.UnitObject;
            BeforeDo();
            if (undoManager != null)
                undoManager.Open(reverseObject);
            try
            {
                for (int i = _Children.Count - 1; i >= 0; i--)
                    _Children[i].Do(undoManager);
            }
            finally
            {
                if (undoManager != null)
                    undoManager.Close(reverseObject, 1);
                AfterDo();
            }
        }

        void Open(IOleParentUndoUnit unit)
        {
            if (_OpenChild != null)
                _OpenChild.Open(unit);
            else
                _OpenChild = unit;
        }
        int Close(IOleParentUndoUnit unit, int commit)
        {
            if (_OpenChild == null)
                return S_FALSE;
            // A parent open inside the open child is closed by that child.
            int hr = _OpenChild.Close(unit, commit);
            if (hr != S_FALSE)
                return hr;
            if (!ReferenceEquals(_OpenChild, unit))
                return E_INVALIDARG;
            _OpenChild = null;
            if (commit != 0)
                _Children.Add(unit);
            return S_OK;
        }
        void Add(IOleUndoUnit unit)
        {
            if (unit == null)
                throw new COMException("No undo unit to add.", E_INVALIDARG);
            if (_OpenChild != null)
            {
                _OpenChild.Add(unit);
                return;
            }
            _Children.Add(unit);
            unit.OnNextAdd();
        }
        int FindUnit(IOleUndoUnit unit)
        {
            foreach (IOleUndoUnit child in _Children)
            {
                if (ReferenceEquals(child, unit))
                    return S_OK;
                IOleParentUndoUnit parent = child as IOleParentUndoUnit;
                if (parent != null && parent.FindUnit(unit) == S_OK)
                    return S_OK;
            }
            return S_FALSE;
        }
        void GetParentState(out uint state)
        {
            if (_OpenChild != null)
                _OpenChild.GetParentState(out state);
            else
                state = 0;
        }

        [ComVisible(true)]
        class ParentUndoUnitObject : UndoUnitObject, IOleParentUndoUnit
        {
            readonly ParentUndoUnit _Parent;

            public ParentUndoUnitObject(ParentUndoUnit owner) : base(owner)
            {
                _Parent = owner;
            }

            public void Open(IOleParentUndoUnit pPUU) { _Parent.Open(pPUU); }
            public int Close(IOleParentUndoUnit pPUU, int fCommit) { return _Parent.Close(pPUU, fCommit); }
            public void Add(IOleUndoUnit pUU) { _Parent.Add(pUU); }
            public int FindUnit(IOleUndoUnit pUU) { return _Parent.FindUnit(pUU); }
            public void GetParentState(out uint pdwState) { _Parent.GetParentState(out pdwState); }
        }
    }
}
