/*
 * Hooks the environment's before- and after-execute command events and relays them to IVSEvents,
 * wrapping the GUID, ID and custom arguments. It lets before-execute listeners change whether the
 * command's default handling is cancelled.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Events
{
	class CommandEvents
	{
		private readonly IVSEvents vsEvents;
		private readonly IVsServices vsServices;
		private EnvDTE.CommandEvents commandEvents;

		public CommandEvents(IVSEvents vsEvents, IVsServices vsServices)
		{
			this.vsEvents = vsEvents;
			this.vsServices = vsServices;

			if (vsServices != null && vsServices.DTE != null)
				commandEvents = vsServices.DTE.Events.CommandEvents[null, 0];
			if (commandEvents == null)
				return;
			commandEvents.BeforeExecute += ehBeforeExecute;
			commandEvents.AfterExecute += ehAfterExecute;
		}

		private void ehAfterExecute(string guid, int id, object customIn, object customOut)
		{
			CommandExecutedEventArgs args = new CommandExecutedEventArgs(guid, id, customIn, customOut);
			vsEvents.RaiseCommandExecuted(args);
		}

		private void ehBeforeExecute(string guid, int id, object customIn, object customOut, ref bool cancelDefault)
		{
			CommandExecutingEventArgs args = new CommandExecutingEventArgs(guid, id, customIn, customOut, cancelDefault);
			vsEvents.RaiseCommandExecuting(args);
			// Listeners may change args.CancelDefault, and writing it back through the ref
			// parameter is what hands their decision to the environment.
			if (cancelDefault != args.CancelDefault)
				cancelDefault = args.CancelDefault;
		}

	}
}
