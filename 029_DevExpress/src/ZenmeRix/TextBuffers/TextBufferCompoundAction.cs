/*
 * Groups the edits made to one TextBuffer into a single undo step, using the OLE undo manager
 * obtained from that buffer. Opening creates a named ParentUndoUnit and opens its unit object on
 * the manager. Closing then either commits it or aborts it. Optionally, a unit that records the
 * selection is added while the parent is open. Each of these operations refuses to act, returning
 * false, when the manager is missing or reports any UAS_MASK flag in its open-parent state.
 */
using System;

namespace DevExpress.ZenmeRix.TextBuffers
{
	using DevExpress.CodeRush.Interop.OLE;
	using DevExpress.CodeRush.Interop.OLE.Helpers;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.Core;
	using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
	using DevExpress.ZenmeRix.Win32;
	using Microsoft.VisualStudio.OLE.Interop;
	using IOleUndoManager = Microsoft.VisualStudio.OLE.Interop.IOleUndoManager;
	using IOleParentUndoUnit = Microsoft.VisualStudio.OLE.Interop.IOleParentUndoUnit;
	using UASFLAGS = Microsoft.VisualStudio.OLE.Interop.UASFLAGS;

	internal class TextBufferCompoundAction : CompoundAction
	{
		/// <summary>
		/// Supplies both the undo manager and the VS buffer used to find the matching TextDocument.
		/// </summary>
		TextBuffer m_TextBuffer;
		/// <summary>
		/// Set only by Open(string) once the manager accepts the open; Abort and Close read its
		/// unit object.
		/// </summary>
		ParentUndoUnit m_ParentUndoUnit;

		public TextBufferCompoundAction(TextBuffer buffer, string description, bool saveSelection)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			m_TextBuffer = buffer;
			Initialize(description, saveSelection);
		}

		private void AddSaveSelectionUndoUnit()
		{
			TextDocument document = this.GetTextDocument();
			if (document != null)
				this.AddSaveSelectionUndoUnit(document);
		}

		private void AddSaveSelectionUndoUnit(int topLine, SourceRange selection)
		{
			this.AddSaveSelectionUndoUnit(topLine, selection, null);
		}

		/// <summary>
		/// A null or empty fileName falls back to this buffer's own document; when no document is
		/// found, nothing is recorded.
		/// </summary>
		private void AddSaveSelectionUndoUnit(int topLine, SourceRange selection, string fileName)
		{
			TextDocument document;
			if (!string.IsNullOrEmpty(fileName))
				document = CodeRush.Documents.GetTextDocument(fileName);
			else
				document = this.GetTextDocument();
			if (document != null)
				base.AddSaveSelectionUndoUnit(document, topLine, selection);
		}

		private TextDocument GetTextDocument()
		{
			return CodeRush.Documents.FindTextDocument(m_TextBuffer.VsBuffer);
		}

		/// <summary>
		/// Returns true only when the parent unit's object was handed to IOleUndoManager.Open
		/// without throwing. A thrown exception is logged and reported as false.
		/// </summary>
		private bool Open(string description)
		{
			IOleUndoManager undoManager = m_TextBuffer.GetOleUndoManager();
			if (undoManager == null) return false;
			uint orgUAS;
			int hr = undoManager.GetOpenParentState(out orgUAS);
			UASFLAGS uas = (UASFLAGS)orgUAS;
			// A failed GetOpenParentState does not block the open; only a successful call that
			// returns a masked flag does.
			if (HResult.Succeeded(hr) && (uas & UASFLAGS.UAS_MASK) != 0)
			{
				return false;
			}

			// Create a parent undo unit
			m_ParentUndoUnit = new ParentUndoUnit(description);
			try
			{
				IOleParentUndoUnit unitObject = m_ParentUndoUnit.UnitObject as IOleParentUndoUnit; 
				if (unitObject == null) return false;
				undoManager.Open(unitObject);
				return true;
			}
			catch (Exception ex)
			{
				DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendException("Exception inside IOleUndoManager.Open().", ex);
				return false;
			}
		}

		protected override bool Abort()
		{
			IOleUndoManager undoManager = m_TextBuffer.GetOleUndoManager();
			if (undoManager == null) return false;
			uint orgUAS;
			int hr = undoManager.GetOpenParentState(out orgUAS);
			var uas = (UASFLAGS)orgUAS;
			if (HResult.Succeeded(hr) && (uas & UASFLAGS.UAS_MASK) != 0)
				return false;
			IOleParentUndoUnit unitObject = m_ParentUndoUnit.UnitObject as IOleParentUndoUnit;
			if (unitObject == null) return false;
			// Passes 0 as the commit argument, unlike Close, which passes 1; this is the only
			// difference in how the two methods close the unit.
			hr = undoManager.Close(unitObject, 0);
			if (HResult.Failed(hr))
			{
				DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendErrorWithStackTrace("IOleUndoManager.Close() returned an error ({0:hr}).", hr);
				return false;
			}
			return true;
		}

		protected override bool Close(bool saveSelection)
		{
			IOleUndoManager undoManager = m_TextBuffer.GetOleUndoManager();
			if (undoManager == null) return false;
			uint orgUAS;
			int hr = undoManager.GetOpenParentState(out orgUAS);
			UASFLAGS uas = (UASFLAGS)orgUAS;
			if (HResult.Succeeded(hr) && (uas & UASFLAGS.UAS_MASK) != 0)
				return false;
			// The selection unit is added before Close, so it is recorded while the parent unit is
			// still open.
			if (saveSelection)
			{
				this.AddSaveSelectionUndoUnit();
			}
			IOleParentUndoUnit unitObject = m_ParentUndoUnit.UnitObject as IOleParentUndoUnit;
			if (unitObject == null) return false;
			hr = undoManager.Close(unitObject, 1);
			if (HResult.Failed(hr))
			{
				DevExpress.CodeRush.Diagnostics.LogBase<Log>.SendErrorWithStackTrace("IOleUndoManager.Close() returned an error ({0:hr}).", hr);
				return false;
			}
			return true;
		}

		protected override bool Open(string description, bool saveSelection)
		{
			if (!Open(description))
				return false;
			if (saveSelection)
				this.AddSaveSelectionUndoUnit();
			return true;
		}

		/// <summary>
		/// The selection is saved only when it is not empty, unlike the other overload, which
		/// depends on its saveSelection flag.
		/// </summary>
		protected override bool Open(string description, int topLine, SourceRange selection, string fileName)
		{
			if (!Open(description))
				return false;
			if (!selection.IsEmpty)
				this.AddSaveSelectionUndoUnit(topLine, selection, fileName);
			return true;
		}
	}
}
