// Stand-in for the IDE's windows collection and its Output window (EnvDTE.Windows, Window, OutputWindow,
// OutputWindowPanes, OutputWindowPane; the IDE can't run here): the Output window's panes, each line written to a pane
// printed as "[<pane>] <line>". No other window is found by its kind.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnvDTE;

namespace IdeHost
{
	public partial class Dte
	{
		EnvDTE.Windows _Windows;
		DteOutputWindow _OutputWindow;

		/// <summary>The Output window, printing to the host's output.</summary>
		public DteOutputWindow OutputWindowObject { get { return _OutputWindow ?? (_OutputWindow = new DteOutputWindow(Console.Out)); } }

		public EnvDTE.Windows get_Windows() { return _Windows ?? (_Windows = ComStandIn.Create<EnvDTE.Windows>(new DteWindows(this))); }
	}

	/// <summary>The IDE's windows (DTE.Windows), found by their kind.</summary>
	public class DteWindows
	{
		readonly Dte _Dte;
		Window _Output;

		public DteWindows(Dte dte) { _Dte = dte; }

		public Window Item(object index)
		{
			if (string.Equals(index as string, Constants.vsWindowKindOutput, StringComparison.OrdinalIgnoreCase))
				return _Output ?? (_Output = ComStandIn.Create<Window>(new DteOutputWindowFrame(_Dte.OutputWindowObject)));
			throw new ArgumentException(string.Format("No window of kind {0}.", index));
		}
	}

	/// <summary>The Output window's frame: its object is the Output window.</summary>
	public class DteOutputWindowFrame
	{
		readonly DteOutputWindow _Window;

		public DteOutputWindowFrame(DteOutputWindow window) { _Window = window; }

		public object get_Object() { return ComStandIn.Create<OutputWindow>(_Window); }
		public string get_Caption() { return "Output"; }
		public string get_ObjectKind() { return Constants.vsWindowKindOutput; }
		public void Activate() { }
	}

	/// <summary>The Output window: its panes by name.</summary>
	public class DteOutputWindow
	{
		readonly TextWriter _Out;
		readonly List<DteOutputWindowPane> _Panes = new List<DteOutputWindowPane>();

		public DteOutputWindow(TextWriter output) { _Out = output; }

		public OutputWindowPanes get_OutputWindowPanes() { return ComStandIn.Create<OutputWindowPanes>(this); }

		// OutputWindowPanes: a pane by its 1-based index or name (an unknown one throws, as in the IDE), and a new pane.
		public OutputWindowPane Item(object index) { return DteSolution.ItemOf(_Panes, index).Proxy; }
		public int get_Count() { return _Panes.Count; }
		public IEnumerator GetEnumerator() { return DteSolution.Objects(_Panes).GetEnumerator(); }

		public OutputWindowPane Add(string Name)
		{
			DteOutputWindowPane pane = new DteOutputWindowPane(Name, _Out);
			lock (_Panes)
				_Panes.Add(pane);
			return pane.Proxy;
		}
	}

	/// <summary>A pane of the Output window: the text written to it, each line printed as it ends.</summary>
	public class DteOutputWindowPane : INamed
	{
		readonly string _Name;
		readonly TextWriter _Out;
		readonly StringBuilder _Line = new StringBuilder();
		OutputWindowPane _Object;

		public DteOutputWindowPane(string name, TextWriter output)
		{
			_Name = name;
			_Out = output;
		}

		public string Name { get { return _Name; } }
		public object ComObject { get { return Proxy; } }
		public OutputWindowPane Proxy { get { return _Object ?? (_Object = ComStandIn.Create<OutputWindowPane>(this)); } }

		public void OutputString(string Text)
		{
			lock (_Line)
				foreach (char character in Text)
				{
					if (character == '\n')
					{
						_Out.WriteLine("[{0}] {1}", _Name, _Line.ToString().TrimEnd('\r'));
						_Line.Clear();
					}
					else
						_Line.Append(character);
				}
		}

		public void Clear() { }
		public void Activate() { }
	}
}
