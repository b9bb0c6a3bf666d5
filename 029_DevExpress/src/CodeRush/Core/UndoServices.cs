/*
 * Wraps the OLE undo manager of the active or a given text document. It hooks the IDE's standard
 * Undo and Redo commands to raise executing and executed events, and a handler may cancel the
 * built-in command. Callers can also open and close an undo context, insert cookie-tagged marker
 * units and roll back to them, and undo or redo up to a unit found by its description. Undo units
 * come from COM enumerators as raw pointers, are wrapped with Marshal.GetObjectForIUnknown, and
 * each raw pointer is released once it is used. InitializeService must run before any other
 * member, because it creates the context stack and subscribes the command handlers.
 */
using System;
using HResult = DevExpress.CodeRush.Win32.HResult;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.VisualStudio.OLE.Interop;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Undo;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.Diagnostics;
using System.Diagnostics;
using IDxOleUndoManager = DevExpress.CodeRush.Interop.OLE.IOleUndoManager;
using IDxEnumOleUndoUnits = DevExpress.CodeRush.Interop.OLE.IEnumOleUndoUnits;
using UASFLAGS = DevExpress.CodeRush.Interop.OLE.UASFLAGS;
using VisualStudioCommands = DevExpress.CodeRush.Interop.VSIP.Commands;

namespace DevExpress.CodeRush.Core {
	public sealed class UndoServices : Service {
		/// <summary>
		/// Holds one bool per BeginUpdate call that succeeded: true if the undo context was already
		/// open, false if this service opened it. EndUpdate pops these values to decide whether to
		/// close the context.
		/// </summary>
		private Stack _UndoContextIsOpen;
		/// <summary>
		/// True from RedoExecuting until RedoExecuted; IsRedoing exposes it.
		/// </summary>
		private bool _IsRedoing;
		/// <summary>
		/// True from UndoExecuting until UndoExecuted, whether or not a handler cancelled the
		/// command.
		/// </summary>
		private bool _IsUndoing;
		/// <summary>
		/// The four event-args objects are created lazily and reused for every event: values are
		/// set, the event is raised, and then the values are cleared, so handlers must not keep
		/// them.
		/// </summary>
		private RedoExecutedEventArgs _RedoExecutedArgs;
		private RedoExecutingEventArgs _RedoExecutingArgs;
		private UndoExecutedEventArgs _UndoExecutedArgs;
		private UndoExecutingEventArgs _UndoExecutingArgs;
		/// <summary>
		/// Captured before the command runs, because the top description changes once the undo or
		/// redo is done. The executed event then reports the unit that was actually acted on.
		/// </summary>
		private string _LastDescription;
		/// <summary>
		/// Marker owning the top undo unit when an undo starts, or null; it is reset after the
		/// executed event.
		/// </summary>
		private IUndoMarker _LastUndoMarker;

		/// <summary>
		/// These command IDs are matched against the command ID only when the command group is the
		/// matching standard command set.
		/// </summary>
		private const int Std97Redo = 29;
		private const int Std97MultiLevelRedo = 30;
		private const int Std97Undo = 43;
		private const int Std97MultiLevelUndo = 44;
		private const int Std2KUndo = 71;
		private const int Std2KUndoLastMacro = 72;
		private const int Std2KRedo = 73;
		private const int Std2KRedoLastMacro = 74;

		internal UndoServices() { }

		/// <summary>
		/// Creates the context stack and subscribes to command notifications; FinalizeService
		/// reverses both.
		/// </summary>
		protected internal override void InitializeService(InitializeCause cause) {
			_UndoContextIsOpen = new Stack();
			EventNexus.CommandExecuting += ehCommandExecuting;
			EventNexus.CommandExecuted += ehCommandExecuted;
		}
		protected internal override void FinalizeService(FinalizeCause cause) {
			EventNexus.CommandExecuting -= ehCommandExecuting;
			EventNexus.CommandExecuted -= ehCommandExecuted;
			_UndoContextIsOpen.Clear();
			_UndoContextIsOpen = null;
			_UndoExecutedArgs = null;
			_UndoExecutingArgs = null;
			_LastDescription = null;
		}

		protected internal override string Name {
			get { return "UndoStack"; }
		}

		/// <summary>
		/// Runs before an IDE command. For the undo and redo IDs in either standard command set it
		/// raises the executing event, and it sets CancelDefault when a handler cancelled, so the
		/// built-in command is suppressed.
		/// </summary>
		private void ehCommandExecuting(CommandExecutingEventArgs ea) {
			if (ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet97) {
				switch (ea.CommandID) {
					case Std97Undo:
					case Std97MultiLevelUndo:
						if (UndoExecuting())
							ea.CancelDefault = true;
						break;
					case Std97Redo:
					case Std97MultiLevelRedo:
						if (RedoExecuting())
							ea.CancelDefault = true;
						break;
				}
			} else if ((ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet2K)) {
				switch (ea.CommandID) {
					case Std2KUndo:
					case Std2KUndoLastMacro:
						if (UndoExecuting())
							ea.CancelDefault = true;
						break;
					case Std2KRedo:
					case Std2KRedoLastMacro:
						if (RedoExecuting())
							ea.CancelDefault = true;
						break;
				}
			}
		}

		/// <summary>
		/// Mirrors ehCommandExecuting after the command has run and raises the matching executed
		/// event; it does not check whether the command was cancelled.
		/// </summary>
		private void ehCommandExecuted(CommandExecutedEventArgs ea) {
			if (ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet97) {
				switch (ea.CommandID) {
					case Std97Undo:
					case Std97MultiLevelUndo:
						UndoExecuted();
						break;
					case Std97Redo:
					case Std97MultiLevelRedo:
						RedoExecuted();
						break;
				}
			} else if ((ea.CommandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet2K)) {
				switch (ea.CommandID) {
					case Std2KUndo:
					case Std2KUndoLastMacro:
						UndoExecuted();
						break;
					case Std2KRedo:
					case Std2KRedoLastMacro:
						RedoExecuted();
						break;
				}
			}
		}

		/// <summary>
		/// Clears the redo flag first, so handlers of the executed event already see IsRedoing as
		/// false.
		/// </summary>
		public void RedoExecuted() {
			_IsRedoing = false;
			RedoExecutedArgs.SetValues(_LastDescription);
			EventNexus.OnRedoExecuted(RedoExecutedArgs);
			RedoExecutedArgs.ClearValues();
		}
		/// <summary>
		/// Reads the Cancel value before ClearValues resets the args object, then sets the redo
		/// flag for the duration of the command.
		/// </summary>
		private bool RedoExecuting() {
			_LastDescription = LastRedoDescription;
			RedoExecutingArgs.SetValues(_LastDescription);
			EventNexus.OnRedoExecuting(RedoExecutingArgs);
			bool result = RedoExecutingArgs.Cancel;
			RedoExecutingArgs.ClearValues();
			_IsRedoing = true;
			return result;
		}

		/// <summary>
		/// Reports the description and, when the undone top unit was a marker, its cookie. The
		/// marker is then forgotten so a later undo of an ordinary unit does not report it.
		/// </summary>
		private void UndoExecuted() {
			_IsUndoing = false;
			if (_LastUndoMarker == null) {
				UndoExecutedArgs.SetValues(_LastDescription);
			} else {
				UndoExecutedArgs.SetValues(_LastDescription, true, _LastUndoMarker.Cookie);
			}
			EventNexus.OnUndoExecuted(UndoExecutedArgs);
			UndoExecutedArgs.ClearValues();
			_LastUndoMarker = null;
		}
		/// <summary>
		/// Same order as RedoExecuting, but it also looks at the top undo unit so the event can say
		/// whether a marker is being undone.
		/// </summary>
		private bool UndoExecuting() {
			_LastDescription = LastUndoDescription;
			// The top unit is only treated as a marker when its owner implements IUndoMarker; any
			// other unit leaves _LastUndoMarker null.
			IUndoUnitObject lastUnitObj = GetLastUndoUnit() as IUndoUnitObject;
			_LastUndoMarker = lastUnitObj != null ? lastUnitObj.Owner as IUndoMarker : null;
			if (_LastUndoMarker == null) {
				UndoExecutingArgs.SetValues(_LastDescription);
			} else {
				UndoExecutingArgs.SetValues(_LastDescription, true, _LastUndoMarker.Cookie);
			}
			EventNexus.OnUndoExecuting(UndoExecutingArgs);
			bool result = UndoExecutingArgs.Cancel;
			UndoExecutingArgs.ClearValues();
			_IsUndoing = true;
			return result;
		}

		/// <summary>
		/// Source of marker cookies. The first cookie handed out is Int32.MinValue + 1, and when
		/// the counter reaches Int32.MaxValue it wraps back to Int32.MinValue + 1. Int32.MinValue
		/// and Int32.MaxValue are therefore never returned as cookies.
		/// </summary>
		private static class UndoMarkerCookie {
			private static int _Value = Int32.MinValue;
			public static void Increment() {
				++_Value;
				if (_Value == Int32.MaxValue)
					_Value = Int32.MinValue + 1;
			}
			public static int Value {
				get { return _Value; }
			}
		}

		/// <summary>
		/// Undo unit that makes no edit: Execute does nothing and it returns no reverse unit. It
		/// only marks a position in the undo stack, found again by its cookie.
		/// </summary>
		private class UndoMarker : UndoUnit, IUndoMarker {
			public UndoMarker(string description, int cookie) {
				_Description = description;
				_Cookie = cookie;
			}
			protected override void Execute() { }
			protected override UndoUnit ReverseUnit() { return null; }
			protected override string Description {
				get { return _Description; }
			}
			public int Cookie {
				get { return _Cookie; }
			}
			private string _Description;
			private int _Cookie;
		}

		/// <summary>
		/// Asks the enumerator for a single unit and reports success only when exactly one was
		/// fetched; the HRESULT of Next is ignored. The returned pointer carries a reference that
		/// the caller must release.
		/// </summary>
		private bool GetNextUndoUnit(IDxEnumOleUndoUnits unitEnum, out IntPtr unit) {
			unit = IntPtr.Zero;
			uint nCount;
			IntPtr[] units = new IntPtr[1];
			unitEnum.Next(1, units, out nCount);
			if (nCount == 1) {
				unit = units[0];
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the first unit in enumeration order whose description equals the given string,
		/// using an exact, case-sensitive match. Non-matching units are released on the way. The
		/// caller must release the matching pointer, and IntPtr.Zero is returned when nothing
		/// matches.
		/// </summary>
		private IntPtr FindByDescription(IDxEnumOleUndoUnits unitEnum, string description) {
			IntPtr unit;
			string itemDescription;
			while (GetNextUndoUnit(unitEnum, out unit)) {
				if (unit == IntPtr.Zero)
					continue;
				IOleUndoUnit undoUnit = Marshal.GetObjectForIUnknown(unit) as IOleUndoUnit;
				undoUnit.GetDescription(out itemDescription);
				if (itemDescription != description) {
					Marshal.Release(unit);
					continue;
				}
				return unit;
			}
			return IntPtr.Zero;
		}
		/// <summary>
		/// Collects the description of every unit the enumerator yields. Each raw pointer is
		/// released in finally, even if reading the description throws.
		/// </summary>
		private string[] GetDescriptions(IDxEnumOleUndoUnits unitEnum) {
			ArrayList items = new ArrayList();
			IntPtr unit;
			while (GetNextUndoUnit(unitEnum, out unit)) {
				if (unit == IntPtr.Zero)
					continue;
				int hr = 0;
				string itemDescription;
				try {
					IOleUndoUnit undoUnit = Marshal.GetObjectForIUnknown(unit) as IOleUndoUnit;
					undoUnit.GetDescription(out itemDescription);
				} finally {
					Marshal.Release(unit);
				}
				if (HResult.Failed(hr))
					continue;
				items.Add(itemDescription);
			}
			string[] result = new string[items.Count];
			items.CopyTo(result);
			return result;
		}

		/// <summary>
		/// True only for a managed undo object whose owner is a marker with the same cookie; units
		/// from other sources always give false.
		/// </summary>
		private bool CheckUndoMarker(IOleUndoUnit undoUnit, int cookie) {
			IUndoUnitObject unitObj = undoUnit as IUndoUnitObject;
			if (unitObj == null)
				return false;
			IUndoMarker marker = unitObj.Owner as IUndoMarker;
			if (marker == null)
				return false;
			return marker.Cookie == cookie;
		}

		/// <summary>
		/// Increments first, so each marker gets a fresh cookie. When disk logging is on, the
		/// creation call stack is logged so the marker can be traced back to its origin.
		/// </summary>
		private UndoMarker CreateUndoMarker(string description) {
			UndoMarkerCookie.Increment();
			int cookie = UndoMarkerCookie.Value;
			UndoMarker result = new UndoMarker(description, cookie);
			if (DiskLogManager.Enabled)
				DiskLogManager.SendLine("UndoMarkers", "UndoMarker is created: {0}.\r\nStack trace:\r\n{1}", cookie, new System.Diagnostics.StackTrace().ToString());
			return result;
		}

		/// <summary>
		/// Walks the undoable units from the enumerator's start and returns the first marker with
		/// this cookie, keeping its reference for the caller to release. It returns IntPtr.Zero
		/// when enumeration fails or no marker matches.
		/// </summary>
		private IntPtr FindUndoMarker(IDxOleUndoManager manager, int cookie) {
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumUndoable(out enumUnits);
			if (hr != 0)
				return IntPtr.Zero;
			IntPtr unit;
			while (GetNextUndoUnit(enumUnits, out unit))
				if (unit != IntPtr.Zero) {
					IOleUndoUnit undoUnit = Marshal.GetObjectForIUnknown(unit) as IOleUndoUnit;
					if (!CheckUndoMarker(undoUnit, cookie)) {
						Marshal.Release(unit);
						continue;
					} else
						return unit;
				}
			return IntPtr.Zero;
		}
		/// <summary>
		/// Returns only the first unit of the undoable enumeration for the active document, or
		/// null. The wrapper from GetObjectForIUnknown holds its own reference, so the raw pointer
		/// can be released before returning.
		/// </summary>
		private IOleUndoUnit GetLastUndoUnit() {
			IDxOleUndoManager manager = DxUndoManager;
			if (manager == null)
				return null;
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumUndoable(out enumUnits);
			if (hr != 0)
				return null;
			IntPtr unit;
			GetNextUndoUnit(enumUnits, out unit);
			if (unit == IntPtr.Zero)
				return null;
			IOleUndoUnit result = Marshal.GetObjectForIUnknown(unit) as IOleUndoUnit;
			Marshal.Release(unit);
			return result;
		}

		/// <summary>
		/// Units whose UnitObject is not an IOleUndoUnit are skipped without any error.
		/// </summary>
		private void AddUnit(IOleUndoManager undoManager, IUndoUnit unit) {
			if (undoManager == null || unit == null)
				return;
			IOleUndoUnit oleUnit = unit.UnitObject as IOleUndoUnit;
			if (oleUnit != null)
				undoManager.Add(oleUnit);
		}

		bool UndoTo(IOleUndoUnit unit) {
			return UndoTo(CodeRush.Documents.ActiveTextDocument, unit);
		}

		/// <summary>
		/// Resolves the unit to its description and undoes to the first unit with that description,
		/// which may be a different unit that shares the same text.
		/// </summary>
		bool UndoTo(TextDocument textDoc, IOleUndoUnit unit) {
			if (unit == null)
				throw new ArgumentNullException("unit");
			string description;
			unit.GetDescription(out description);
			return UndoTo(textDoc, description);
		}

		/// <summary>
		/// Throws on a null document. Every overload that passes the active document through here
		/// therefore throws when no document is active.
		/// </summary>
		private IOleUndoManager GetUndoManager(TextDocument textDoc) {
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");
			return textDoc.UndoManager;
		}

		private RedoExecutedEventArgs RedoExecutedArgs {
			get {
				if (_RedoExecutedArgs == null)
					_RedoExecutedArgs = new RedoExecutedEventArgs();
				return _RedoExecutedArgs;
			}
		}

		private RedoExecutingEventArgs RedoExecutingArgs {
			get {
				if (_RedoExecutingArgs == null)
					_RedoExecutingArgs = new RedoExecutingEventArgs();
				return _RedoExecutingArgs;
			}
		}

		private UndoExecutedEventArgs UndoExecutedArgs {
			get {
				if (_UndoExecutedArgs == null)
					_UndoExecutedArgs = new UndoExecutedEventArgs();
				return _UndoExecutedArgs;
			}
		}

		private UndoExecutingEventArgs UndoExecutingArgs {
			get {
				if (_UndoExecutingArgs == null)
					_UndoExecutingArgs = new UndoExecutingEventArgs();
				return _UndoExecutingArgs;
			}
		}

		/// <summary>
		/// Returns null rather than throwing when no text document is active.
		/// </summary>
		private IOleUndoManager ActiveUndoManager {
			get {
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if (document == null)
					return null;
				return GetUndoManager(document);
			}
		}

		/// <summary>
		/// Null when the active manager does not implement the extended interface that provides
		/// enumeration and UndoTo/RedoTo.
		/// </summary>
		IDxOleUndoManager DxUndoManager {
			get { return ActiveUndoManager as IDxOleUndoManager; }
		}

		public void Abort() {
			CodeRush.ApplicationObject.UndoContext.SetAborted();
		}
		public void BeginUpdate(string actionDescription) {
			BeginUpdate(actionDescription, false);
		}
		/// <summary>
		/// Nested calls made while a context is already open push true and do not reopen it.
		/// Example: Begin opens and pushes false, a nested Begin pushes true, the first End pops
		/// true and does nothing, and the second End pops false and closes. If Open throws, the
		/// exception is logged and nothing is pushed, so the matching EndUpdate finds an empty
		/// stack and does nothing.
		/// </summary>
		public void BeginUpdate(string actionDescription, bool strictStackLinkage) {
			if (CodeRush.ApplicationObject.UndoContext.IsOpen) {
				_UndoContextIsOpen.Push(true);
			} else {
				try {
					_UndoContextIsOpen.Clear();
					CodeRush.ApplicationObject.UndoContext.Open(actionDescription, strictStackLinkage);
					_UndoContextIsOpen.Push(false);
				} catch (Exception ex) {
					LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex);
				}
			}
		}
		/// <summary>
		/// The conditions short-circuit, so Pop runs only when the stack is not empty. The context
		/// is closed only if this service opened it and it is still open, and the stack is then
		/// emptied.
		/// </summary>
		public void EndUpdate() {
			if (_UndoContextIsOpen.Count > 0
				&& !(bool)_UndoContextIsOpen.Pop()
				&& CodeRush.ApplicationObject.UndoContext.IsOpen) {
				CodeRush.ApplicationObject.UndoContext.Close();
				_UndoContextIsOpen.Clear();
			}
		}

		/// <summary>
		/// Issues the IDE's named Undo command instead of calling the undo manager directly.
		/// </summary>
		public void Undo() {
			CodeRush.Command.Execute("Edit.Undo");
		}

		public void Redo() {
			CodeRush.Command.Execute("Edit.Redo");
		}

		/// <summary>
		/// Returns the cookie even when Add silently skipped the marker because the manager was
		/// blocked or not accepting undoable units. A later RollbackToMarker with that cookie then
		/// finds nothing and does nothing.
		/// </summary>
		public int InsertMarker(TextDocument textDoc, string description) {
			if (description == null)
				throw new ArgumentNullException("description");
			UndoMarker umarker = CreateUndoMarker(description);
			Add(textDoc, umarker);
			return umarker.Cookie;
		}
		public int InsertMarker(string description) {
			return InsertMarker(CodeRush.Documents.ActiveTextDocument, description);
		}

		/// <summary>
		/// Searches the redo stack, not the undo stack, by exact description. It returns false when
		/// the manager lacks the extended interface, enumeration fails, no unit matches or RedoTo
		/// fails. The found pointer is released after the call.
		/// </summary>
		public bool RedoTo(TextDocument textDoc, string description) {
			if (description == null)
				throw new ArgumentNullException("description");
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return false;

			IDxEnumOleUndoUnits enumUnits;
			if (HResult.Failed(manager.EnumRedoable(out enumUnits)))
				return false;

			IntPtr unit = FindByDescription(enumUnits, description);
			if (unit == IntPtr.Zero)
				return false;
			try {
				return HResult.Succeeded(manager.RedoTo(unit));
			} finally {
				Marshal.Release(unit);
			}
		}
		public bool RedoTo(string description) {
			return RedoTo(CodeRush.Documents.ActiveTextDocument, description);
		}

		public void RollbackToMarker(int cookie) {
			RollbackToMarker(CodeRush.Documents.ActiveTextDocument, cookie);
		}
		/// <summary>
		/// Does nothing when the manager or the marker is missing. On success it optionally logs
		/// the call stack; on failure it logs an error instead of throwing. The marker pointer is
		/// released in finally.
		/// </summary>
		public void RollbackToMarker(TextDocument textDoc, int cookie) {
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return;
			IntPtr unit = FindUndoMarker(manager, cookie);
			if (unit == IntPtr.Zero)
				return;
			try {
				if (HResult.Succeeded(manager.UndoTo(unit))) {
					if (DiskLogManager.Enabled)
						DiskLogManager.SendLine("UndoMarkers", "Rollback to marker: {0}.\r\n  Stack trace:\r\n{1}", cookie, new System.Diagnostics.StackTrace().ToString());
				} else
					LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendError("Can't RollbackToMarker!");
			} finally {
				Marshal.Release(unit);
			}
		}

		/// <summary>
		/// Reads the last action from the text buffer's own undo manager rather than the OLE
		/// manager; the document is used through its ITextBuffer view.
		/// </summary>
		private object GetLastUndoObject(TextDocument textDoc) {
			ITextBuffer buffer = textDoc;
			if (buffer == null)
				return null;
			IUndoRedoAction action = buffer.UndoManager.LastUndoAction;
			if (action == null)
				return null;
			return action.Object;
		}
		/// <summary>
		/// Returns the managed wrapper of the marker unit, or null when the marker is not on the
		/// undo stack.
		/// </summary>
		private object GetMarkerUndoObject(TextDocument textDoc, int cookie) {
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return null;

			IntPtr unit = FindUndoMarker(manager, cookie);
			if (unit == IntPtr.Zero)
				return null;

			object result = Marshal.GetObjectForIUnknown(unit);
			Marshal.Release(unit);
			return result;
		}
		/// <summary>
		/// True only when the marker exists and is the very same object as the buffer's last undo
		/// action, compared by reference. A null document throws, because GetMarkerUndoObject goes
		/// through GetUndoManager.
		/// </summary>
		public bool MarkerIsLast(TextDocument textDoc, int cookie) {
			object last = GetLastUndoObject(textDoc);
			object marker = GetMarkerUndoObject(textDoc, cookie);
			return marker != null && last == marker;
		}

		/// <summary>
		/// Any nonzero result from EnumUndoable counts as failure here, not only failing HRESULTs.
		/// </summary>
		public bool UndoTo(TextDocument textDoc, string description) {
			if (description == null)
				throw new ArgumentNullException("description");
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return false;
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumUndoable(out enumUnits);
			if (hr != 0)
				return false;
			IntPtr unit = FindByDescription(enumUnits, description);
			if (unit == IntPtr.Zero)
				return false;
			try {
				return HResult.Succeeded(manager.UndoTo(unit));
			} finally {
				Marshal.Release(unit);
			}
		}
		public bool UndoTo(string description) {
			return UndoTo(CodeRush.Documents.ActiveTextDocument, description);
		}
		/// <summary>
		/// Works on a buffer opened by name through its text-buffer undo manager. It undoes the
		/// first action whose description matches and stops. A null description, an empty name, a
		/// buffer that cannot be opened or no match all return silently.
		/// </summary>
		public void UndoTo(string bufferName, string description) {
			if (description == null || string.IsNullOrEmpty(bufferName))
				return;
			ITextBuffer buffer = CodeRush.TextBuffers.Open(bufferName);
			if (buffer == null)
				return;
			IUndoRedoAction[] actions = buffer.UndoManager.GetUndoActions();
			foreach (IUndoRedoAction action in actions) {
				if (action.Description == description) {
					buffer.UndoManager.Undo(action);
					return;
				}
			}
		}

		/// <summary>
		/// Unlike most members, this is null-safe: any missing piece or a failed enumeration yields
		/// an empty array.
		/// </summary>
		public string[] GetUndoDescriptions(TextDocument textDoc) {
			if (textDoc == null)
				return new string[0];
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return new string[0];
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumUndoable(out enumUnits);
			if (HResult.Failed(hr))
				return new string[0];
			return GetDescriptions(enumUnits);
		}
		public string[] GetUndoDescriptions() {
			return GetUndoDescriptions(CodeRush.Documents.ActiveTextDocument);
		}

		public string[] GetRedoDescriptions(TextDocument textDoc) {
			if (textDoc == null)
				return new string[0];
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return new string[0];
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumRedoable(out enumUnits);
			if (HResult.Failed(hr))
				return new string[0];
			return GetDescriptions(enumUnits);
		}
		public string[] GetRedoDescriptions() {
			return GetRedoDescriptions(CodeRush.Documents.ActiveTextDocument);
		}

		public void RunInCompoundAction(string description, bool saveSelection, EditInCompoundActionHandler operation) {
			RunInCompoundAction(description, saveSelection, new EditInCompoundActionHandler[] { operation });
		}
		/// <summary>
		/// Opens a multi-file compound action and a linked-identifier group before running the
		/// handlers. Both are closed in finally, the group first, even when a handler throws; the
		/// exception still propagates. A null sequence just opens and closes both.
		/// </summary>
		public void RunInCompoundAction(string description, bool saveSelection, IEnumerable<EditInCompoundActionHandler> operations) {
			ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(description, true);
			IMultiLidContainerGroup layout = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				if (operations != null)
					foreach (EditInCompoundActionHandler handler in operations)
						handler();
			} finally {
				if (layout != null)
					layout.Close();
				if (action != null)
					action.Close();
			}
		}

		/// <summary>
		/// Reflects the flags set by the executing handlers and cleared by the executed handlers;
		/// it is not set by Undo() or Redo() themselves.
		/// </summary>
		public bool IsRedoing {
			get { return _IsRedoing; }
		}

		public bool IsUndoing {
			get { return _IsUndoing; }
		}

		/// <summary>
		/// Returns an empty string when no manager is available or when reading the description
		/// throws for any reason.
		/// </summary>
		public string LastRedoDescription {
			get {
				IOleUndoManager manager = ActiveUndoManager;
				if (manager == null)
					return string.Empty;
				try {
					string description;
					manager.GetLastRedoDescription(out description);
					return description;
				} catch {
					return string.Empty;
				}
			}
		}

		public string LastUndoDescription {
			get {
				IOleUndoManager manager = ActiveUndoManager;
				if (manager == null)
					return string.Empty;
				try {
					string description;
					manager.GetLastUndoDescription(out description);
					return description;
				} catch {
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// True only when a text document is active and it supplies an undo manager.
		/// </summary>
		public bool IsValidUndoManager {
			get { return ActiveUndoManager != null; }
		}



		/// <summary>
		/// Returns the new parent unit only when it was actually opened on the manager, otherwise
		/// null.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextDocument.NewCompoundAction(string).")]
		public ParentUndoUnit OpenParentUnit(string actionDescription) {
			ParentUndoUnit parentUnit = new ParentUndoUnit(actionDescription);
			if (OpenParentUnit(parentUnit))
				return parentUnit;
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use TextDocument.NewCompoundAction(string, bool).")]
		public ParentUndoUnit OpenParentUnit(string actionDescription, bool saveSelection) {
			ParentUndoUnit parentUnit = new ParentUndoUnit(actionDescription);
			if (OpenParentUnit(parentUnit, saveSelection))
				return parentUnit;
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool OpenParentUnit(IParentUndoUnit parentUnit) {
			return OpenParentUnit(parentUnit, false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool OpenParentUnit(IParentUndoUnit parentUnit, bool saveSelection) {
			if (parentUnit == null)
				throw new ArgumentNullException("parentUnit");
			TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
			if (textDoc == null)
				return false;
			IOleUndoManager manager = GetUndoManager(textDoc);
			if (manager == null)
				return false;
			uint flagsUint;
			int hr = manager.GetOpenParentState(out flagsUint);
			UASFLAGS flags = (UASFLAGS)flagsUint;
			if (HResult.Succeeded(hr) && (flags & (UASFLAGS.UAS_BLOCKED | UASFLAGS.UAS_NOUNDOABLE)) != 0)
				return false;
			try {
				IOleParentUndoUnit undoUnit = parentUnit.UnitObject as IOleParentUndoUnit;
				if (undoUnit == null)
					return false;
				manager.Open(undoUnit);
			} catch (Exception ex) {
				LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("There was a problem opening an IOleParentUndoUnit on the active undo manager.", ex);
				return false;
			}
			if (saveSelection) {
				AddUnit(manager, new SaveSelectionUndoUnit(textDoc));
			}
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool CloseParentUnit(IParentUndoUnit parentUnit) {
			return CloseParentUnit(parentUnit, true, false);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool CloseParentUnit(IParentUndoUnit parentUnit, bool commit) {
			return CloseParentUnit(parentUnit, commit, false);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool CloseParentUnit(IParentUndoUnit parentUnit, bool commit, bool saveSelection) {
			if (parentUnit == null)
				throw new ArgumentNullException("parentUnit");
			TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
			if (textDoc == null)
				return false;
			IOleUndoManager manager = GetUndoManager(textDoc);
			if (manager == null)
				return false;
			UASFLAGS flags;
			uint flagsUint;
			int hr = manager.GetOpenParentState(out flagsUint);
			flags = (UASFLAGS)flagsUint;
			if (HResult.Succeeded(hr) && (flags & (UASFLAGS.UAS_BLOCKED | UASFLAGS.UAS_NOUNDOABLE)) != 0)
				return false;
			if (saveSelection) {
				AddUnit(manager, new SaveSelectionUndoUnit(textDoc));
			}
			int fCommit = commit ? 1 : 0;
			IOleParentUndoUnit undoUnit = parentUnit.UnitObject as IOleParentUndoUnit;
			if (undoUnit == null)
				return false;
			hr = manager.Close(undoUnit, fCommit);
			if (HResult.Failed(hr)) {
				LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendWarning("There was a problem closing an IOleParentUndoUnit on the active undo manager. HRESULT returned: 0x{0}", hr.ToString("X8"));
				return false;
			}
			return true;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool CommitParentUnit(IParentUndoUnit parentUnit) {
			return CloseParentUnit(parentUnit, true, false);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool CommitParentUnit(IParentUndoUnit parentUnit, bool saveSelection) {
			return CloseParentUnit(parentUnit, true, saveSelection);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool DiscardParentUnit(IParentUndoUnit parentUnit) {
			return CloseParentUnit(parentUnit, false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Add(TextDocument textDoc, IUndoUnit unit) {
			if (unit == null)
				throw new ArgumentNullException("unit");
			IOleUndoManager manager = GetUndoManager(textDoc);
			if (manager == null)
				return;
			UASFLAGS flags;
			uint flagsUint;
			int hr = manager.GetOpenParentState(out flagsUint);
			flags = (UASFLAGS)flagsUint;
			if (HResult.Succeeded(hr) && (flags & (UASFLAGS.UAS_BLOCKED | UASFLAGS.UAS_NOUNDOABLE)) != 0)
				return;
			try {
				AddUnit(manager, unit);
			} catch (Exception ex) {
				LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException("Exception inside IOleUndoManager.Add.", ex);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Add(IUndoUnit unit) {
			TextDocument textDoc = CodeRush.Documents.ActiveTextDocument;
			Add(textDoc, unit);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool RedoTo(TextDocument textDoc, IUndoUnit unit) {
			if (unit == null)
				throw new ArgumentNullException("unit");
			IOleUndoUnit oleUnit = unit.UnitObject as IOleUndoUnit;
			if (oleUnit == null)
				return false;
			string description;
			oleUnit.GetDescription(out description);
			return RedoTo(textDoc, description);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool RedoTo(IUndoUnit unit) {
			return RedoTo(CodeRush.Documents.ActiveTextDocument, unit);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool UndoTo(TextDocument textDoc, IUndoUnit unit) {
			if (unit == null)
				throw new ArgumentNullException("unit");
			IOleUndoUnit oleUnit = unit.UnitObject as IOleUndoUnit;
			return UndoTo(textDoc, oleUnit);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public bool UndoTo(IUndoUnit unit) {
			return UndoTo(CodeRush.Documents.ActiveTextDocument, unit);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public IUndoUnit FindRedoByDescription(TextDocument textDoc, string description) {
			if (description == null)
				throw new ArgumentNullException("description");
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return null;
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumRedoable(out enumUnits);
			if (hr != 0)
				return null;
			IntPtr unit = FindByDescription(enumUnits, description);
			if (unit == IntPtr.Zero)
				return null;
			IUndoUnitObject unitObj = Marshal.GetObjectForIUnknown(unit) as IUndoUnitObject;
			Marshal.Release(unit);
			if (unitObj != null)
				return unitObj.Owner;
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public IUndoUnit FindRedoByDescription(string description) {
			return FindRedoByDescription(CodeRush.Documents.ActiveTextDocument, description);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public IUndoUnit FindUndoByDescription(TextDocument textDoc, string description) {
			if (description == null)
				throw new ArgumentNullException("description");
			IDxOleUndoManager manager = GetUndoManager(textDoc) as IDxOleUndoManager;
			if (manager == null)
				return null;
			IDxEnumOleUndoUnits enumUnits;
			int hr = manager.EnumUndoable(out enumUnits);
			if (hr != 0)
				return null;
			IntPtr unit = FindByDescription(enumUnits, description);
			if (unit == IntPtr.Zero)
				return null;
			IUndoUnitObject unitObj = Marshal.GetObjectForIUnknown(unit) as IUndoUnitObject;
			Marshal.Release(unit);
			if (unitObj != null)
				return unitObj.Owner;
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Do not use.")]
		public IUndoUnit FindUndoByDescription(string description) {
			return FindUndoByDescription(CodeRush.Documents.ActiveTextDocument, description);
		}

		/// <summary>
		/// Nested private contract by which marker units expose their cookie; CheckUndoMarker and
		/// UndoExecuting test for it through the owner of a managed undo unit.
		/// </summary>
		interface IUndoMarker {
			int Cookie { get; }
		}
	}
}
