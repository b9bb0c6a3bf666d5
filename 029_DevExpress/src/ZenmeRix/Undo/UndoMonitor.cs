/*
 * Wraps editor undo and redo commands in its own events and tracks linked undo transactions that
 * span several text buffers. Before a mapped command runs, an executing event may veto it and an
 * ExecutingAction is pushed. After the command runs, that entry is popped and the executed event
 * is raised unless the action was cancelled. Linked undo follows this order: LinkedUndoOpened,
 * then TextBufferChanged per edited buffer, then LinkedUndoClosed or LinkedUndoAborted. Closed
 * transactions are kept by ID, checked before each undo, and pruned on editor idle.
 */
namespace DevExpress.ZenmeRix.Undo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Core;
    using DevExpress.ZenmeRix.TextBuffers;
    using Log = DevExpress.CodeRush.Diagnostics.Core.Log;

    internal sealed class UndoMonitor : Monitor
    {
        #region Inner Types

        /// <summary>
        /// Carries from a command's executing notification to its executed notification the
        /// description of the batch's last action and whether the command was cancelled.
        /// </summary>
        private class ExecutingAction
        {
            public readonly String Description;
            public readonly Boolean Cancelled;

            public ExecutingAction(String description, Boolean cancelled)
            {
                Description = description;
                Cancelled = cancelled;
            }
        }

        /// <summary>
        /// A set of buffers edited while one linked undo was open, identified by a fresh Guid.
        /// Closing the transaction locks each buffer; disposing it saves and then unlocks them.
        /// </summary>
        private class LinkedUndoTransaction : DisposableObject
        {
            #region Inner Types

            /// <summary>
            /// Pairs a participating buffer with the lock taken on it. Lock and Unlock are
            /// idempotent, so repeated calls take or release at most one lock.
            /// </summary>
            private class ParticipatingTextBuffer
            {
                private TextBuffer m_TextBuffer;
                private ITextBufferLock m_Lock;

                public ParticipatingTextBuffer(TextBuffer textBuffer)
                {
                    if (textBuffer == null)
                        throw new System.ArgumentNullException("textBuffer");
                    m_TextBuffer = textBuffer;
                }

                public TextBuffer TextBuffer
                {
                    get { return m_TextBuffer; }
                }

                public void Lock()
                {
                    if (m_Lock != null)
                        return;
                    m_Lock = m_TextBuffer.AddLock();
                }

                public void Unlock()
                {
                    if (m_Lock == null)
                        return;
                    m_Lock.Release();
                    m_Lock = null;
                }
            }

            #endregion

            private Guid m_ID;
            /// <summary>
            /// Holds ParticipatingTextBuffer entries with no duplicates; it is set to null on
            /// dispose, which IsInvalid treats as invalid.
            /// </summary>
            private ArrayList m_ParticipatingTextBuffers = new ArrayList();

            public LinkedUndoTransaction()
            {
                m_ID = Guid.NewGuid();
            }

            private Boolean Contains(TextBuffer textBuffer)
            {
                foreach (ParticipatingTextBuffer participatingTextBuffer in m_ParticipatingTextBuffers)
                {
                    if (participatingTextBuffer.TextBuffer == textBuffer)
                        return true;
                }

                return false;
            }

            private TextBuffer[] GetParticipatingTextBuffers()
            {
                Int32 count = m_ParticipatingTextBuffers.Count;
                TextBuffer[] textBuffers = new TextBuffer[count];
                for (Int32 i = 0; i < count; i++)
                    textBuffers[i] = ((ParticipatingTextBuffer)m_ParticipatingTextBuffers[i]).TextBuffer;
                return textBuffers;
            }

            /// <summary>
            /// Saves the participating buffers through SaveItemsDialog before releasing their
            /// locks, then drops the list so IsInvalid returns true afterwards.
            /// </summary>
            protected override void Dispose(Boolean disposing)
            {
                if (disposing)
                {
                    SaveItemsDialog.SaveBuffers(GetParticipatingTextBuffers());

                    foreach (ParticipatingTextBuffer participatingTextBuffer in m_ParticipatingTextBuffers)
                        participatingTextBuffer.Unlock();
                    m_ParticipatingTextBuffers.Clear();
                    m_ParticipatingTextBuffers = null;
                }
            }

            /// <summary>
            /// Null and already-listed buffers are ignored, since Contains compares by reference,
            /// so a buffer edited many times is added once.
            /// </summary>
            public void AddTextBuffer(TextBuffer textBuffer)
            {
                if ((textBuffer == null) || Contains(textBuffer))
                    return;
                m_ParticipatingTextBuffers.Add(new ParticipatingTextBuffer(textBuffer));
            }

            /// <summary>
            /// Locks every buffer and tells its undo manager that this transaction's ID is closed;
            /// the locks are held until Dispose releases them.
            /// </summary>
            public void Closed()
            {
                foreach (ParticipatingTextBuffer participatingTextBuffer in m_ParticipatingTextBuffers)
                {
                    participatingTextBuffer.Lock();
                    participatingTextBuffer.TextBuffer.UndoManager.LinkedUndoClosed(m_ID);
                }
            }

            /// <summary>
            /// Returns the other participating buffers whose undo manager reports that it blocks
            /// this transaction, leaving out the buffer of the undo manager running the undo.
            /// Walking backwards lets RemoveAt drop items without shifting the ones not yet
            /// visited.
            /// </summary>
            public TextBuffer[] GetBlockingTextBuffers(TextBufferUndoManager invokedUndoManager)
            {
                ArrayList list = new ArrayList(GetParticipatingTextBuffers());
                for (Int32 i = list.Count - 1; i >= 0; i--)
                {
                    TextBuffer textBuffer = (TextBuffer)list[i];
                    if ((textBuffer == invokedUndoManager.TextBuffer) || !textBuffer.UndoManager.BlocksLinkedUndo(m_ID))
                        list.RemoveAt(i);
                }

                return (TextBuffer[])list.ToArray(typeof(TextBuffer));
            }

            /// <summary>
            /// Lifts the block, under this transaction's ID, on each buffer that
            /// GetBlockingTextBuffers reports.
            /// </summary>
            public void UnblockTextBuffers(TextBufferUndoManager invokedUndoManager)
            {
                TextBuffer[] blockingTextBuffers = GetBlockingTextBuffers(invokedUndoManager);
                foreach (TextBuffer blockingTextBuffer in blockingTextBuffers)
                    blockingTextBuffer.UndoManager.UnblockLinkedUndo(m_ID);
            }

            /// <summary>
            /// A transaction stays valid while at least one participating buffer still has an open
            /// window and its undo manager still lists this ID. For example, once both buffers of a
            /// two-buffer transaction have no windows, it is invalid. A disposed transaction, whose
            /// list is null, is invalid too.
            /// </summary>
            public Boolean IsInvalid()
            {
                Boolean invalid = true;
                if (m_ParticipatingTextBuffers != null)
                {
                    foreach (ParticipatingTextBuffer participatingTextBuffer in m_ParticipatingTextBuffers)
                    {
                        if (participatingTextBuffer.TextBuffer.WindowCount > 0 && participatingTextBuffer.TextBuffer.UndoManager.ParticipatesInLinkedUndo(m_ID))
                        {
                            invalid = false;
                            break;
                        }
                    }
                }
                return invalid;
            }

            public Guid ID
            {
                get { return m_ID; }
            }
        }

        #endregion

        /// <summary>
        /// Entries are pushed by OnUndoActionExecuting or OnRedoActionExecuting and popped by the
        /// matching executed handler, so each executed notification takes the most recent entry.
        /// </summary>
        private Stack m_ExecutingActionStack;
        /// <summary>
        /// Closed linked undo transactions keyed by their Guid; LinkedUndoClosed adds them and
        /// ehEditorIdle prunes them.
        /// </summary>
        private IDictionary m_Transactions;
        /// <summary>
        /// The transaction currently open, or null; IsLinkedUndoOpen reads it.
        /// </summary>
        private LinkedUndoTransaction m_ActiveTransaction;

        #region Monitor

        /// <summary>
        /// Creates the stack and dictionary before subscribing, so both exist when the first event
        /// arrives.
        /// </summary>
        protected internal override void InitializeMonitor(InitializeCause cause)
        {
            m_ExecutingActionStack = new Stack();
            m_Transactions = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
            EventNexus.CommandExecuting += ehCommandExecuting;
            EventNexus.CommandExecuted += ehCommandExecuted;
            EventNexus.EditorIdle += ehEditorIdle;
        }

        /// <summary>
        /// Unsubscribes first so no handler runs on fields about to be nulled. It then disposes the
        /// open transaction and every stored one not already disposed or disposing.
        /// </summary>
        protected internal override void FinalizeMonitor(FinalizeCause cause)
        {
            EventNexus.CommandExecuting -= ehCommandExecuting;
            EventNexus.CommandExecuted -= ehCommandExecuted;
            EventNexus.EditorIdle -= ehEditorIdle;
            LinkedUndoAborted();
            foreach (LinkedUndoTransaction transaction in m_Transactions.Values)
            {
                if (!transaction.IsDisposed && !transaction.IsDisposing)
                    transaction.Dispose();
            }
            m_Transactions = null;
            m_ExecutingActionStack = null;
        }

        #endregion

        #region Overridables

        protected internal override String Name
        {
            get { return "UndoMonitor"; }
        }

        #endregion

        /// <summary>
        /// An Int32 command argument gives how many steps to undo or redo; any other or missing
        /// argument counts as one step. For example, an argument of 3 asks for three actions.
        /// </summary>
        private void ehCommandExecuting(CommandExecutingEventArgs ea)
        {
            Int32 count = 1;
            if (ea.HasCustomIn && ea.CustomIn.GetType() == typeof(Int32))
                count = (Int32)ea.CustomIn;

            // Two command groups are checked. In each, two IDs route to undo and two to redo, and
            // other IDs pass through untouched. CancelDefault is set only when the undo or redo
            // handler returns true.
            if (ea.CommandGroup.Equals(new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}")))
            {
                switch (ea.CommandID)
                {
                    case 43:
                    case 44:
                        if (OnUndoActionExecuting(count))
                            ea.CancelDefault = true;
                        break;
                    case 29:
                    case 30:
                        if (OnRedoActionExecuting(count))
                            ea.CancelDefault = true;
                        break;
                    default:
                        break;
                }
            }
            else if (ea.CommandGroup.Equals(new Guid("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}")))
            {
                switch (ea.CommandID)
                {
                    case 71:
                    case 72:
                        if (OnUndoActionExecuting(count))
                            ea.CancelDefault = true;
                        break;
                    case 73:
                    case 74:
                        if (OnRedoActionExecuting(count))
                            ea.CancelDefault = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Uses the same group and ID mapping as ehCommandExecuting, so this executed call pops the
        /// entry that the executing call pushed.
        /// </summary>
        private void ehCommandExecuted(CommandExecutedEventArgs ea)
        {
            Int32 count = 1;
            if (ea.HasCustomIn && ea.CustomIn.GetType() == typeof(Int32))
                count = (Int32)ea.CustomIn;

            if (ea.CommandGroup.Equals(new Guid("{5EFC7975-14BC-11CF-9B2B-00AA00573819}")))
            {
                switch (ea.CommandID)
                {
                    case 43:
                    case 44:
                        OnUndoActionExecuted();
                        break;
                    case 29:
                    case 30:
                        OnRedoActionExecuted();
                        break;
                    default:
                        break;
                }
            }
            else if (ea.CommandGroup.Equals(new Guid("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}")))
            {
                switch (ea.CommandID)
                {
                    case 71:
                    case 72:
                        OnUndoActionExecuted();
                        break;
                    case 73:
                    case 74:
                        OnRedoActionExecuted();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes and disposes the transactions that IsInvalid reports, for instance once every
        /// window of their buffers has closed. The values are copied to an array first, because
        /// removing from the dictionary while enumerating it would break the enumeration.
        /// </summary>
        private void ehEditorIdle(EditorIdleEventArgs ea)
        {
            if (m_Transactions.Count == 0)
                return;

            LinkedUndoTransaction[] transactions = new LinkedUndoTransaction[m_Transactions.Count];
            m_Transactions.Values.CopyTo(transactions, 0);
            foreach (LinkedUndoTransaction transaction in transactions)
            {
                if (transaction.IsInvalid())
                {
                    m_Transactions.Remove(transaction.ID);
                    if (!transaction.IsDisposed && !transaction.IsDisposing)
                        transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Pops the entry pushed by OnRedoActionExecuting and raises the redo executed event with
        /// its description, but skips the event when the entry is marked cancelled. A missing
        /// active buffer or an empty stack is logged and ends the call.
        /// </summary>
        private void OnRedoActionExecuted()
        {
            TextBufferUndoManager undoManager = GetActiveUndoManager();
            if (undoManager == null)
            {
                Log.SendErrorWithStackTrace("Redo has executed in Visual Studio but there is no active undo manager.");
                return;
            }

            ExecutingAction executingAction = null;
            if (m_ExecutingActionStack.Count > 0)
                executingAction = (ExecutingAction)m_ExecutingActionStack.Pop();
            else
            {
                Log.SendErrorWithStackTrace("Unexpected: Redo has executed but the executing action stack is empty.");
                return;
            }

            if (executingAction.Cancelled)
                return;

            EventNexus.OnRedoActionExecuted(new UndoRedoActionExecutedEventArgs(undoManager, executingAction.Description));
        }

        /// <summary>
        /// Returns true when a handler cancels the redo, which makes the caller set CancelDefault.
        /// A count outside 1 to RedoCount is logged and returns false without pushing anything;
        /// with RedoCount 2 and a count of 3, for example, the command runs unmonitored. The stored
        /// description is that of the last action in the batch.
        /// </summary>
        private Boolean OnRedoActionExecuting(Int32 count)
        {
            TextBufferUndoManager undoManager = GetActiveUndoManager();
            if (undoManager == null)
            {
                Log.SendErrorWithStackTrace("Redo is executing in Visual Studio but there is no active undo manager.");
                return false;
            }

            if ((count < 1) || (count > undoManager.RedoCount))
            {
                Log.SendErrorWithStackTrace("Redo is executing for a redo action that doesn't exist. Expected 1 to {0} but was {1}.", undoManager.RedoCount, count);
                return false;
            }

            IUndoRedoAction[] actions = undoManager.GetRedoActions(count);
            if (actions.Length != count)
                Log.SendWarningWithStackTrace("Expected 'count' to equal actions.Length. count = {0}, actions.Length = {1}", count, actions.Length);

            UndoRedoActionExecutingEventArgs ea = new UndoRedoActionExecutingEventArgs(undoManager, actions);
            EventNexus.OnRedoActionExecuting(ea);
            if (ea.Cancel)
            {
                EventNexus.OnRedoActionCancelled(new UndoRedoActionCancelledEventArgs(undoManager, actions));
                // The cancelled entry is still pushed so the executed handler, which pops one
                // entry per call, finds it and raises nothing.
                m_ExecutingActionStack.Push(new ExecutingAction(actions[actions.Length - 1].Description, true));
                return true;
            }

            m_ExecutingActionStack.Push(new ExecutingAction(actions[actions.Length - 1].Description, false));
            return false;
        }

        /// <summary>
        /// Mirrors OnRedoActionExecuted for undo: it pops one entry and raises the undo executed
        /// event unless the entry is marked cancelled.
        /// </summary>
        private void OnUndoActionExecuted()
        {
            TextBufferUndoManager undoManager = GetActiveUndoManager();
            if (undoManager == null)
            {
                Log.SendErrorWithStackTrace("Undo has executed in Visual Studio but there is no active undo manager.");
                return;
            }

            ExecutingAction executingAction = null;
            if (m_ExecutingActionStack.Count > 0)
                executingAction = (ExecutingAction)m_ExecutingActionStack.Pop();
            else
            {
                Log.SendErrorWithStackTrace("Unexpected: Undo has executed but the executing action stack is empty.");
                return;
            }

            if (executingAction.Cancelled)
                return;

            EventNexus.OnUndoActionExecuted(new UndoRedoActionExecutedEventArgs(undoManager, executingAction.Description));
        }

        /// <summary>
        /// Works like OnRedoActionExecuting, but once handlers accept the undo it also checks
        /// linked undo transactions. Returns true when the undo is vetoed, either by a handler or
        /// by the user at the warning prompt.
        /// </summary>
        private Boolean OnUndoActionExecuting(Int32 count)
        {
            TextBufferUndoManager undoManager = GetActiveUndoManager();
            if (undoManager == null)
            {
                Log.SendErrorWithStackTrace("Undo is executing in Visual Studio but there is no active undo manager.");
                return false;
            }

            if ((count < 1) || (count > undoManager.UndoCount))
            {
                Log.SendErrorWithStackTrace("Undo is executing for an undo action that doesn't exist. Expected 1 to {0} but was {1}.", undoManager.UndoCount, count);
                return false;
            }

            IUndoRedoAction[] actions = undoManager.GetUndoActions(count);
            if (actions.Length != count)
                Log.SendWarningWithStackTrace("Expected 'count' to equal actions.Length. count = {0}, actions.Length = {1}", count, actions.Length);

            UndoRedoActionExecutingEventArgs ea = new UndoRedoActionExecutingEventArgs(undoManager, actions);
            EventNexus.OnUndoActionExecuting(ea);
            if (ea.Cancel)
            {
                EventNexus.OnUndoActionCancelled(new UndoRedoActionCancelledEventArgs(undoManager, actions));
                m_ExecutingActionStack.Push(new ExecutingAction(actions[actions.Length - 1].Description, true));
                return true;
            }

            m_ExecutingActionStack.Push(new ExecutingAction(actions[actions.Length - 1].Description, false));

            // Collects the linked transaction behind each action about to be undone. An action
            // whose linked ID is Guid.Empty is not linked, and an ID missing from m_Transactions
            // is logged and skipped.
            ArrayList linkedUndoTransactions = new ArrayList();
            foreach (IUndoRedoAction action in actions)
            {
                Guid linkedUndoID = undoManager.GetLinkedUndoId(action.Index);
                if (linkedUndoID != Guid.Empty)
                {
                    LinkedUndoTransaction t = m_Transactions[linkedUndoID] as LinkedUndoTransaction;
                    if (t == null)
                        Log.SendErrorWithStackTrace("Linked undo transaction with id, {0:b}, not found.", linkedUndoID);
                    else
                        linkedUndoTransactions.Add(t);
                }
            }

            // Gathers, across every found transaction, the other buffers whose undo managers block
            // the linked undo; if any exist, the user is asked whether to continue.
            if (linkedUndoTransactions.Count > 0)
            {
                ArrayList blockingTextBuffers = new ArrayList();
                foreach (LinkedUndoTransaction transaction in linkedUndoTransactions)
                    blockingTextBuffers.AddRange(transaction.GetBlockingTextBuffers(undoManager));

                if (blockingTextBuffers.Count > 0)
                {
                    DialogResult doit = MessageBox.Show(CodeRush.IDE, "Performing undo may lose changes in some files. Would you like to continue?", "Files changes are blocking undo", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (doit == DialogResult.Yes)
                    {
                        // On Yes, each transaction unblocks its buffers, from the last found to
                        // the first, and the undo goes ahead.
                        for (Int32 i = linkedUndoTransactions.Count - 1; i >= 0; i--)
                            ((LinkedUndoTransaction)linkedUndoTransactions[i]).UnblockTextBuffers(undoManager);
                    }
                    else
                    {
                        // On No, the entry pushed above is replaced with a cancelled one so
                        // OnUndoActionExecuted raises no event, and returning true cancels the
                        // default command.
                        m_ExecutingActionStack.Pop();
                        m_ExecutingActionStack.Push(new ExecutingAction(actions[actions.Length - 1].Description, true));
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Undo and redo are tied to the active buffer's undo manager, cast to
        /// TextBufferUndoManager; with no active buffer, null is returned and callers log an error.
        /// </summary>
        private TextBufferUndoManager GetActiveUndoManager()
        {
            ITextBuffer activeTextBuffer = CodeRush.TextBuffers.Active;
            if (activeTextBuffer == null)
                return null;
            return (TextBufferUndoManager)activeTextBuffer.UndoManager;
        }

        /// <summary>
        /// Opens a new transaction unless one is already open; in that case the call is logged and
        /// the open transaction is kept.
        /// </summary>
        public void LinkedUndoOpened()
        {
            if (IsLinkedUndoOpen)
            {
                Log.SendErrorWithStackTrace("An attempt was made to open a linked undo transaction but a transaction is already open that has not been closed or aborted.");
                return;
            }

            m_ActiveTransaction = new LinkedUndoTransaction();
        }

        /// <summary>
        /// Must follow LinkedUndoOpened, because it uses the active transaction without a null
        /// check. It stores the transaction by ID, locks its buffers and notifies their undo
        /// managers, then clears the active slot so another transaction can open.
        /// </summary>
        public void LinkedUndoClosed()
        {
            m_Transactions.Add(m_ActiveTransaction.ID, m_ActiveTransaction);
            m_ActiveTransaction.Closed();
            m_ActiveTransaction = null;
        }

        /// <summary>
        /// Does nothing when no transaction is open. Otherwise it disposes the transaction, which
        /// runs its save and unlock steps, and does not store it.
        /// </summary>
        public void LinkedUndoAborted()
        {
            if (m_ActiveTransaction == null)
                return;
            m_ActiveTransaction.Dispose();
            m_ActiveTransaction = null;
        }

        /// <summary>
        /// Records the buffer in the open transaction; with none open the call does nothing, and
        /// AddTextBuffer ignores repeats.
        /// </summary>
        public void TextBufferChanged(TextBuffer textBuffer)
        {
            if (m_ActiveTransaction != null)
                m_ActiveTransaction.AddTextBuffer(textBuffer);
        }

        public Boolean IsLinkedUndoOpen
        {
            get { return m_ActiveTransaction != null; }
        }
    }
}
