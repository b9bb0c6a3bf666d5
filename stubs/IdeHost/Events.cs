// Stand-in for the IDE's automation events (EnvDTE.Events; the IDE can't run here): each group of
// events (solution, documents, windows, commands, text editor, ...) is an event source that keeps
// the handlers the core adds, and the stand-in raises them as it opens a solution or a document,
// activates a view, runs a command or changes a line.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace IdeHost
{
	/// <summary>
	/// One group of automation events: the handlers added to each event by name, raised in the
	/// order they were added. ComStandIn sends an interface's add_X/remove_X calls here.
	/// </summary>
	public class EventSource
	{
		readonly Dictionary<string, Delegate> _Handlers = new Dictionary<string, Delegate>();

		public void Add(string name, Delegate handler)
		{
			Delegate current;
			_Handlers.TryGetValue(name, out current);
			_Handlers[name] = Delegate.Combine(current, handler);
		}

		public void Remove(string name, Delegate handler)
		{
			Delegate current;
			if (_Handlers.TryGetValue(name, out current))
				_Handlers[name] = Delegate.Remove(current, handler);
		}

		/// <summary>Calls the handlers of the event with the arguments (ref arguments come back changed).</summary>
		public void Raise(string name, params object[] args)
		{
			Delegate handlers;
			if (!_Handlers.TryGetValue(name, out handlers) || handlers == null)
				return;
			foreach (Delegate handler in handlers.GetInvocationList())
				handler.DynamicInvoke(args);
		}
	}

	/// <summary>
	/// The IDE's events object (DTE.Events): one event source for each group, made when first
	/// asked for. A filter (a window, a document, a command) is not kept: every handler hears all.
	/// </summary>
	public partial class DteEvents
	{
		readonly Dictionary<string, object> _Groups = new Dictionary<string, object>();
		readonly Dictionary<string, EventSource> _Sources = new Dictionary<string, EventSource>();

		T Group<T>(string name) where T : class
		{
			object group;
			if (!_Groups.TryGetValue(name, out group))
			{
				EventSource source = new EventSource();
				_Sources[name] = source;
				group = ComStandIn.Create<T>(source);
				_Groups[name] = group;
			}
			return (T)group;
		}

		/// <summary>
		/// Raises an event of a group whose handlers were asked for (others have none); ref
		/// arguments come back changed in args.
		/// </summary>
		public void Raise(string group, string name, params object[] args)
		{
			EventSource source;
			if (_Sources.TryGetValue(group, out source))
				source.Raise(name, args);
		}

		public SolutionEvents get_SolutionEvents() { return Group<SolutionEvents>("Solution"); }
		public DocumentEvents get_DocumentEvents(Document WindowFilter) { return Group<DocumentEvents>("Document"); }
		public WindowEvents get_WindowEvents(Window WindowFilter) { return Group<WindowEvents>("Window"); }
		public TextEditorEvents get_TextEditorEvents(TextDocument TextDocumentFilter) { return Group<TextEditorEvents>("TextEditor"); }
		public CommandEvents get_CommandEvents(string Guid, int ID) { return Group<CommandEvents>("Command"); }
		public OutputWindowEvents get_OutputWindowEvents(string Pane) { return Group<OutputWindowEvents>("OutputWindow"); }
		public BuildEvents get_BuildEvents() { return Group<BuildEvents>("Build"); }
		public DebuggerEvents get_DebuggerEvents() { return Group<DebuggerEvents>("Debugger"); }
		public SelectionEvents get_SelectionEvents() { return Group<SelectionEvents>("Selection"); }
		public FindEvents get_FindEvents() { return Group<FindEvents>("Find"); }
		public DTEEvents get_DTEEvents() { return Group<DTEEvents>("DTE"); }
		public ProjectItemsEvents get_MiscFilesEvents() { return Group<ProjectItemsEvents>("MiscFiles"); }
		public ProjectItemsEvents get_SolutionItemsEvents() { return Group<ProjectItemsEvents>("SolutionItems"); }

		/// <summary>A language's project item events ("CSharpProjectItemsEvents", ...).</summary>
		public object GetObject(string Name)
		{
			return Group<ProjectItemsEvents>(Name);
		}
	}

	public partial class Dte
	{
		readonly DteEvents _Events = new DteEvents();

		public DteEvents EventsObject { get { return _Events; } }

		Events _EventsProxy;

		public Events get_Events() { return _EventsProxy ?? (_EventsProxy = ComStandIn.Create<Events>(_Events)); }
	}
}
