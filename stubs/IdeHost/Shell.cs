// Stand-in for the IDE's shell (the IDE can't run here): its service provider, the shell's
// properties and property events, the selection monitor's UI contexts, the priority command
// targets and the proffered services, kept in memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace IdeHost
{
	/// <summary>
	/// The provider the shell sites a package with: each service by its id, handed out as a COM
	/// pointer; a service the stand-in doesn't hold is refused.
	/// </summary>
	class ShellServiceProvider : IOleServiceProvider
	{
		const int E_NOINTERFACE = unchecked((int)0x80004002);
		readonly Dictionary<Guid, object> _Services = new Dictionary<Guid, object>();

		public void Add(Guid serviceId, object service)
		{
			_Services[serviceId] = service;
		}

		public void Remove(Guid serviceId)
		{
			_Services.Remove(serviceId);
		}

		public void Add<TService>(object service)
		{
			Add(typeof(TService).GUID, service);
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			object service;
			if (!_Services.TryGetValue(guidService, out service))
			{
				ppvObject = IntPtr.Zero;
				return E_NOINTERFACE;
			}
			VsProfferService.ProfferedService proffered = service as VsProfferService.ProfferedService;
			if (proffered != null)
				return proffered.Provider.QueryService(ref guidService, ref riid, out ppvObject);
			ppvObject = Marshal.GetIUnknownForObject(service);
			return 0;
		}
	}

	/// <summary>
	/// The shell (IVsShell): its properties, and the sinks told when one changes.
	/// </summary>
	public class VsShell
	{
		readonly Dictionary<int, object> _Properties = new Dictionary<int, object>();
		readonly Dictionary<uint, IVsShellPropertyEvents> _Sinks = new Dictionary<uint, IVsShellPropertyEvents>();
		uint _LastCookie;

		public VsShell()
		{
			_Properties[(int)__VSSPROPID.VSSPROPID_Zombie] = true;
			// -9022: whether the shell was started from the command line (it wasn't).
			_Properties[-9022] = false;
		}

		public int AdviseShellPropertyChanges(IVsShellPropertyEvents pSink, out uint pdwCookie)
		{
			pdwCookie = ++_LastCookie;
			_Sinks[pdwCookie] = pSink;
			return 0;
		}

		public int UnadviseShellPropertyChanges(uint dwCookie)
		{
			_Sinks.Remove(dwCookie);
			return 0;
		}

		public int GetProperty(int propid, out object pvar)
		{
			if (!_Properties.TryGetValue(propid, out pvar))
				return HResult.E_INVALIDARG;
			return 0;
		}

		public int SetProperty(int propid, object var)
		{
			_Properties[propid] = var;
			foreach (IVsShellPropertyEvents sink in new List<IVsShellPropertyEvents>(_Sinks.Values))
				sink.OnShellPropertyChange(propid, var);
			return 0;
		}
	}

	/// <summary>
	/// The selection monitor (IVsMonitorSelection): UI contexts by cookie, each active or not, and
	/// the sinks told when one changes.
	/// </summary>
	public partial class VsMonitorSelection
	{
		readonly List<Guid> _Contexts = new List<Guid>();
		readonly Dictionary<uint, bool> _Active = new Dictionary<uint, bool>();
		readonly Dictionary<uint, IVsSelectionEvents> _Sinks = new Dictionary<uint, IVsSelectionEvents>();
		uint _LastSinkCookie;

		public int GetCmdUIContextCookie(ref Guid rguidCmdUI, out uint pdwCmdUICookie)
		{
			int index = _Contexts.IndexOf(rguidCmdUI);
			if (index < 0)
			{
				_Contexts.Add(rguidCmdUI);
				index = _Contexts.Count - 1;
			}
			pdwCmdUICookie = (uint)index + 1;
			return 0;
		}

		public int SetCmdUIContext(uint dwCmdUICookie, int fActive)
		{
			if (dwCmdUICookie == 0 || dwCmdUICookie > _Contexts.Count)
				return HResult.E_INVALIDARG;
			bool active = fActive != 0;
			bool was;
			_Active.TryGetValue(dwCmdUICookie, out was);
			_Active[dwCmdUICookie] = active;
			if (was != active)
				foreach (IVsSelectionEvents sink in new List<IVsSelectionEvents>(_Sinks.Values))
					sink.OnCmdUIContextChanged(dwCmdUICookie, fActive);
			return 0;
		}

		public int AdviseSelectionEvents(IVsSelectionEvents pSink, out uint pdwCookie)
		{
			pdwCookie = ++_LastSinkCookie;
			_Sinks[pdwCookie] = pSink;
			return 0;
		}

		public int UnadviseSelectionEvents(uint dwCookie)
		{
			_Sinks.Remove(dwCookie);
			return 0;
		}
	}

	/// <summary>
	/// The command targets that see every command before the focused window
	/// (IVsRegisterPriorityCommandTarget).
	/// </summary>
	public class VsPriorityCommandTargets
	{
		public readonly Dictionary<uint, IOleCommandTarget> Targets = new Dictionary<uint, IOleCommandTarget>();
		uint _LastCookie;

		public int RegisterPriorityCommandTarget(uint dwReserved, IOleCommandTarget pCmdTrgt, out uint pdwCookie)
		{
			pdwCookie = ++_LastCookie;
			Targets[pdwCookie] = pCmdTrgt;
			return 0;
		}

		public int UnregisterPriorityCommandTarget(uint dwCookie)
		{
			return Targets.Remove(dwCookie) ? 0 : HResult.E_INVALIDARG;
		}
	}

	/// <summary>
	/// The services packages offer to the others (IProfferService): they join the shell's provider
	/// until revoked.
	/// </summary>
	public class VsProfferService
	{
		readonly ShellServiceProvider _Provider;
		readonly Dictionary<uint, Guid> _Proffered = new Dictionary<uint, Guid>();
		uint _LastCookie;

		internal VsProfferService(ShellServiceProvider provider)
		{
			_Provider = provider;
		}

		public int ProfferService(ref Guid rguidService, IOleServiceProvider psp, out uint pdwCookie)
		{
			pdwCookie = ++_LastCookie;
			_Proffered[pdwCookie] = rguidService;
			_Provider.Add(rguidService, new ProfferedService(rguidService, psp));
			return 0;
		}

		public int RevokeService(uint dwCookie)
		{
			Guid service;
			if (!_Proffered.TryGetValue(dwCookie, out service))
				return HResult.E_INVALIDARG;
			_Proffered.Remove(dwCookie);
			_Provider.Remove(service);
			return 0;
		}

		/// <summary>A proffered service: the provider that offered it answers for it.</summary>
		public class ProfferedService
		{
			public readonly Guid Id;
			public readonly IOleServiceProvider Provider;
			public ProfferedService(Guid id, IOleServiceProvider provider) { Id = id; Provider = provider; }
		}
	}

	static class HResult
	{
		public const int E_INVALIDARG = unchecked((int)0x80070057);
	}
}
