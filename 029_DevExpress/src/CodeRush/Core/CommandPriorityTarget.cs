using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Puts a command target at the front of the IDE's command chain for as long as it lives:
	/// the constructor registers it as a priority target, Dispose unregisters it.
	/// </summary>
	internal sealed class CommandPriorityTarget : IDisposable
	{
		IVsRegisterPriorityCommandTarget _Registrar;
		uint _Cookie;
		bool _Registered;

		public CommandPriorityTarget(IVsRegisterPriorityCommandTarget registrar, IOleCommandTarget target)
		{
			_Registrar = registrar;
			_Registered = ErrorHandler.Succeeded(registrar.RegisterPriorityCommandTarget(0, target, out _Cookie));
		}

		public void Dispose()
		{
			if (!_Registered)
				return;
			_Registered = false;
			_Registrar.UnregisterPriorityCommandTarget(_Cookie);
		}
	}
}
