/*
 * Clipboard service named "Clipboard". Copy, Cut and Paste run the Visual Studio Edit commands and
 * log a warning naming the calling plug-in when a command fails. Every read goes through FindData
 * or HasDataFormat, which query the Windows Forms clipboard. They turn any exception into null,
 * false or an empty string after logging it with the last Win32 error. The service also tracks the
 * last clipboard operation and owns the last ClipboardEntry, disposing it when it is replaced or
 * when the service finalizes. Cycle steps the toolbox clipboard ring for the active view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Interop;
using IDataObject = System.Windows.Forms.IDataObject;
using IOleDataObject = Microsoft.VisualStudio.OLE.Interop.IDataObject;

namespace DevExpress.CodeRush.Core {
	public sealed class ClipboardServices : Service {
		/// <summary>
		/// Needs an active text view and its toolbox user; without a toolbox user it logs a warning
		/// and stops. The cycler returns an int flag, converted to bool here. The next data object
		/// is fetched only for its side effect of being selected, and the returned object is not
		/// used.
		/// </summary>
		public void Cycle() {
			TextView lvActiveView = CodeRush.TextViews.Active;
			if (lvActiveView == null)
				return;
			Microsoft.VisualStudio.Shell.Interop.IVsToolboxUser lvToolboxUser = CodeRush.Windows.GetToolboxUser(lvActiveView.VsTextView);
			if (lvToolboxUser == null) {
				LogBase<Log>.SendWarning("Could not find IVsToolboxUser for active TextView");
				return;
			}
			Microsoft.VisualStudio.Shell.Interop.IVsToolboxClipboardCycler cycler = VisualStudioServices.VsToolboxClipboardCycler;
			int lvAvailable;
			cycler.AreDataObjectsAvailable(lvToolboxUser, out lvAvailable);
			if (lvAvailable.Int32ToBool()) {
				IOleDataObject lvDataObject;
				cycler.GetAndSelectNextDataObject(lvToolboxUser, out lvDataObject);
			}
		}

		/// <summary>
		/// Owned by this service. SetLastEntry and FinalizeService dispose it, and DataIsFresh,
		/// HasType and LastType read it.
		/// </summary>
		ClipboardEntry _InternalLastEntry;
		[DllImport("user32.dll")]
		static extern HWND GetClipboardViewer( );
		[DllImport("user32.dll")]
		static extern HWND GetOpenClipboardWindow( );
		[DllImport("user32.dll")]
		static extern HWND GetClipboardOwner( );
		internal ClipboardServices() { }
		/// <summary>
		/// Disposes the owned entry and clears it, so later reads see no last entry.
		/// </summary>
		protected internal override void FinalizeService(FinalizeCause cause) {
			if (_InternalLastEntry == null)
				return;
			_InternalLastEntry.Dispose();
			_InternalLastEntry = null;
		}
		protected internal override string Name {
			get { return "Clipboard"; }
		}
		void LogClipboardWindowInfo() {
		}
		/// <summary>
		/// Disposes the current entry before taking the new one, because this service owns
		/// whichever entry it holds.
		/// </summary>
		internal void SetLastEntry(ClipboardEntry entry) {
			if (_InternalLastEntry != null)
				_InternalLastEntry.Dispose();
			_InternalLastEntry = entry;
		}
		public void Copy() {
			if (!CodeRush.Command.Execute("Edit.Copy"))
				LogBase<Log>.SendStackTrace(ImageTypeClass.Warning, "{0} called CodeRush.Clipboard.Copy() but it failed.", LogBase<Log>.GetExecutingPlugIn());
		}
		public void Cut() {
			if (!CodeRush.Command.Execute("Edit.Cut"))
				LogBase<Log>.SendStackTrace(ImageTypeClass.Warning, "{0} called CodeRush.Clipboard.Cut() but it failed.", LogBase<Log>.GetExecutingPlugIn());
		}
		public object GetData(string format) {
			return FindData(new string[] { format });
		}
		/// <summary>
		/// Tries the formats in the order given and returns data for the first one present, or null
		/// if none is present. Unlike the Type overload, this one does not check the debugger run
		/// mode.
		/// </summary>
		public object FindData(params string[] formats) {
			try {
				LogClipboardWindowInfo();
				IDataObject data = Clipboard.GetDataObject();
				foreach (string format in formats) {
					if (!data.GetDataPresent(format))
						continue;
					return data.GetData(format);
				}
				return null;
			} catch (Exception ex) {
				LogBase<Log>.SendException(ex);
				LogBase<Log>.SendMsg("Error code: {0}", Marshal.GetLastWin32Error( ));
				return null;
			}
		}
		public object GetData(Type format) {
			return FindData(new Type[] { format });
		}
		/// <summary>
		/// Returns null at once while the debugger is in run mode, and otherwise works like the
		/// string-format overload.
		/// </summary>
		public object FindData(params Type[] formats) {
			if (CodeRush.Debugger.InRunMode)
				return null;
			try {
				LogClipboardWindowInfo();
				IDataObject data = Clipboard.GetDataObject();
				foreach (Type format in formats) {
					if (!data.GetDataPresent(format))
						continue;
					return data.GetData(format);
				}
				return null;
			} catch (Exception ex) {
				LogBase<Log>.SendException(ex);
				LogBase<Log>.SendMsg("Error code: {0}", Marshal.GetLastWin32Error( ));
				return null;
			}
		}
		/// <summary>
		/// Reports false in debugger run mode, when the clipboard yields no data object, or when
		/// reading throws.
		/// </summary>
		public bool HasDataFormat(string aFormat) {
			if (CodeRush.Debugger.InRunMode)
				return false;
			try {
				LogClipboardWindowInfo();
				IDataObject data = Clipboard.GetDataObject();
				return data != null ? data.GetDataPresent(aFormat) : false;
			} catch (Exception ex) {
				LogBase<Log>.SendException(ex);
				LogBase<Log>.SendMsg("Error code: {0}", Marshal.GetLastWin32Error( ));
				return false;
			}
		}
		public bool HasDataFormat(Type aFormat) {
			if (CodeRush.Debugger.InRunMode)
				return false;
			try {
				LogClipboardWindowInfo();
				IDataObject data = Clipboard.GetDataObject();
				return data != null ? data.GetDataPresent(aFormat) : false;
			} catch (Exception ex) {
				LogBase<Log>.SendException(ex);
				LogBase<Log>.SendMsg("Error code: {0}", Marshal.GetLastWin32Error( ));
				return false;
			}
		}
		public void Paste() {
			if (!CodeRush.Command.Execute("Edit.Paste"))
				LogBase<Log>.SendStackTrace(ImageTypeClass.Warning, "{0} called CodeRush.Clipboard.Paste() but it failed.", LogBase<Log>.GetExecutingPlugIn());
		}
		ClipboardOperation _LastOperation = ClipboardOperation.Unknown;
		internal void SetLastOperation(ClipboardOperation aClipboardOperation) { _LastOperation = aClipboardOperation; }
		/// <summary>
		/// Prefers Unicode text over plain text and returns an empty string, never null, when
		/// neither is present as a string.
		/// </summary>
		public string GetText() {
			object lvClpData = FindData(DataFormats.UnicodeText, DataFormats.Text);
			var result = lvClpData as string;
			if (result == null)
				result = string.Empty;
			return result;
		}

		/// <summary>
		/// True only when a last entry exists, has a source, and that source reports itself
		/// current.
		/// </summary>
		public bool DataIsFresh {
			get {
				if (_InternalLastEntry == null || _InternalLastEntry.Source == null)
					return false;
				return _InternalLastEntry.Source.IsCurrent;
			}
		}
		/// <summary>
		/// Like the other text getters, returns an empty string when the format is absent or its
		/// data is not a string.
		/// </summary>
		public string AsHTML {
			get {
				object theData = GetData(DataFormats.Html);
				if (theData is string)
					return (string)theData;
				return String.Empty;
			}
		}
		public string AsRTF {
			get {
				object theData = GetData(DataFormats.Rtf);
				if (theData is string)
					return (string)theData;
				return String.Empty;
			}
		}
		public string AsText {
			get {
				object theData = GetData(DataFormats.Text);
				if (theData is string)
					return (string)theData;
				return String.Empty;
			}
		}
		public string AsUnicodeText {
			get {
				object theData = GetData(DataFormats.UnicodeText);
				if (theData is string)
					return (string)theData;
				return String.Empty;
			}
		}
		public object AsObject {
			get {
				object theData = GetData(DataFormats.Serializable);
				if (theData != null)
					return theData;
				return null;
			}
		}
		public System.ComponentModel.Component AsComponent {
			get {
				object theData = GetData(DataFormats.Serializable);
				if (theData is System.ComponentModel.Component)
					return (System.ComponentModel.Component)theData;
				return null;
			}
		}
		public Image AsImage {
			get {
				object theData = GetData(DataFormats.Bitmap);
				if (theData is Image)
					return (Image)theData;
				return null;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("This method is obsolete -- you should use CodeRush.Clipboard.Cycle.")]
		public void CycleClipboard() { Cycle(); }
		/// <summary>
		/// Looks the data up by the string type, so it goes through the Type overload and is empty
		/// in debugger run mode.
		/// </summary>
		public string AsString {
			get {
				object theData = GetData(typeof(string));
				if (theData is string)
					return theData as string;
				return String.Empty;
			}
		}

		public bool HasText { get { return HasDataFormat(DataFormats.Text); } }
		public bool HasImage { get { return HasDataFormat(DataFormats.Bitmap); } }
		public bool HasHTML { get { return HasDataFormat(DataFormats.Html); } }
		public bool HasRTF { get { return HasDataFormat(DataFormats.Rtf); } }
		public bool HasObject { get { return HasDataFormat(DataFormats.Serializable); } }
		/// <summary>
		/// Reads the serializable data itself rather than only checking its presence, because the
		/// object's type must be tested.
		/// </summary>
		public bool HasComponent {
			get {
				object theData = GetData(DataFormats.Serializable);
				return theData is Component;
			}
		}
		public bool HasUnicodeText { get { return HasDataFormat(DataFormats.UnicodeText); } }
		/// <summary>
		/// Compares the name with the last entry's best-guess type using the language service, not
		/// with the current clipboard contents.
		/// </summary>
		public bool HasType(string typeName) {
			if (_InternalLastEntry == null)
				return false;
			return CodeRush.Language.TypesMatch(_InternalLastEntry.BestGuessType, typeName);
		}
		public ClipboardOperation LastOperation { get { return _LastOperation; } }
		public ClipboardEntry LastEntry { get { return _InternalLastEntry; } }
		public ITypeElement LastType {
			get {
				ClipboardEntry lvLastEntry = LastEntry;
				if (lvLastEntry == null)
					return null;
				return lvLastEntry.Type;
			}
		}
		/// <summary>
		/// Forwards both ways to the clipboard monitor's Enabled flag.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool MonitoringEnabled {
			get { return CodeRush.ClipboardMonitor.Enabled; }
			set { CodeRush.ClipboardMonitor.Enabled = value; }
		}
	}
}
