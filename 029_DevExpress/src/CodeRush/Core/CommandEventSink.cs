/*
 * Turns IDE command notifications into CodeRush events. Before a command runs, filtered commands
 * disable the editor idle timer, and two events fire in turn: CommandExecuting, then
 * BeforeCommandExecute. After it runs, the timer is resumed for the same filtered commands, and
 * CommandExecuted then AfterCommandExecute fire.
 */
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics.Commands;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			partial class CommandEventSink : VSEventSink {
				void ehAfterExecute(string guid, int id, object customIn, object customOut) {
					if (IsFilteredCommand(guid, id)) {
						CodeRush.EditorIdleMonitor.ResumeIdleTimer();
					}
					CommandExecutedEventArgs ea = new CommandExecutedEventArgs(guid, id, customIn, customOut);
                    if (g_LogVsCommands)
                        DevExpress.CodeRush.Diagnostics.Commands.Log.SendMsg("Command executed: {0}", ea);
					FireHandler(CodeRushEventKey.CommandExecuted, ea);
					FireHandler(CodeRushEventKey.AfterCommandExecute, new AfterCommandExecuteEventArgs(guid, id, customIn, customOut));
				}
				void ehBeforeExecute(string guid, int id, object customIn, object customOut, ref bool cancelDefault) {
					if (IsFilteredCommand(guid, id)) {
						CodeRush.EditorIdleMonitor.DisableIdleTimer();
					}
					CommandExecutingEventArgs ea = new CommandExecutingEventArgs(guid, id, customIn, customOut, cancelDefault);
					FireHandler(CodeRushEventKey.CommandExecuting, 0, "CancelEvent", ea);
					// A listener that sets CancelDefault is written back through the ref
					// parameter, so the IDE skips its own handling of the command.
					if (cancelDefault != ea.CancelDefault) {
						cancelDefault = ea.CancelDefault;
					}
					// Built from the possibly updated value, so BeforeCommandExecute listeners see
					// what CommandExecuting listeners chose and may override it.
					BeforeCommandExecuteEventArgs ea2 = new BeforeCommandExecuteEventArgs(guid, id, customIn, customOut, cancelDefault);
					FireHandler(CodeRushEventKey.BeforeCommandExecute, ea2);
					if (cancelDefault != ea2.CancelDefault) {
						cancelDefault = ea2.CancelDefault;
					}
				}
			}
		}
	}
}
