/*
 * Groups a multi-file compound edit into one Visual Studio linked undo transaction through
 * IVsLinkedUndoTransactionManager. Open starts the transaction, Close commits it and Abort
 * discards it. Open and Close can also record a selection undo unit while the transaction is open.
 * Any failed HRESULT is logged and returned as false. A static flag shows other code when a Close
 * is in progress.
 */
using System.Runtime.ExceptionServices;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Diagnostics.TextBuffers;
using DevExpress.ZenmeRix.Win32;

namespace DevExpress.ZenmeRix.TextBuffers {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	internal class MultiFileCompoundAction : CompoundAction {
		private const uint LinkedUndoFlags = 2u;

		public MultiFileCompoundAction(string description, bool saveSelection)
			: base(description, saveSelection) { }

		public MultiFileCompoundAction(string description, int topLine, SourceRange selection)
			: base(description, topLine, selection) { }

		public MultiFileCompoundAction(string description, int topLine, SourceRange selection, string fileName)
			: base(description, topLine, selection, fileName) { }

		/// <summary>
		/// Adds nothing when no document is active.
		/// </summary>
		void AddSaveSelectionUndoUnit() {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument != null)
				AddSaveSelectionUndoUnit(textDocument);
		}

		void AddSaveSelectionUndoUnit(int topLine, SourceRange selection) {
			AddSaveSelectionUndoUnit(topLine, selection, null);
		}

		/// <summary>
		/// A non-empty fileName selects that document; otherwise the active one is used. If neither
		/// is found, the selection unit is skipped.
		/// </summary>
		void AddSaveSelectionUndoUnit(int topLine, SourceRange selection, string fileName) {
			TextDocument textDocument;
			if (!string.IsNullOrEmpty(fileName))
				textDocument = CodeRush.Documents.GetTextDocument(fileName);
			else
				textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument != null)
				base.AddSaveSelectionUndoUnit(textDocument, topLine, selection);
		}

		protected override bool Abort() {
			int result = Interop.VisualStudioServices.VsLinkedUndoTransactionManager.AbortLinkedUndo();

			if (HResult.Failed(result)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.AbortLinkedUndo().", result);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Static, so it is shared by all instances; it is true only while a Close call runs.
		/// </summary>
		private static bool _DocumentSavedByCompoundAction;

		internal static bool DocumentSavedByCompoundAction {
			get { return _DocumentSavedByCompoundAction; }
		}

		/// <summary>
		/// The attribute lets the bare catch also trap corrupted-state exceptions from the COM
		/// call, which are then returned as false.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override bool Close(bool saveSelection) {
			_DocumentSavedByCompoundAction = true;

			try {
				// The selection unit is added before CloseLinkedUndo so that it falls inside the
				// transaction being closed.
				if (saveSelection)
					AddSaveSelectionUndoUnit();

				int result = Interop.VisualStudioServices.VsLinkedUndoTransactionManager.CloseLinkedUndo();

				if (HResult.Failed(result)) {
					Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.CloseLinkedUndo().", result);
					return false;
				}
				return true;
			} catch {
				return false;
			} finally {
				// The reset runs even after an exception, so the flag never stays set.
				_DocumentSavedByCompoundAction = false;
			}

		}

		protected override bool Open(string description, bool saveSelection) {
			int result = Interop.VisualStudioServices.VsLinkedUndoTransactionManager.OpenLinkedUndo(
				LinkedUndoFlags, description);

			if (HResult.Failed(result)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.OpenLinkedUndo().", result);
				return false;
			}
			// Runs only after the transaction opens successfully, so the selection unit becomes
			// part of it.
			if (saveSelection) {
				AddSaveSelectionUndoUnit();
			}
			return true;
		}

		protected override bool Open(string description, int topLine, SourceRange selection, string fileName) {
			int result = Interop.VisualStudioServices.VsLinkedUndoTransactionManager.OpenLinkedUndo(
				LinkedUndoFlags, description);

			if (HResult.Failed(result)) {
				Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned while calling IVsLinkedUndoTransactionManager.OpenLinkedUndo().", result);
				return false;
			}
			// Unlike the other overload, this one always records the given selection.
			AddSaveSelectionUndoUnit(topLine, selection, fileName);
			return true;
		}
	}
}
