/*
 * Event argument types for undo and redo activity, each holding the undo manager involved. Two of
 * them carry the array of actions affected, and one carries the description of a completed action.
 * The constructors are internal and reject a null manager, array or description with
 * ArgumentNullException.
 */
using System;

namespace DevExpress.ZenmeRix.Undo
{
	public class UndoRedoActionCancelledEventArgs : EventArgs
	{
		internal UndoRedoActionCancelledEventArgs(IUndoManager undoManager, IUndoRedoAction[] actions)
			: base()
		{
			if (undoManager == null)
				throw new ArgumentNullException("undoManager");
			if (actions == null)
				throw new ArgumentNullException("actions");
			this.m_UndoManager = undoManager;
			// The array reference is stored as passed, so later changes the caller makes to its
			// elements show through Actions.
			m_Actions = actions;
		}

		private IUndoManager m_UndoManager;
		private IUndoRedoAction[] m_Actions;

		public IUndoManager UndoManager
		{
			get { return m_UndoManager; }
		}

		public IUndoRedoAction[] Actions
		{
			get { return m_Actions; }
		}
	}
	public class UndoRedoActionExecutedEventArgs : EventArgs
	{
		internal UndoRedoActionExecutedEventArgs(IUndoManager undoManager, string description)
			: base()
		{
			if (undoManager == null)
				throw new ArgumentNullException("undoManager");
			if (description == null)
				throw new ArgumentNullException("description");
			m_UndoManager = undoManager;
			m_Description = description;
		}

		private IUndoManager m_UndoManager;
		private string m_Description;

		public IUndoManager UndoManager
		{
			get { return m_UndoManager; }
		}

		public string Description
		{
			get { return m_Description; }
		}
	}
	public class UndoRedoActionExecutingEventArgs : EventArgs
	{
		internal UndoRedoActionExecutingEventArgs(IUndoManager undoManager, IUndoRedoAction[] actions)
			: base()
		{
			if (undoManager == null)
				throw new ArgumentNullException("undoManager");
			if (actions == null)
				throw new ArgumentNullException("actions");
			m_UndoManager = undoManager;
			m_Actions = actions;
		}

		private IUndoManager m_UndoManager;
		private IUndoRedoAction[] m_Actions;
		/// <summary>
		/// Defaults to false and is writable, unlike every other property in these types, so it is
		/// the one value a handler can hand back.
		/// </summary>
		private bool m_Cancel = false;

		public IUndoManager UndoManager
		{
			get { return m_UndoManager; }
		}

		public IUndoRedoAction[] Actions
		{
			get { return m_Actions; }
		}

		public bool Cancel
		{
			get { return m_Cancel; }
			set { m_Cancel = value; }
		}
	}
}
