// Stand-in for the IDE's command table (DTE.Commands; the IDE can't run here), continued: the commands listed, as
// the core reads each one's key bindings to find the IDE's shortcuts that a shortcut of its own conflicts with.
using System.Collections;
using System.Collections.Generic;
using EnvDTE;

namespace IdeHost
{
	public partial class CommandTable
	{
		internal IEnumerable<NamedCommand> All { get { return _Commands; } }
	}

	public partial class DteCommands
	{
		public IEnumerator GetEnumerator()
		{
			List<object> commands = new List<object>();
			foreach (NamedCommand command in _Table.All)
				commands.Add(ComStandIn.Create<Command>(command));
			return commands.GetEnumerator();
		}
	}
}
