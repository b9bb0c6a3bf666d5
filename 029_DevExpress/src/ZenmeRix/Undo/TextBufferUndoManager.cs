using System;
using System.Collections;
using System.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.ZenmeRix.Undo
{
	/// <summary>
	/// Wraps the buffer's OLE undo manager and records linked undo steps by Guid. Each record holds
	/// the step's stack position and description.
	/// </summary>
	internal class TextBufferUndoManager : TextBufferObject, ITextBufferUndoManager, IUndoManager
	{
		/// <summary>
		/// Position counts from the bottom of the undo stack, while index counts from the top (0 is
		/// the latest step). Positions past the undo count fall on the redo stack.
		/// </summary>
		private class LinkedUndoPosition
		{
			public LinkedUndoPosition(Guid id, string description, int position)
			{
				m_ID = id;
				m_Description = description;
				m_Position = position;
			}
			
			private Guid m_ID;
			private string m_Description;
			private int m_Position;
			
			#region Properties
			public Guid ID
			{
				get { return m_ID; }
			}
			
			public string Description
			{
				get { return m_Description; }
			}
			
			public int Position
			{
				get { return m_Position; }
			}
			#endregion Properties
		}
		
		private UndoManager m_UndoManager;
		private Hashtable m_LinkedUndoPositions = null;
		
		public TextBufferUndoManager(TextBuffer textBuffer) : base(textBuffer)
		{
			m_UndoManager = new UndoManager(textBuffer.GetOleUndoManager());
			m_LinkedUndoPositions = DictionaryFactory.CreateAdaptiveHash();
		}
		
		#region Private Methods
		/// <summary>
		/// With UndoCount 5, index 0 maps to position 4 and index 4 maps to position 0.
		/// </summary>
		private int IndexToPosition(int index)
		{
			return Math.Abs(index - (m_UndoManager.UndoCount - 1));
		}
		
		private int PositionToIndex(int position)
		{
			return m_UndoManager.UndoCount - 1 - position;
		}
		
		private int GetIndexOfLinkedUndo(Guid id) 
		{
			if (!ParticipatesInLinkedUndo(id))
				return -1;
			LinkedUndoPosition linkedUndo = (LinkedUndoPosition)m_LinkedUndoPositions[id];
			return PositionToIndex(linkedUndo.Position);
		}
		#endregion Private Methods

		#region ILinkableUndoSystem Members

		/// <summary>
		/// Indicates that a linked undo operation succeeded and was closed.
		/// </summary>
		/// <param name="id">The id of the linked undo.</param>
		public void LinkedUndoClosed(Guid id) 
		{
			// Call this right after the linked step is pushed: it records the top of the undo
			// stack (index 0). Hashtable.Add throws if the id is already recorded.
			m_LinkedUndoPositions.Add(id, new LinkedUndoPosition(id, m_UndoManager.LastUndoAction.Description, IndexToPosition(0)));
		}

		/// <summary>
		/// Indicates whether a particular linked undo was successfully closed and is
		/// still at the same position on the undo stack. 
		/// </summary>
		/// <param name="id">The id of the linked undo.</param>
		/// <returns>true if the linked undo was successfully closed and is still at the same
		/// position on the undo stack.</returns>
		public bool ParticipatesInLinkedUndo(Guid id) 
		{
			if (!m_LinkedUndoPositions.ContainsKey(id))
				return false;
			LinkedUndoPosition linkedUndo = (LinkedUndoPosition)m_LinkedUndoPositions[id];
			// Incorrect behavior is evidenced when the file is twice modified,
			// and then repeatedly modified and undone a sufficient number of 
			// times. If the modification count is above the maximum undo limit
			// the sequence of descriptions will remain at the maximum undo
			// level, while remaining count of linked undo positions in
			// this class will passed the maximum, and the subsequent undo operation
			// will remove the linked undo from the list.
			int position = linkedUndo.Position;
			Debug.Assert(position >= 0);
			// A position at or above UndoCount means the step was undone and now lies on the redo
			// stack. With position 5 and UndoCount 4, the redo index is 1.
			if (position >= m_UndoManager.UndoCount)
			{
				int redoIndex = position - m_UndoManager.UndoCount;
				if (redoIndex >= m_UndoManager.RedoCount || 
					m_UndoManager.GetRedoAction(redoIndex).Description != linkedUndo.Description)
				{
					// A missing or mismatched step means the record is stale. It is dropped, so
					// this query also prunes the table.
					m_LinkedUndoPositions.Remove(id);
					return false;
				}
			}
			else if (m_UndoManager.GetUndoAction(PositionToIndex(position)).Description != linkedUndo.Description)
			{
				m_LinkedUndoPositions.Remove(id);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks if an existing linked undo opertion blocks closing the next one.
		/// </summary>
		/// <param name="id">The guid for the linked undo operation.</param>
		/// <returns>Returns true if there is an existing linked undo above the undo we want
		/// to close.</returns>
		public bool BlocksLinkedUndo(Guid id) 
		{
			// Index 0 means the linked step is on top. Any later index means steps sit above it,
			// and -1 (not participating) never blocks.
			return GetIndexOfLinkedUndo(id) > 0;
		}

		/// <summary>
		/// Unblocks a linked undo operation by undoing all modifications above this operation.
		/// </summary>
		/// <param name="id">The identifier of the linked undo.</param>
		public void UnblockLinkedUndo(Guid id) 
		{
			int index = GetIndexOfLinkedUndo(id);
			// Callers must first check that the id participates; otherwise the index is -1.
			Debug.Assert(index >= 0);
			if (index <= 0)
				return;
			// The step just above the linked one is index - 1. With index 3 this is index 2, so
			// the linked step becomes the top.
			IUndoRedoAction untilAction = GetUndoAction(index - 1);
			Undo(untilAction);
		}

		/// <summary>
		/// Retrieves the id of the linked undo at a specified undo index.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <returns>The guid for the linked undo.</returns>
		public Guid GetLinkedUndoId(int index) 
		{
			// Scans every record without validating it, and returns Guid.Empty when no record has
			// this position.
			int position = IndexToPosition(index);
			foreach (DictionaryEntry entry in m_LinkedUndoPositions)
			{
				int otherPosition = ((LinkedUndoPosition)entry.Value).Position;
				if (otherPosition == position)
					return (Guid)entry.Key;
			}
			return Guid.Empty;
		}

		#endregion

		#region ITextBufferUndoManager Members

		public Microsoft.VisualStudio.OLE.Interop.IOleUndoManager OleUndoManager
		{
			get { return m_UndoManager.OleUndoManager; }
		}

		public IUndoRedoAction[] GetRedoActions()
		{
			return m_UndoManager.GetRedoActions();
		}

		public IUndoRedoAction[] GetRedoActions(int maxCount)
		{
			return m_UndoManager.GetRedoActions(maxCount);
		}

		public IUndoRedoAction[] GetUndoActions()
		{
			return m_UndoManager.GetUndoActions();
		}

		public IUndoRedoAction[] GetUndoActions(int maxCount)
		{
			return m_UndoManager.GetUndoActions(maxCount);
		}

		public IUndoRedoAction GetRedoAction(int index)
		{
			return m_UndoManager.GetRedoAction(index);
		}

		public IUndoRedoAction GetUndoAction(int index)
		{
			return m_UndoManager.GetUndoAction(index);
		}

		public void Redo(IUndoRedoAction action)
		{
			m_UndoManager.Redo(action);
		}

		public void Undo(IUndoRedoAction action)
		{
			m_UndoManager.Undo(action);
		}

		public IUndoRedoAction LastRedoAction
		{
			get
			{
				return m_UndoManager.LastRedoAction;
			}
		}

		public IUndoRedoAction LastUndoAction
		{
			get
			{
				return m_UndoManager.LastUndoAction;
			}
		}

		public int RedoCount
		{
			get
			{
				return m_UndoManager.RedoCount;
			}
		}

		public int UndoCount
		{
			get
			{
				return m_UndoManager.UndoCount;
			}
		}

		DevExpress.ZenmeRix.TextBuffers.ITextBuffer ITextBufferUndoManager.TextBuffer
		{
			get
			{
				return this.TextBuffer;
			}
		}

		#endregion
		#region IUndoManager Members
		public void DiscardFrom(IUndoRedoAction action)
		{
			if (this.m_UndoManager != null)
				this.m_UndoManager.DiscardFrom(action);
		}
		#endregion
	}
}
