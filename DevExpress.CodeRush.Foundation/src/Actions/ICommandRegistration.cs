using System;

namespace DevExpress.CodeRush.Foundation.Actions {
	/// <summary>
	/// The IDE's commands as the engine's services run them: by name with its parameters, or by
	/// command group and id. True when the IDE ran the command.
	/// </summary>
	public interface ICommandRegistration {
		bool Execute(string commandName, string parameters);
		bool Execute(Guid commandGroup, uint commandID, object parameters);
	}
}
