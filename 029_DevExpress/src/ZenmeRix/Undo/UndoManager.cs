/*
 * Wraps an OLE undo manager so callers can list, inspect and replay the entries of its undo and
 * redo stacks as IUndoRedoAction objects. Each query enumerates the stack again into raw COM
 * pointers. Each pointer becomes a wrapper: a direct interop one, or a reflection-based one when
 * the unit's managed object implements one of the listed interface names instead. Each wrapper is
 * stamped with its position and stack kind, and the pointers are then released. Undo and Redo
 * enumerate once more and act only when the stored position still holds the same unit object, so a
 * wrapper stays usable only until the stack changes.
 */
using DevExpress.CodeRush.Interop.OLE;
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Linq;
using Helpers = DevExpress.CodeRush.Interop.OLE.Helpers;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Core;
using ComUtilities = DevExpress.CodeRush.Win32.ComUtilities;
using IOleUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit;
using IOleParentUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleParentUndoUnit;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.Undo
{
    /// <summary>
    /// Holds no stack state of its own: every member queries the wrapped manager afresh, so each
    /// result reflects the stack at the moment of the call.
    /// </summary>
    internal class UndoManager : IUndoManager
    {   
        /// <summary>
        /// Set by the constructor, which rejects null. It is exposed through OleUndoManager and
        /// reached as the DevExpress interop interface through DxUndoManager.
        /// </summary>
        private Microsoft.VisualStudio.OLE.Interop.IOleUndoManager m_OleUndoManager;
        /// <summary>
        /// Full interface names that FindManagedParentUndoUnit tries in order when a unit's managed
        /// object cannot be cast to the Microsoft interop IOleParentUndoUnit. The first name the
        /// object's type implements is the one used for reflection.
        /// </summary>
        private string[] m_OleParentUndoUnitTypes = new string[] { "Microsoft.VisualStudio.Interop.IOleParentUndoUnit", "Microsoft.VisualStudio.XmlDesigner.Interop.IOleParentUndoUnit" };
        /// <summary>
        /// Full interface names that FindManagedUndoUnit tries in order when a unit's managed
        /// object cannot be cast to the Microsoft interop IOleUndoUnit.
        /// </summary>
        private string[] m_OleUndoUnitTypes = new string[] { "Microsoft.VisualStudio.Interop.IOleUndoUnit", "Microsoft.VisualStudio.XmlDesigner.Interop.IOleUndoUnit" };

        internal UndoManager(Microsoft.VisualStudio.OLE.Interop.IOleUndoManager oleUndoManager)
        {
            if (oleUndoManager == null)
                throw new ArgumentNullException("oleUndoManager");
            m_OleUndoManager = oleUndoManager;
        }

        /// <summary>
        /// Returns a reflection-based wrapper bound to the first listed name the object's runtime
        /// type implements. GetInterface with ignoreCase false matches that name case-sensitively.
        /// A null object, or one implementing none of the names, gives null.
        /// </summary>
        private ReflectedParentUndoRedoAction FindManagedParentUndoUnit(object oleParentUndoUnit)
        {
            if (oleParentUndoUnit == null)
                return null;

            foreach (string parentUndoUnitType in m_OleParentUndoUnitTypes)
                if (oleParentUndoUnit.GetType().GetInterface(parentUndoUnitType, false) != null)
                    return new ReflectedParentUndoRedoAction(this, oleParentUndoUnit, parentUndoUnitType);

            return null;
        }

        /// <summary>
        /// Same search as FindManagedParentUndoUnit, using the standard undo unit names and giving
        /// a standard reflected wrapper.
        /// </summary>
        private ReflectedStandardUndoRedoAction FindManagedUndoUnit(object oleUndoUnit)
        {
            if (oleUndoUnit == null)
                return null;

            foreach (string undoUnitType in m_OleUndoUnitTypes)
                if (oleUndoUnit.GetType().GetInterface(undoUnitType, false) != null)
                    return new ReflectedStandardUndoRedoAction(this, oleUndoUnit, undoUnitType);

            return null;
        }

        /// <summary>
        /// Shared by GetUndoAction and GetRedoAction. An index outside 0..Length-1 throws instead
        /// of returning null; for example, index 3 on a two-element array throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private IUndoRedoAction GetActionFromArray(IUndoRedoAction[] array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (index < 0 || index >= array.Length)
                throw new ArgumentOutOfRangeException("index", index, "Index out of range");
            return array[index];
        }

        /// <summary>
        /// A zero pointer is logged and gives null, which UndoRedoActionsFromComEnum drops. The
        /// parent interface is tested first because an OLE parent undo unit is also an undo unit,
        /// so testing it first picks the more specific wrapper; every other unit goes to
        /// GetUndoUnitAction.
        /// </summary>
        private IUndoRedoAction GetUndoRedoActionFromOleUnit(IntPtr comPtr)
        {
            if (comPtr == IntPtr.Zero)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendWarningWithStackTrace("'comPtr' is null.");
                return null;
            }
            else if (ComUtilities.HasInterface(comPtr, typeof(IOleParentUndoUnit)))
                return GetParentUndoUnitAction(comPtr);
            else
                return GetUndoUnitAction(comPtr);
        }

        private IUndoRedoAction GetUndoUnitAction(IntPtr comPtr)
        {
            // Gets the runtime object for the COM unit. The pointer itself stays owned by the
            // caller, which releases it afterwards through ReleaseComPtrs.
            var managedObject = Marshal.GetObjectForIUnknown(comPtr);
            var msUndoUnit = managedObject as IOleUndoUnit;
            // A successful cast to the Microsoft interop interface gives the direct wrapper.
            // Otherwise the object may implement an interface of the same shape declared in
            // another assembly, which only the reflected wrapper can call.
            if (msUndoUnit != null)
                return new MsStandardUndoRedoAction(this, msUndoUnit);
            else
            {
                var managedUndoUnit = FindManagedUndoUnit(managedObject);
                if (managedUndoUnit != null)
                    return managedUndoUnit;
				// Neither path matched, so the unit is logged and returned as null to be skipped.
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'unit' implements IOleUndoUnit via a different managed interface than {0}.", typeof(IOleUndoUnit).FullName);
                return null;
            }
        }

        private IUndoRedoAction GetParentUndoUnitAction(IntPtr comPtr)
        {
            var managedObject = Marshal.GetObjectForIUnknown(comPtr);
            // Same choice as GetUndoUnitAction: the direct parent wrapper when the cast works,
            // otherwise a reflected parent wrapper found by interface name.
            var msParentUndoUnit = managedObject as IOleParentUndoUnit;
            if (msParentUndoUnit != null)
                return new MsParentUndoRedoAction(this, msParentUndoUnit);
            else
            {
                var managedParentUndoUnit = FindManagedParentUndoUnit(managedObject);
                if (managedParentUndoUnit != null)
                    return managedParentUndoUnit;
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'unit' implements IOleParentUndoUnit via a different managed interface than {0}.", typeof(IOleParentUndoUnit).FullName);
                return null;
            }
        }

        /// <summary>
        /// Turns one enumerator into stamped wrappers. Index and Type are read-only on
        /// IUndoRedoAction, so they are set through IUndoRedoActionAccess; Undo and Redo later look
        /// up units by that Index. The finally block releases every pointer GetUnits returned, even
        /// when wrapping throws.
        /// </summary>
        private IUndoRedoAction[] UndoRedoActionsFromComEnum(DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits comEnum, UndoRedoActionType type)
        {
            var units = GetUnits(comEnum);
            try
            {
                var result = new IUndoRedoAction[units.Length];
                for (int i = 0; i < units.Length; i++)
                {
                    var action = GetUndoRedoActionFromOleUnit(units[i]);
                    // GetUndoRedoActionFromOleUnit returns null when a unit implements neither the
                    // interop interface nor one of the reflected interface names; such units are
                    // left out of the result.
                    if (action == null)
                        continue;
                    // The cast succeeds for every wrapper the Get...Action methods create, since
                    // all of them derive from UndoRedoAction.
                    var access = (IUndoRedoActionAccess)action;
                    access.SetIndex(i);
                    access.SetType(type);
                    result[i] = action;
                }
                // Removes the empty slots left by skipped units, so the result can be shorter than
                // the unit count. With units A, X and B where X is skipped, the result is [A, B],
                // carrying indices 0 and 2.
                return result.Where(a => a != null).ToArray();
            }
            finally
            {
                ReleaseComPtrs(units);
            }
        }

        /// <summary>
        /// Drains the enumerator in batches of up to 10 pointers, copying into a larger new array
        /// each round. For example, 23 units arrive as batches of 10, 10 and 3, giving arrays of
        /// length 10, 20 and 23. The loop stops on a failed call or an empty batch, and the caller
        /// owns the returned pointers.
        /// </summary>
        private IntPtr[] GetUnits(DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits comEnum)
        {
            if (comEnum == null)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendWarningWithStackTrace("'comEnum' is null.");
                return new IntPtr[0];
            }
            var result = new IntPtr[0];
            // This buffer is reused for every batch. Only the first pulFetched entries of each
            // batch are copied out, so stale entries from an earlier batch are never read.
            IntPtr[] ptrs = new IntPtr[10];
            uint pulFetched;
            while (HResult.Succeeded(comEnum.Next(10, ptrs, out pulFetched)) && (pulFetched > 0))
            {
                var temp = new IntPtr[result.Length + pulFetched];
                Array.Copy(result, 0, temp, 0, result.Length);
                Array.Copy(ptrs, 0, temp, result.Length, (int)pulFetched);
                result = temp;
            }
            // The enumerator yields units top of stack first, so index 0 is the most recent unit;
            // Index, LastUndoAction, LastRedoAction and Undo/Redo all rely on this same ordering
            // being used by GetUnits for every call.
            return result;
        }

        /// <summary>
        /// Releases one COM reference per pointer, balancing the reference each pointer carries
        /// from the enumerator. The pointers must not be used after this call.
        /// </summary>
        private void ReleaseComPtrs(IntPtr[] comPtrs)
        {
            if (comPtrs == null)
                return;

            for (int i = 0; i < comPtrs.Length; i++)
                Marshal.Release(comPtrs[i]);
        }

        /// <summary>
        /// Views the stored manager through the DevExpress interop declaration, whose enumerators
        /// hand back raw IntPtr units that this class wraps and releases itself. The as cast gives
        /// null if the object cannot be viewed through that interface.
        /// </summary>
        private DevExpress.CodeRush.Interop.OLE.IOleUndoManager DxUndoManager
        {
            get { return m_OleUndoManager as DevExpress.CodeRush.Interop.OLE.IOleUndoManager; }
        }

        /// <summary>
        /// Used only by Redo, which needs a raw pointer to pass back to RedoTo. On failure it logs
        /// and returns an empty array, which makes any stored index fail the match.
        /// </summary>
        private IntPtr[] GetRedoUnits()
        {
            DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits enumUndoable;
            if (HResult.Failed(DxUndoManager.EnumRedoable(out enumUndoable)))
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendError("Error inside IOleUndoManager.EnumRedoable().");
                return new IntPtr[0];
            }
            else
                return GetUnits(enumUndoable);
        }

        /// <summary>
        /// Used only by Undo, for the same reason as GetRedoUnits.
        /// </summary>
        private IntPtr[] GetUndoUnits()
        {
            DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits enumUndoable;
            if (HResult.Failed(DxUndoManager.EnumUndoable(out enumUndoable)))
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendError("Error inside IOleUndoManager.EnumUndoable().");
                return new IntPtr[0];
            }
            else
                return GetUnits(enumUndoable);
        }

        #region IUndoManager Members

        public Microsoft.VisualStudio.OLE.Interop.IOleUndoManager OleUndoManager
        {
            get { return m_OleUndoManager; }
        }

        /// <summary>
        /// Each call builds fresh wrappers from the current redo stack. A failed enumeration is
        /// logged and gives an empty array rather than throwing.
        /// </summary>
        public IUndoRedoAction[] GetRedoActions()
        {
            DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits enumUndoable;
            if (HResult.Failed(DxUndoManager.EnumRedoable(out enumUndoable)))
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendError("Error inside IOleUndoManager.EnumRedoable().");
                return new IUndoRedoAction[0];
            }
            else
                return UndoRedoActionsFromComEnum(enumUndoable, UndoRedoActionType.RedoAction);
        }

        /// <summary>
        /// Returns the first maxCount actions of a fresh enumeration. With 5 actions, maxCount 3
        /// gives the first three, maxCount 8 gives all five, and a count of zero gives an empty
        /// array.
        /// </summary>
        public IUndoRedoAction[] GetRedoActions(int maxCount)
        {
            var actions = this.GetRedoActions();
            int resultCount = Math.Min(maxCount, actions.Length);
            if (resultCount == 0)
                return new IUndoRedoAction[0];
            var result = new IUndoRedoAction[resultCount];
            Array.Copy(actions, 0, result, 0, resultCount);
            return result;
        }

        public IUndoRedoAction[] GetUndoActions()
        {
            DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits enumUndoable;
            if (HResult.Failed(DxUndoManager.EnumUndoable(out enumUndoable)))
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendError("Error inside IOleUndoManager.EnumUndoable().");
                return new IUndoRedoAction[0];
            }
            else
                return UndoRedoActionsFromComEnum(enumUndoable, UndoRedoActionType.UndoAction);
        }

        /// <summary>
        /// Same trimming as the redo overload, applied to a fresh undo enumeration.
        /// </summary>
        public IUndoRedoAction[] GetUndoActions(int maxCount)
        {
            var actions = this.GetUndoActions();
            int resultCount = Math.Min(maxCount, actions.Length);
            if (resultCount == 0)
                return new IUndoRedoAction[0];
            var result = new IUndoRedoAction[resultCount];
            Array.Copy(actions, 0, result, 0, resultCount);
            return result;
        }

        /// <summary>
        /// Enumerates the whole stack on every call and then indexes into the filtered array.
        /// Because skipped units are removed, the position used here can differ from the returned
        /// action's Index.
        /// </summary>
        public IUndoRedoAction GetRedoAction(int index)
        {
            return GetActionFromArray(GetRedoActions(), index);
        }

        public IUndoRedoAction GetUndoAction(int index)
        {
            return GetActionFromArray(GetUndoActions(), index);
        }

        /// <summary>
        /// Checks in order that the action is present, belongs to this manager and came from the
        /// redo stack, logging and returning on the first failure. It then enumerates the redo
        /// stack again and proceeds only if the unit at the action's Index is the very object the
        /// action wraps. A wrapper kept across stack changes is therefore refused rather than used
        /// to redo the wrong unit.
        /// </summary>
        public void Redo(IUndoRedoAction action)
        {
            if (action == null)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is null.");
                return;
            }
            if (action.UndoManager != this)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is not owned by this undo manager.");
                return;
            }
            if (action.Type != UndoRedoActionType.RedoAction)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is not an redo action.");
                return;
            }
            var units = GetRedoUnits();
            bool isMatch = false;
            if (action.Index >= 0 && action.Index < units.Length)
                isMatch = action.Object == Marshal.GetObjectForIUnknown(units[action.Index]);

            try
            {
                if (!isMatch)
                {
					DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' does not exist at the same position on the redo stack. Do not store references to IUndoRedoAction instances and use them later.");
                    return;
                }
                // RedoTo redoes units from the top of the redo stack down to and including this
                // one.
                DxUndoManager.RedoTo(units[action.Index]);
            }
            finally
            {
                // Runs both on the mismatch return and after RedoTo, so the pointers from
                // GetRedoUnits are released once on either path.
                ReleaseComPtrs(units);
            }
        }

        /// <summary>
        /// Same checks and identity match as Redo, applied to the undo stack and its UndoAction
        /// type.
        /// </summary>
        public void Undo(IUndoRedoAction action)
        {
            if (action == null)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is null.");
                return;
            }
            if (action.UndoManager != this)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is not owned by this undo manager.");
                return;
            }
            if (action.Type != UndoRedoActionType.UndoAction)
            {
				DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' is not an undo action.");
                return;
            }
            var units = GetUndoUnits();
            bool isMatch = false;
            if (action.Index >= 0 && action.Index < units.Length)
                isMatch = action.Object == Marshal.GetObjectForIUnknown(units[action.Index]);

            try
            {
                if (!isMatch)
                {
					DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("'action' does not exist at the same position on the undo stack. Do not store references to IUndoRedoAction instances and use them later.");
                    return;
                }
                // UndoTo undoes units from the top of the undo stack down to and including this
                // one.
                DxUndoManager.UndoTo(units[action.Index]);
            }
            finally
            {
                ReleaseComPtrs(units);
            }
        }

        /// <summary>
        /// First entry of a fresh enumeration, or null when the stack is empty or none of its units
        /// could be wrapped.
        /// </summary>
        public IUndoRedoAction LastRedoAction
        {
            get
            {
                var array = this.GetRedoActions();
                return (array.Length == 0) ? null : array[0];
            }
        }

        public IUndoRedoAction LastUndoAction
        {
            get
            {
                var array = this.GetUndoActions();
                return (array.Length == 0) ? null : array[0];
            }
        }

        /// <summary>
        /// Counts wrappers, not raw units, so units that could not be wrapped are left out. Each
        /// read enumerates the whole stack.
        /// </summary>
        public int RedoCount
        {
            get { return this.GetRedoActions().Length; }
        }

        public int UndoCount
        {
            get { return this.GetUndoActions().Length; }
        }

        /// <summary>
        /// A null action is passed straight through, which under OLE undo manager rules discards
        /// both the undo and the redo stack. Otherwise only actions wrapping a Microsoft interop
        /// parent unit are forwarded. Standard and reflected actions return without discarding
        /// anything.
        /// </summary>
        public void DiscardFrom(IUndoRedoAction action)
        { 
            if (action == null)
            {
                m_OleUndoManager.DiscardFrom(null);
                return;
            }
            var parentUndoUnitAction = action as MsParentUndoRedoAction;
            if (parentUndoUnitAction == null)
                return;
            var oleParentUndoUnit = parentUndoUnitAction.Object as IOleParentUndoUnit;
            if (oleParentUndoUnit != null && m_OleUndoManager != null)
                m_OleUndoManager.DiscardFrom(oleParentUndoUnit);

        }



        #endregion

        #region Implementation Classes
        /// <summary>
        /// Common base for the four wrappers. It holds the owning manager, which Undo and Redo
        /// compare against, plus the position and stack kind stamped after construction. Index and
        /// Type keep their default values until SetIndex and SetType run.
        /// </summary>
        private abstract class UndoRedoAction : IUndoRedoAction, IUndoRedoActionAccess
        {
            private UndoManager m_UndoManager;

            private int m_Index;
            private UndoRedoActionType m_Type;

            public UndoRedoAction(UndoManager undoManager)
            {
                if (undoManager == null)
                    throw new ArgumentNullException("undoManager");
                m_UndoManager = undoManager;
            }

            public abstract string Description { get; }

            public abstract object Object { get; }

            /// <summary>
            /// Delegates to Description, so printing a wrapper calls into the COM unit.
            /// </summary>
            public override string ToString()
            {
                return this.Description;
            }

            #region IUndoRedoAction Members

            public IUndoManager UndoManager
            {
                get { return m_UndoManager; }
            }

            public int Index
            {
                get { return m_Index; }
            }

            public UndoRedoActionType Type
            {
                get { return m_Type; }
            }

            /// <summary>
            /// Public only to satisfy IUndoRedoActionAccess; UndoRedoActionsFromComEnum calls it
            /// once per new wrapper.
            /// </summary>
            public void SetIndex(int value)
            {
                m_Index = value;
            }

            public void SetType(UndoRedoActionType value)
            {
                m_Type = value;
            }

            /// <summary>
            /// Gives the owning helper unit when the wrapped object is a Helpers.IUndoUnitObject,
            /// and null otherwise.
            /// </summary>
            public Helpers.IUndoUnit UndoUnit
            {
                get
                {
                    var managedUnit = this.Object as Helpers.IUndoUnitObject;
                    return (managedUnit == null) ? null : managedUnit.Owner;
                }
            }
            #endregion
        }

        /// <summary>
        /// Wraps a unit reached through the Microsoft interop IOleUndoUnit and calls it directly.
        /// </summary>
        private class MsStandardUndoRedoAction : UndoRedoAction
        {
            private IOleUndoUnit m_OleUndoUnit;

            public MsStandardUndoRedoAction(UndoManager undoManager, IOleUndoUnit oleUndoUnit)
                : base(undoManager)
            {
                if (oleUndoUnit == null)
                    throw new ArgumentNullException("oleUndoUnit");
                m_OleUndoUnit = oleUndoUnit;
            }

            public override string Description
            {
                get
                {
                    string result;
                    m_OleUndoUnit.GetDescription(out result);
                    // A null description becomes an empty string. Every Description implementation
                    // in this class returns a non-null string, so ToString never returns null.
                    if (result == null)
                        result = string.Empty;
                    return result;
                }
            }

            public override object Object
            {
                get { return m_OleUndoUnit; }
            }
        }

        /// <summary>
        /// Parent-unit counterpart of MsStandardUndoRedoAction. DiscardFrom forwards only actions
        /// of this type.
        /// </summary>
        private class MsParentUndoRedoAction : UndoRedoAction
        {
            private IOleParentUndoUnit m_OleParentUndoUnit;

            public MsParentUndoRedoAction(UndoManager undoManager, IOleParentUndoUnit oleParentUndoUnit)
                : base(undoManager)
            {
                if (oleParentUndoUnit == null)
                    throw new ArgumentNullException("oleParentUndoUnit");
                m_OleParentUndoUnit = oleParentUndoUnit;
            }

            public override string Description
            {
                get
                {
                    string result;
                    m_OleParentUndoUnit.GetDescription(out result);
                    if (result == null)
                        result = string.Empty;
                    return result;
                }
            }
            public override object Object
            {
                get { return m_OleParentUndoUnit; }
            }
        }
        /// <summary>
        /// Gives write access to the position and stack kind, kept apart from the read-only
        /// IUndoRedoAction members. UndoRedoActionsFromComEnum casts every new wrapper to this
        /// interface, so each wrapper type must implement it.
        /// </summary>
        internal interface IUndoRedoActionAccess
        {
            void SetIndex(int value);
            void SetType(UndoRedoActionType value);
            object Object { get; }
        }

        /// <summary>
        /// Wraps a unit whose managed object implements one of the listed interface names but not
        /// the Microsoft interop type, and calls its GetDescription through reflection.
        /// </summary>
        private class ReflectedStandardUndoRedoAction : UndoRedoAction
        {
            private object m_OleUndoUnit;
            private string m_InterfaceTypeName;
            private System.Reflection.MethodInfo m_GetDescription;

            public ReflectedStandardUndoRedoAction(UndoManager undoManager, object oleUndoUnit, string interfaceTypeName)
                : base(undoManager)
            {
                if (oleUndoUnit == null)
                    throw new ArgumentNullException("oleUndoUnit");
                 if (DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(interfaceTypeName))
                    throw new ArgumentException("'interfaceTypeName' is null or empty.", "interfaceTypeName");
                // Rejects an object whose type lacks the named interface, so the interface-map
                // lookup in GetDescriptionMethod has an interface to start from.
                if (oleUndoUnit.GetType().GetInterface(interfaceTypeName, false) == null)
                    throw new ArgumentException(string.Format("'{0}' does not implement '{1}'.", oleUndoUnit.GetType().FullName, interfaceTypeName), "oleUndoUnit");
                m_OleUndoUnit = oleUndoUnit;
                m_InterfaceTypeName = interfaceTypeName;
            }

            /// <summary>
            /// Finds, through the type's interface map, the method that implements the interface's
            /// GetDescription, and caches it. When none is found the field stays null and the
            /// lookup runs again on the next call.
            /// </summary>
            private System.Reflection.MethodInfo GetDescriptionMethod()
            {
                if (m_GetDescription == null)
                {
                    Type managedType = m_OleUndoUnit.GetType();
                    if (managedType != null)
                    {
                        Type interfaceType = managedType.GetInterface(m_InterfaceTypeName);
                        if (interfaceType != null)
                        {
                            var map = managedType.GetInterfaceMap(interfaceType);
                            for (int i = 0; i < map.InterfaceMethods.Length; i++)
                            {
                                if (map.InterfaceMethods[i].Name == "GetDescription")
                                {
                                    m_GetDescription = map.TargetMethods[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                return m_GetDescription;
            }

            public override string Description
            {
                get
                {
                    System.Reflection.MethodInfo method = GetDescriptionMethod();
                    if (method == null)
                    {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not find IOleUndoUnit.GetDescription() method on '{0}'.", m_OleUndoUnit.GetType().FullName);
                        return string.Empty;
                    }
                    var methodParams = method.GetParameters();
                    Type[] paramTypes = new Type[methodParams.Length];
                    for (int i = 0; i < methodParams.Length; i++)
                        paramTypes[i] = methodParams[i].ParameterType;
                    // The implementing method may have either of two shapes. One is string
                    // GetDescription(), where a failing HRESULT surfaces as an exception; the
                    // other is int GetDescription(out string), where the HRESULT is returned. Any
                    // other shape is logged and gives an empty string.
                    if (method.ReturnType == typeof(string) && methodParams.Length == 0)
                    {
                        var result = method.Invoke(m_OleUndoUnit, null);
                        if (result == null || result.GetType() != typeof(string))
                            return string.Empty;
                        return (string)result;
                    }
                    else if (method.ReturnType == typeof(int) && methodParams.Length == 1 && paramTypes[0].IsByRef && paramTypes[0].GetElementType() == typeof(string))
                    {
                        object[] parameters = new object[1];
                        // Invoke writes the out value back into parameters[0]; the returned int is
                        // not examined.
                        method.Invoke(m_OleUndoUnit, parameters);
                        if (parameters[0] == null || parameters[0].GetType() != typeof(string))
                            return string.Empty;
                        return (string)parameters[0];
                    }
                    else
                    {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not understand IOleUndoUnit.GetDescription() method on '{0}'.", m_OleUndoUnit.GetType().FullName);
                        return string.Empty;
                    }
                }
            }

            public override object Object
            {
                get { return m_OleUndoUnit; }
            }
        }

        /// <summary>
        /// Reflection counterpart for parent units, working the same way as
        /// ReflectedStandardUndoRedoAction but with the parent interface names.
        /// </summary>
        private class ReflectedParentUndoRedoAction : UndoRedoAction
        {
            private object m_OleParentUndoUnit;
            private string m_InterfaceTypeName;
            private System.Reflection.MethodInfo m_GetDescription;

            public ReflectedParentUndoRedoAction(UndoManager undoManager, object oleParentUndoUnit, string interfaceTypeName)
                : base(undoManager)
            {
                if (oleParentUndoUnit == null)
                    throw new ArgumentNullException("oleParentUndoUnit");
                 if (DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(interfaceTypeName))
                    throw new ArgumentException("'interfaceTypeName' is null or empty.", "interfaceTypeName");
                // GetInterface without the ignoreCase argument also matches case-sensitively, so
                // this check agrees with FindManagedParentUndoUnit.
                if (oleParentUndoUnit.GetType().GetInterface(interfaceTypeName) == null)
                    throw new ArgumentException(string.Format("'{0}' does not implement '{1}'.", oleParentUndoUnit.GetType().FullName, interfaceTypeName), "oleUndoUnit");
                m_OleParentUndoUnit = oleParentUndoUnit;
                m_InterfaceTypeName = interfaceTypeName;
            }

            /// <summary>
            /// Same lazy interface-map lookup and caching as the standard reflected wrapper.
            /// </summary>
            private System.Reflection.MethodInfo GetDescriptionMethod()
            {
                if (m_GetDescription == null)
                {
                    Type managedType = m_OleParentUndoUnit.GetType();
                    if (managedType != null)
                    {
                        Type interfaceType = managedType.GetInterface(m_InterfaceTypeName);
                        if (interfaceType != null)
                        {
                            var map = managedType.GetInterfaceMap(interfaceType);
                            for (int i = 0; i < map.InterfaceMethods.Length; i++)
                            {
                                if (map.InterfaceMethods[i].Name == "GetDescription")
                                {
                                    m_GetDescription = map.TargetMethods[i];
                                    break;
                                }
                            }
                        }
                    }
                }
                return m_GetDescription;
            }

            public override string Description
            {
                get
                {
                    System.Reflection.MethodInfo method = GetDescriptionMethod();
                    if (method == null)
                    {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not find IOleParentUndoUnit.GetDescription() method on '{0}'.", m_OleParentUndoUnit.GetType().FullName);
                        return string.Empty;
                    }
                    var methodParams = method.GetParameters();
                    Type[] paramTypes = new Type[methodParams.Length];
                    for (int i = 0; i < methodParams.Length; i++)
                        paramTypes[i] = methodParams[i].ParameterType;
                    // Accepts the same two GetDescription shapes as the standard reflected
                    // wrapper; any other shape is logged and gives an empty string.
                    if (method.ReturnType == typeof(string) && methodParams.Length == 0)
                    {
                        var result = method.Invoke(m_OleParentUndoUnit, null);
                        if (result == null || result.GetType() != typeof(string))
                            return string.Empty;
                        return (string)result;
                    }
                    else if (method.ReturnType == typeof(int) && methodParams.Length == 1 && paramTypes[0].IsByRef && paramTypes[0].GetElementType() == typeof(string))
                    {
                        object[] parameters = new object[1];
                        method.Invoke(m_OleParentUndoUnit, parameters);
                        if (parameters[0] == null || parameters[0].GetType() != typeof(string))
                            return string.Empty;
                        return (string)parameters[0];
                    }
                    else
                    {
						DevExpress.CodeRush.Diagnostics.Core.Log.SendErrorWithStackTrace("Could not understand IOleParentUndoUnit.GetDescription() method on '{0}'.", m_OleParentUndoUnit.GetType().FullName);
                        return string.Empty;
                    }
                }
            }

            public override object Object
            {
                get { return m_OleParentUndoUnit; }
            }
        }
        #endregion
    }
}
