// Stand-in for the IDE (it can't run here): opening a file in a view as the IDE does, with the
// caret where the user puts it, and the file's text as the view holds it.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		readonly RunningDocumentTable _RunningDocuments = new RunningDocumentTable();
		readonly VsUIShell _UIShell = new VsUIShell();
		readonly VsTextManager _TextManager = new VsTextManager();
		TextLines _ActiveText;
		/// <summary>Each file shown in a view: its text, and the text it was loaded with.</summary>
		readonly Dictionary<string, KeyValuePair<TextLines, string>> _Shown = new Dictionary<string, KeyValuePair<TextLines, string>>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The services of the IDE's editor and of its solution's builds.</summary>
		void AddEditorServices()
		{
			// The IDE's install registers its editor's language services by name under its registry root (in Mono's
			// machine registry here), where the core looks a language's service up for its editor settings.
			using (Microsoft.Win32.RegistryKey services = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(_Dte.get_RegistryRoot() + @"\Languages\Language Services"))
			{
				foreach (string[] service in new[] { new[] { "CSharp", "{694DD9B6-B865-4C5B-AD85-86356E9C88DC}" }, new[] { "Basic", "{E34ACDC0-BAAE-11D0-88BF-00A0C9110049}" } })
					using (Microsoft.Win32.RegistryKey language = services.CreateSubKey(service[0]))
						language.SetValue(string.Empty, service[1]);
			}
			_Services.Add<SVsSolutionBuildManager>(ComStandIn.Create<IVsSolutionBuildManager>(new VsSolutionBuildManager()));
			_Services.Add<SVsRunningDocumentTable>(ComStandIn.Create<IVsRunningDocumentTable>(_RunningDocuments, typeof(DevExpress.CodeRush.Interop.VSIP.IVsRunningDocumentTable)));
			_Services.Add<SVsUIShell>(ComStandIn.Create<IVsUIShell>(_UIShell));
			_Services.Add<Microsoft.VisualStudio.ComponentModelHost.SComponentModel>(ComStandIn.Create<Microsoft.VisualStudio.ComponentModelHost.IComponentModel>(new ComponentModel()));
			_Services.Add<SVsTextManager>(ComStandIn.Create<IVsTextManager>(_TextManager, typeof(IVsTextManager2)));
			AddLanguageServices();
			AddInvisibleEditors();
			_Dte.RunningDocuments = _RunningDocuments;
			_Dte.OpenInView = path => OpenDocument(path, 1, 1);
		}

		/// <summary>
		/// Opens the file in a view whose frame becomes the active one, with the caret at the
		/// 1-based line and column, as the IDE does when the user opens a file and clicks there:
		/// the document joins the running documents, its window is shown and activated.
		/// </summary>
		public void OpenDocument(string path, int line, int column)
		{
			if (_Dte.SolutionObject.AddMiscFile(path))
			{
				_Dte.EventsObject.Raise("Solution", "Opened");
				_Thread.RunPosted();
			}
			TextLines text = TextLines.Load(path);
			RunningDocumentTable.Entry entry = _RunningDocuments.Register(path, text.Proxy);
			TextViewStandIn view = _ActiveView = new TextViewStandIn(text);
			view.SetCaretPos(line - 1, column - 1);
			IVsTextView viewProxy = ComStandIn.Create<IVsTextView>(view, typeof(DevExpress.CodeRush.Interop.VSIP8.IVsTextViewEx));
			_TextManager.ActiveViews[text.Proxy] = viewProxy;
			IVsWindowFrame frame = ComStandIn.Create<IVsWindowFrame>(new WindowFrame(entry.Cookie, path, viewProxy, text.Proxy));
			_UIShell.DocumentFrames.Add(frame);
			_RunningDocuments.Shown(entry, frame);
			_Selection.ActiveFrame = frame;
			DteDocument document = new DteDocument(_Dte, path);
			_Dte.DocumentsObject.List.Add(document);
			_Dte.ActiveDocument = document;
			_Dte.EventsObject.Raise("Document", "DocumentOpened", document.Proxy);
			_Dte.EventsObject.Raise("Window", "WindowActivated", document.get_ActiveWindow(), null);
			_Thread.RunPosted();
			_ActiveText = text;
			_Shown[path] = new KeyValuePair<TextLines, string>(text, text.Text);
		}

		/// <summary>The text of the file shown in a view, as it is now.</summary>
		public string TextOf(string path) { return _Shown[path].Key.Text; }

		/// <summary>The name the file shown in a view from this path has now (the project may have renamed it).</summary>
		public string NameOf(string path) { return _RunningDocuments.MonikerOf(_Shown[path].Key.Proxy) ?? path; }

		/// <summary>Prints each file but this one shown in a view whose text changed since it was opened.</summary>
		public void WriteOtherChangedTexts(string path)
		{
			foreach (KeyValuePair<string, KeyValuePair<TextLines, string>> shown in _Shown)
				if (!string.Equals(shown.Key, path, StringComparison.OrdinalIgnoreCase) && shown.Value.Key.Text != shown.Value.Value)
				{
					_Out.WriteLine("Text of {0}:", NameOf(shown.Key));
					_Out.WriteLine(shown.Value.Key.Text);
				}
		}
	}
}
