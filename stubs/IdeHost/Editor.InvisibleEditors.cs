// Stand-in for the IDE's invisible editors (IVsInvisibleEditorManager, IVsInvisibleEditor; the IDE can't run here):
// a file the core edits without a window, such as a project's resource file, is loaded into a text buffer that joins
// the running documents (as an open document's does), and unlocking it with RDT_Unlock_SaveIfDirty writes its text back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class TextLines
	{
		/// <summary>The file's text in a buffer of its language (moved here from Ide.OpenDocument).</summary>
		public static TextLines Load(string path)
		{
			TextLines text = new TextLines(File.ReadAllText(path));
			text.LanguageService = IdeHost.LanguageService.ForFile(path);
			// As the IDE's, the buffer supports compound actions (IVsCompoundAction), which the core groups in the buffer's undo manager.
			text.Proxy = ComStandIn.CreateComObject<IVsTextLines>(text, typeof(IVsTextBuffer), typeof(IVsTextStream), typeof(System.Runtime.InteropServices.ComTypes.IConnectionPointContainer), typeof(IVsTextLayer), typeof(IVsCompoundAction));
			return text;
		}
	}

	public partial class RunningDocumentTable
	{
		readonly Dictionary<uint, TextLines> _Unseen = new Dictionary<uint, TextLines>();
		readonly Dictionary<uint, string> _UnseenLoadedText = new Dictionary<uint, string>();

		/// <summary>The document of the file, loaded into a buffer without a view when it is not running yet.</summary>
		public Entry Load(string path)
		{
			Entry entry = Find(path);
			if (entry != null)
				return entry;
			TextLines text = TextLines.Load(path);
			entry = Register(path, text.Proxy);
			_Unseen[entry.Cookie] = text;
			_UnseenLoadedText[entry.Cookie] = text.Text;
			return entry;
		}

		/// <summary>Each document without a view whose text changed since it was loaded: its file and its text now.</summary>
		public IEnumerable<KeyValuePair<string, string>> ChangedUnseenTexts()
		{
			foreach (KeyValuePair<uint, TextLines> unseen in _Unseen)
				if (unseen.Value.Text != _UnseenLoadedText[unseen.Key])
					yield return new KeyValuePair<string, string>(Find(unseen.Key).Moniker, unseen.Value.Text);
		}

		/// <summary>Unlocks a document; with RDT_Unlock_SaveIfDirty, a document without a view is saved to its file.</summary>
		public int UnlockDocument(uint grfRDTLockType, uint dwCookie)
		{
			TextLines text;
			Entry entry = Find(dwCookie);
			if (entry == null)
				return HResult.E_INVALIDARG;
			if ((grfRDTLockType & (uint)_VSRDTFLAGS.RDT_Unlock_SaveIfDirty) != 0 && _Unseen.TryGetValue(dwCookie, out text))
			{
				File.WriteAllText(entry.Moniker, text.Text);
				text.SetStateFlags(0);
			}
			return 0;
		}

		/// <summary>The same, called through the core's own declaration of the interface (038).</summary>
		public int UnlockDocument(_VSRDTFLAGS grfRDTLockType, int dwCookie) { return UnlockDocument((uint)grfRDTLockType, (uint)dwCookie); }
	}

	/// <summary>The invisible editor manager (SVsInvisibleEditorManager) over the running documents.</summary>
	public class InvisibleEditorManager
	{
		readonly RunningDocumentTable _Documents;

		public InvisibleEditorManager(RunningDocumentTable documents) { _Documents = documents; }

		public int RegisterInvisibleEditor(string pszMkDocument, IVsProject pProject, uint dwFlags, IVsSimpleDocFactory pFactory, out IVsInvisibleEditor ppEditor)
		{
			ppEditor = null;
			if (!File.Exists(pszMkDocument))
				return HResult.E_INVALIDARG;
			ppEditor = ComStandIn.Create<IVsInvisibleEditor>(new InvisibleEditor(_Documents.Load(pszMkDocument)));
			return 0;
		}
	}

	/// <summary>An invisible editor: the document's data (its text buffer).</summary>
	public class InvisibleEditor
	{
		readonly RunningDocumentTable.Entry _Entry;

		public InvisibleEditor(RunningDocumentTable.Entry entry) { _Entry = entry; }

		public int GetDocData(int fEnsureWritable, ref Guid riid, out IntPtr ppDocData)
		{
			ppDocData = Marshal.GetIUnknownForObject(_Entry.DocData);
			return 0;
		}
	}

	public partial class Ide
	{
		void AddInvisibleEditors()
		{
			_Services.Add<SVsInvisibleEditorManager>(ComStandIn.Create<IVsInvisibleEditorManager>(new InvisibleEditorManager(_RunningDocuments)));
		}
	}

	public partial class Dte
	{
		/// <summary>The document whose window is active.</summary>
		public DteDocument ActiveDocument;

		/// <summary>The active window (DTE.ActiveWindow): the active document's, or the main window where none is open.</summary>
		public EnvDTE.Window get_ActiveWindow() { return ActiveDocument == null ? get_MainWindow() : ActiveDocument.get_ActiveWindow(); }
	}

	public partial class DteDocument
	{
		/// <summary>Makes the document's window the active one (the core hears it activated).</summary>
		public void Activate()
		{
			if (_Dte.ActiveDocument == this)
				return;
			_Dte.ActiveDocument = this;
			_Dte.EventsObject.Raise("Window", "WindowActivated", get_ActiveWindow(), null);
		}
	}
}
