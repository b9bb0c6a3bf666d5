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
	public class DteDocument : INamed
	{
		readonly Dte _Dte;
		readonly string _FullName;
		Document _Object;

		public DteDocument(Dte dte, string fullName)
		{
			_Dte = dte;
			_FullName = fullName;
		}

		public string Name { get { return System.IO.Path.GetFileName(_FullName); } }
		public string FullName { get { return _FullName; } }
		public object ComObject { get { return Proxy; } }
		public Document Proxy { get { return _Object ?? (_Object = ComStandIn.Create<Document>(this)); } }

		public string get_Path() { return System.IO.Path.GetDirectoryName(_FullName) + System.IO.Path.DirectorySeparatorChar; }
		public DTE get_DTE() { return _Dte.Object; }
	}
}
