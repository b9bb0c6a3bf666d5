using System;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Provides IDE integration for the DevExpress CodeRush core.
	/// </summary>
	public interface ILoaderEngine : ILoaderService {
		#region Methods

		#region LoadProcess
		/// <summary>
		/// Perform first time CodeRush loading. This method load plugins only (eg load all modules in the plugin folder).
		/// Do not load toolbars, helpers or commands.
		/// </summary>
		void StartUp();

		/// <summary>
		/// Unload all plugins and core actions. Do not perform unload of the toolbar, helpers or commands.
		/// </summary>
		void UnloadAll();
		/// <summary>
		/// Loads menus, encapsulators and all other IDE-based addins into the
		/// Visual Studio IDE.
		/// </summary>
		void LoadCore();
		/// <summary>
		/// Unloads all the addins from the current instance of DevExpress CodeRush.
		/// </summary>
		void UnloadCore();

		/// <summary>
		/// Extensibility.Connect.OnDisconnection
		/// </summary>
		void UnloadCore(Extensibility.ext_DisconnectMode disconnectedMode);

		#region Plugin registration
		/// <summary>
		/// Registers an existing CodeRush Action with the Visual Studio IDE.
		/// </summary>
		/// <param name="action">The action being registered.</param>
		void RegisterAction(Action action);
		void RegisterEvent(string name);
		void RegisterEvent(string eventName, string eventGroup);
		/// <summary>
		/// Registers a <see cref="TextCommand"/> with the Visual Studio IDE.
		/// </summary>
		void RegisterTextCommand(TextCommand command);
		/// <summary>
		/// Registers a PlugInExtension with CodeRush.
		/// </summary>
		void RegisterPlugInExtension(PlugInExtension extension);
		void RegisterOptionsPage(OptionsPageType pageType);
		void RegisterViewPane(ViewPaneType pageType);
		/// <summary>
		/// Registers a Tool Window.
		/// </summary>
		void RegisterToolWindow(ToolWindow window);

		#endregion
		#endregion

		/// <summary>
		/// These request a service or an event by name, and the DemandResult gives the outcome.
		/// </summary>
		DemandResult DemandService(string name);
		DemandResult DemandEvent(string name);

		#region Commanding
		void TriggerIdle();
		#endregion Commanding

		#endregion Methods

		#region Properties
		bool Profiling { get; }

		IPlugInAssemblyCollection EvaluationAssemblies { get; }
		IPlugInAssemblyCollection ExpiredAssemblies { get; }
		IPlugInAssemblyCollection FutureAssemblies { get; }
		IPlugInAssemblyCollection ProductModuleAssemblies { get; }
		IPlugInAssemblyCollection SystemPlugIns { get; }
		IPlugInAssemblyCollection PlugIns { get; }
		IPlugInAssemblyCollection CommunityPlugIns { get; }
		IPlugInAssemblyCollection CommunitySystemAssemblies { get; }

		/// <summary>
		/// Returns the plug-in assembly collections listed above together in one array.
		/// </summary>
		IPlugInAssemblyCollection[] GetPlugInsCollections();

		/// <summary>
		/// Loads the given plug-in assembly directly.
		/// </summary>
		void ForcedAssemblyLoad(IPlugInAssembly lPlugInAssembly);
		void RefreshPluginAssemblyCollections();
		#endregion
	}
}
