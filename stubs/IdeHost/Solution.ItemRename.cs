// Stand-in for the IDE's renaming of a project item (EnvDTE.ProjectItem.Name; the IDE can't run here): the file is
// renamed on disk, in its project and in its open document, and the core is told as the IDE tells it (the running
// document table's sinks hear the document's new name, the language's project item events ItemRenamed).
using System;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class DteProjectItem
	{
		/// <summary>Renames the item's file to the name given, in the item's folder (ProjectItem.Name's setter).</summary>
		void Rename(string pbstrName)
		{
			string oldName = Name, oldPath = _FullName, newPath = Path.Combine(Path.GetDirectoryName(_FullName), pbstrName);
			File.Move(oldPath, newPath);
			_FullName = newPath;
			_Properties.Set("FullPath", newPath);
			DteDocument document = _Project.Dte.DocumentsObject.Find(oldPath);
			if (document != null)
				document.FullName = newPath;
			_Project.Dte.RunningDocuments.Rename(oldPath, newPath);
			string events = string.Equals(Path.GetExtension(_Project.get_FullName()), ".vbproj", StringComparison.OrdinalIgnoreCase) ? "VBProjectItemsEvents" : "CSharpProjectItemsEvents";
			_Project.Dte.EventsObject.Raise(events, "ItemRenamed", Proxy, oldName);
		}
	}

	public partial class RunningDocumentTable
	{
		/// <summary>Gives the file's running document and its window its new name and tells the sinks (RDTA_MkDocument).</summary>
		public void Rename(string oldMoniker, string newMoniker)
		{
			Entry entry = Find(oldMoniker);
			if (entry == null)
				return;
			entry.Moniker = newMoniker;
			if (entry.Frame != null)
				entry.Frame.SetProperty((int)__VSFPROPID.VSFPROPID_pszMkDocument, newMoniker);
			foreach (object sink in new System.Collections.Generic.List<object>(_Sinks.Sinks.Values))
				if (sink is IVsRunningDocTableEvents2)
					((IVsRunningDocTableEvents2)sink).OnAfterAttributeChangeEx(entry.Cookie, (uint)__VSRDTATTRIB.RDTA_MkDocument, null, 0, oldMoniker, null, 0, newMoniker);
		}

		/// <summary>The name of the running document whose data this is (null for none).</summary>
		public string MonikerOf(object docData)
		{
			Entry entry = _Entries.Find(e => e.DocData == docData);
			return entry == null ? null : entry.Moniker;
		}
	}
}
