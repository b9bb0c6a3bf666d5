// Stand-in for the IDE's open documents and their windows (EnvDTE.Documents, Document,
// TextDocument, Window; the selection monitor's active frames; the IDE can't run here): the files
// the host opens, each shown in one view whose frame is the active one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	/// <summary>The open documents (DTE.Documents).</summary>
	public class DteDocuments
	{
		readonly List<DteDocument> _Documents = new List<DteDocument>();

		public IList<DteDocument> List { get { return _Documents; } }

		public DteDocument Find(string fullName)
		{
			foreach (DteDocument document in _Documents)
				if (string.Equals(document.FullName, fullName, StringComparison.OrdinalIgnoreCase))
					return document;
			return null;
		}

		public Document FindObject(string fullName)
		{
			DteDocument document = Find(fullName);
			return document == null ? null : document.Proxy;
		}

		public int get_Count() { return _Documents.Count; }
		public Document Item(object index) { return DteSolution.ItemOf(_Documents, index).Proxy; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_Documents).GetEnumerator(); }
	}

	public partial class Dte
	{
		readonly DteDocuments _Documents = new DteDocuments();
		Documents _DocumentsProxy;

		public DteDocuments DocumentsObject { get { return _Documents; } }

		public Documents get_Documents() { return _DocumentsProxy ?? (_DocumentsProxy = ComStandIn.Create<Documents>(_Documents)); }
	}

	public partial class VsMonitorSelection
	{
		/// <summary>The frame of the active window and of the active document (one view here).</summary>
		public object ActiveFrame;

		public int IsCmdUIContextActive(uint dwCmdUICookie, out int pfActive)
		{
			bool active;
			_Active.TryGetValue(dwCmdUICookie, out active);
			pfActive = active ? 1 : 0;
			return 0;
		}

		public int GetCurrentElementValue(uint elementid, out object pvarValue)
		{
			switch (elementid)
			{
				case (uint)Microsoft.VisualStudio.VSConstants.VSSELELEMID.SEID_WindowFrame:
				case (uint)Microsoft.VisualStudio.VSConstants.VSSELELEMID.SEID_DocumentFrame:
					pvarValue = ActiveFrame;
					return 0;
				default:
					pvarValue = null;
					return HResult.E_INVALIDARG;
			}
		}
	}
}

namespace IdeHost
{
	/// <summary>An open document (EnvDTE.Document) of a file.</summary>
	public partial class DteDocument : INamed
	{
		readonly Dte _Dte;
		string _FullName;
		Document _Object;

		public DteDocument(Dte dte, string fullName)
		{
			_Dte = dte;
			_FullName = fullName;
		}

		public string Name { get { return System.IO.Path.GetFileName(_FullName); } }
		public string FullName { get { return _FullName; } set { _FullName = value; } }
		public object ComObject { get { return Proxy; } }
		public Document Proxy { get { return _Object ?? (_Object = ComStandIn.Create<Document>(this)); } }

		Window _Window;

		/// <summary>The document's window (its one view).</summary>
		public Window get_ActiveWindow() { return _Window ?? (_Window = ComStandIn.Create<Window>(new DteWindow(this))); }
		public EnvDTE.Windows get_Windows() { return ComStandIn.Create<EnvDTE.Windows>(new DteDocumentWindows(get_ActiveWindow())); }
		public string get_Kind() { return "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}"; }
		/// <summary>False while the document's buffer has changes not yet saved.</summary>
		public bool get_Saved() { return !_Dte.RunningDocuments.IsModified(_FullName); }
		public bool get_ReadOnly() { return (File.GetAttributes(_FullName) & FileAttributes.ReadOnly) != 0; }

		/// <summary>The language of the document's editor, by the file's extension.</summary>
		public string get_Language()
		{
			switch (System.IO.Path.GetExtension(_FullName).ToLowerInvariant())
			{
				case ".cs": return "CSharp";
				case ".vb": return "Basic";
				case ".js": return "JavaScript";
				case ".xml": return "XML";
				case ".xaml": return "XAML";
				case ".css": return "CSS";
				case ".htm": case ".html": case ".aspx": case ".ascx": case ".master": return "HTML";
				case ".cpp": case ".h": case ".c": return "C/C++";
				default: return "Plain Text";
			}
		}
		public ProjectItem get_ProjectItem() { return _Dte.SolutionObject.FindProjectItem(_FullName); }

		/// <summary>The document's text model ("TextDocument").</summary>
		public object Object(string ModelKind)
		{
			return ModelKind == "TextDocument" ? ComStandIn.Create<TextDocument>(new DteTextDocument(this)) : null;
		}

		public string get_Path() { return System.IO.Path.GetDirectoryName(_FullName) + System.IO.Path.DirectorySeparatorChar; }
		public DTE get_DTE() { return _Dte.Object; }
	}
}

namespace IdeHost
{
	/// <summary>A document's window (EnvDTE.Window).</summary>
	public class DteWindow
	{
		readonly DteDocument _Document;

		public DteWindow(DteDocument document) { _Document = document; }

		public Document get_Document() { return _Document.Proxy; }
		public string get_Caption() { return _Document.Name; }
		public bool get_Visible() { return true; }
		public IntPtr get_HWnd() { return IntPtr.Zero; }
		public string get_Kind() { return "Document"; }
		public vsWindowType get_Type() { return vsWindowType.vsWindowTypeDocument; }
		public void Activate() { _Document.Activate(); }

		/// <summary>The window's object: its text window.</summary>
		public object get_Object() { return ComStandIn.Create<TextWindow>(new DteTextWindow(this)); }
	}

	/// <summary>A document's windows (EnvDTE.Windows): its one view.</summary>
	public class DteDocumentWindows
	{
		readonly Window _Window;

		public DteDocumentWindows(Window window) { _Window = window; }

		public int get_Count() { return 1; }
		public Window Item(object index) { return _Window; }
		public IEnumerator GetEnumerator() { return new[] { _Window }.GetEnumerator(); }
	}

	/// <summary>A document window's text (EnvDTE.TextWindow).</summary>
	public class DteTextWindow
	{
		readonly DteWindow _Window;

		public DteTextWindow(DteWindow window) { _Window = window; }

		public Window get_Parent() { return ComStandIn.Create<Window>(_Window); }
	}

	/// <summary>A document's text model (EnvDTE.TextDocument).</summary>
	public class DteTextDocument
	{
		readonly DteDocument _Document;

		public DteTextDocument(DteDocument document) { _Document = document; }

		public Document get_Parent() { return _Document.Proxy; }
	}
}
