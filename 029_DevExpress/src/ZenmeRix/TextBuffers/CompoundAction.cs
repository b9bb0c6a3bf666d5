/*
 * Wraps a run of edits as one compound undoable action: a constructor or Initialize opens it
 * through the subclass's Open, and the result is kept as the open flag. ICompoundAction.Close or
 * Abort then finish it only while that flag is set, and Dispose closes it. Helpers push a
 * selection-saving undo unit onto a text document's OLE undo manager.
 */
using System;

namespace DevExpress.ZenmeRix.TextBuffers
{
    abstract class CompoundAction : ICompoundAction, IDisposable
    {
        /// <summary>
        /// Set from Open's result and cleared only when Close or Abort report success, so a failed
        /// finish leaves the action open and a later call tries again.
        /// </summary>
        private bool m_IsOpen;
        /// <summary>
        /// Remembered at open time and passed to Close.
        /// </summary>
        private bool m_SaveSelection;

        /// <summary>
        /// Opens nothing, so a subclass must call Initialize itself; otherwise the flag stays false
        /// and Close, Abort and Dispose do nothing.
        /// </summary>
        protected CompoundAction(){
        }

        public CompoundAction(string description)
             : this(description, false)
        { }

        public CompoundAction(string description, bool saveSelection){
            Initialize(description, saveSelection);
        }
        public CompoundAction(string description, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection){
            Initialize(description, topLine, selection);
        }
        public CompoundAction(string description, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection, string fileName){
            Initialize(description, topLine, selection, fileName);
        }

        protected abstract bool Abort();
        protected abstract bool Close(bool saveSelection);
        protected abstract bool Open(string description, bool saveSelection);
        protected abstract bool Open(string description, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection, string fileName);

        protected void Initialize(string description, bool saveSelection){
            // A null description becomes an empty string before it reaches Open.
            if (description == null)
                description = string.Empty;
            m_SaveSelection = saveSelection;
            m_IsOpen = Open(description, saveSelection);
        }

        protected void Initialize(string description, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection) {
            Initialize(description, topLine, selection, null);
        }

        protected void Initialize(string description, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection, string fileName){
            if (description == null)
                description = string.Empty; 
            // The overloads taking a top line and selection always save the selection, so the
            // later Close receives true.
            m_SaveSelection = true;
            m_IsOpen = Open(description, topLine, selection, fileName);
        }

        protected void AddSaveSelectionUndoUnit(DevExpress.CodeRush.Core.TextDocument textDocument){
            // A null document or a missing undo manager skips the unit without error.
            if (textDocument == null)
                return;
            Microsoft.VisualStudio.OLE.Interop.IOleUndoManager undoManager = textDocument.UndoManager;
            if (undoManager == null)
                return;
            DevExpress.CodeRush.Core.SaveSelectionUndoUnit unit = new DevExpress.CodeRush.Core.SaveSelectionUndoUnit(textDocument);
            AddUnit(undoManager, unit);
        }

        protected void AddSaveSelectionUndoUnit(DevExpress.CodeRush.Core.TextDocument textDocument, int topLine, DevExpress.CodeRush.StructuralParser.SourceRange selection){
            if (textDocument == null)
                return;
            Microsoft.VisualStudio.OLE.Interop.IOleUndoManager undoManager = textDocument.UndoManager;
            if (undoManager == null)
                return;
            DevExpress.CodeRush.Core.SaveSelectionUndoUnit unit = new DevExpress.CodeRush.Core.SaveSelectionUndoUnit(textDocument, topLine, selection);
            AddUnit(undoManager, unit);
        }

        private void AddUnit(Microsoft.VisualStudio.OLE.Interop.IOleUndoManager undoManager, DevExpress.CodeRush.Interop.OLE.Helpers.IUndoUnit unit){
            if (undoManager == null || unit == null)
                return;
            // The unit is added only when its UnitObject is an IOleUndoUnit; any other object is
            // skipped.
            Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit oleUnit = unit.UnitObject as Microsoft.VisualStudio.OLE.Interop.IOleUndoUnit;
            if (oleUnit != null)
                undoManager.Add(oleUnit);
        }

        void ICompoundAction.Abort(){
            if (!m_IsOpen)
                return;
            // Stays open if the subclass's Abort returns false.
            m_IsOpen = !Abort();
        }
        void ICompoundAction.Close(){
            if (!m_IsOpen)
                return;
            m_IsOpen = !Close(m_SaveSelection);
        }

        void IDisposable.Dispose(){
 	        ((ICompoundAction)this).Close();
        }
    }
}
