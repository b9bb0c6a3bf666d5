// Stand-in for the IDE's item operations (EnvDTE.ItemOperations; the IDE can't run here): a file opened as the
// user opens it, in a view of its own that becomes the active one, or its open document's window activated.
using System;
using System.IO;
using EnvDTE;

namespace IdeHost
{
	public partial class Dte
	{
		/// <summary>Opens a file in a view of the host's, which becomes the active one.</summary>
		public Action<string> OpenInView;

		public ItemOperations get_ItemOperations() { return ComStandIn.Create<ItemOperations>(new DteItemOperations(this)); }
	}

	public class DteItemOperations
	{
		readonly Dte _Dte;

		public DteItemOperations(Dte dte) { _Dte = dte; }

		/// <summary>The window of the file's document (one view each, whatever the view kind asked).</summary>
		public Window OpenFile(string FileName, string ViewKind)
		{
			string path = Path.GetFullPath(FileName);
			DteDocument document = _Dte.DocumentsObject.Find(path);
			if (document == null)
			{
				_Dte.OpenInView(path);
				document = _Dte.DocumentsObject.Find(path);
			}
			else
				document.Activate();
			return document.get_ActiveWindow();
		}
	}
}
