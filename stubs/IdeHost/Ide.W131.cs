// Stand-in for the IDE (it can't run here): its invisible editors (SVsInvisibleEditorManager), through which the core
// opens a file that no view shows to change it (a refactoring's change of another file of the solution). The file's
// text is loaded into a buffer that joins the running documents with no view; the changes stay in that buffer, unsaved,
// as the IDE keeps them, and the text of each buffer so changed is printed after the active file's.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		readonly InvisibleEditorManager _InvisibleEditors = new InvisibleEditorManager();

		void AddInvisibleEditors()
		{
			_InvisibleEditors.Documents = _RunningDocuments;
			_Services.Add<SVsInvisibleEditorManager>(ComStandIn.Create<IVsInvisibleEditorManager>(_InvisibleEditors));
		}

		/// <summary>Prints the text of each file opened with no view whose text is changed, as "Text of &lt;path&gt;:" and its text.</summary>
		public void WriteChangedUnshownTexts()
		{
			foreach (KeyValuePair<string, TextLines> opened in _InvisibleEditors.Opened)
			{
				string text = opened.Value.Text;
				if (text == System.IO.File.ReadAllText(opened.Key))
					continue;
				_Out.WriteLine("Text of {0}:", opened.Key);
				_Out.WriteLine(text);
			}
		}

		/// <summary>The invisible editor manager: a file's buffer in the running documents, with no view.</summary>
		public class InvisibleEditorManager
		{
			public RunningDocumentTable Documents;
			/// <summary>The buffers opened here, by file.</summary>
			public readonly Dictionary<string, TextLines> Opened = new Dictionary<string, TextLines>(StringComparer.OrdinalIgnoreCase);

			public int RegisterInvisibleEditor(string pszMkDocument, IVsProject pProject, uint dwFlags, IVsSimpleDocFactory pFactory, out IVsInvisibleEditor ppEditor)
			{
				ppEditor = null;
				if (!System.IO.File.Exists(pszMkDocument))
					return HResult.E_INVALIDARG;
				// (A file open in a view is the core's buffer already: it asks for none of those.)
				TextLines text;
				if (!Opened.TryGetValue(pszMkDocument, out text))
				{
					text = Opened[pszMkDocument] = LoadText(pszMkDocument);
					Documents.Register(pszMkDocument, text.Proxy);
				}
				object data = text.Proxy;
				ppEditor = ComStandIn.Create<IVsInvisibleEditor>(new InvisibleEditor(data));
				return 0;
			}
		}

		/// <summary>An invisible editor: hands on the document's data (its buffer).</summary>
		public class InvisibleEditor
		{
			readonly object _DocData;

			public InvisibleEditor(object docData) { _DocData = docData; }

			public int GetDocData(int fEnsureWritable, ref Guid riid, out IntPtr ppDocData)
			{
				ppDocData = Marshal.GetIUnknownForObject(_DocData);
				return 0;
			}
		}
	}
}
