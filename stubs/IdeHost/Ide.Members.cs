// Stand-in for the IDE (it can't run here): text the user types in the active view. The stand-in's views have no WPF
// editor, so no key processor of the editor sees the characters: each goes into the buffer at the caret, in place of
// the selection, as the editor puts a typed character there, and the core hears of the change through the buffer's events.
// Part of the IDE stand-in (see Ide.cs): with IDEHOST_LOG set, the plug-ins the loader made from each assembly it loaded
// go to the error output with the core's log, one a line.
// Stand-in for the IDE (it can't run here): the user presses keys in an open solution once the IDE has parsed it, as
// the refactorings that change a member's callers are offered only then (162's Reorder Parameters).
// Stand-in for the IDE (it can't run here): the text of each file that the core opened with no view (through the
// invisible editors, Editor.InvisibleEditors.cs) and changed is printed after the active file's, as the IDE would show it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Loader;
using Microsoft.VisualStudio.TextManager.Interop;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>
		/// The product's GDI drawing platform (083) is loaded in the IDE's process, where its GDI views and option pages
		/// draw: the platform engine (081) runs the registrations of the platform assemblies loaded, which convert the
		/// drawing layer's colours to and from System.Drawing's (115's link colours are converted so).
		/// </summary>
		static Ide()
		{
			System.Reflection.Assembly.Load("DevExpressZenmeRixPlatformGdiDra");
		}

		/// <summary>Types the text at the caret of the active view, one character after another.</summary>
		public void Type(string text)
		{
			IVsTextView view;
			_TextManager.GetActiveView(0, _ActiveText.Proxy, out view);
			foreach (char character in text)
			{
				int anchorLine, anchorColumn, line, column;
				view.GetSelection(out anchorLine, out anchorColumn, out line, out column);
				// The selection runs from its anchor to the caret, either way round: the typed character replaces it.
				bool anchorFirst = anchorLine < line || (anchorLine == line && anchorColumn <= column);
				int startLine = anchorFirst ? anchorLine : line, startColumn = anchorFirst ? anchorColumn : column;
				int endLine = anchorFirst ? line : anchorLine, endColumn = anchorFirst ? column : anchorColumn;
				IntPtr typed = Marshal.StringToCoTaskMemUni(character.ToString());
				try
				{
					// The caret, with no selection, stands after the character as the core hears of the change, and
					// follows the edits the core then makes (a link's text sent to other links before it on the line).
					view.SetCaretPos(endLine, endColumn);
					_ActiveText.ReplaceLines(startLine, startColumn, endLine, endColumn, typed, 1, null);
					_Thread.RunPosted();
				}
				finally
				{
					Marshal.FreeCoTaskMem(typed);
				}
			}
		}

		static void ReportPlugInsMade(IPlugInAssembly plugIn)
		{
			PlugInAssembly assembly = plugIn as PlugInAssembly;
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") == null || assembly == null || assembly.PlugIns == null)
				return;
			foreach (IPlugIn made in assembly.PlugIns)
				if (made != null)
					Console.Error.WriteLine("Plug-in made: {0}", made.GetType().FullName);
		}

		/// <summary>Runs what is posted to the shell's thread until the open solution is parsed.</summary>
		void WaitForParse()
		{
			WaitFor(() => !_Dte.SolutionObject.get_IsOpen() || CodeRush.Source.ActiveSolution == null || CodeRush.Source.ActiveSolution.IsParsed);
		}

		/// <summary>Prints the text of each file opened with no view whose text is changed, as "Text of &lt;path&gt;:" and its text.</summary>
		public void WriteChangedUnshownTexts()
		{
			foreach (KeyValuePair<string, string> changed in _RunningDocuments.ChangedUnseenTexts())
			{
				_Out.WriteLine("Text of {0}:", changed.Key);
				_Out.WriteLine(changed.Value);
			}
		}
	}
}
