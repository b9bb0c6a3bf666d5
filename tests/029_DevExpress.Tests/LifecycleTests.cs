using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using Extensibility;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>
	/// A service a plug-in adds to the core: it records the causes it is initialized and finalized
	/// with, and the order it is called in.
	/// </summary>
	class ProbeService : Service {
		readonly string _Name;
		readonly List<string> _Log;
		public readonly List<InitializeCause> Initialized = new List<InitializeCause>();
		public readonly List<FinalizeCause> Finalized = new List<FinalizeCause>();
		public bool Throws;

		public ProbeService(string name, List<string> log) {
			_Name = name;
			_Log = log ?? new List<string>();
		}
		protected override void InitializeService(InitializeCause cause) {
			_Log.Add("init " + _Name);
			if (Throws)
				throw new InvalidOperationException(_Name);
			Initialized.Add(cause);
		}
		protected override void FinalizeService(FinalizeCause cause) {
			_Log.Add("final " + _Name);
			Finalized.Add(cause);
		}
		protected override string Name { get { return _Name; } }
	}

	/// <summary>
	/// A plug-in as the designer writes it: it subscribes in InitializePlugIn.
	/// </summary>
	class ProbePlugIn : StandardPlugIn {
		public readonly List<string> Features = new List<string>();
		public int InitializeCount;
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			InitializeCount++;
			FeatureInvoked += ea => Features.Add(ea.FeatureCategory);
		}
	}

	/// <summary>
	/// An extension a plug-in declares: it registers under its category when its designer init ends.
	/// </summary>
	class ProbeExtension : ExtensionBase {
		public ProbeExtension(string name) {
			ExtensionName = name;
		}
		protected override string ExtensionCategory { get { return "Probes"; } }
	}

	public class LifecycleTests {
		[Fact]
		public void CoreInitializesAndFinalizesServicesWithTheirCause() {
			if (CodeRush.Initialized)
				Core.Stop(ext_DisconnectMode.ext_dm_HostShutdown);
			ProbeService probe = new ProbeService("Probe", null);

			Core.Start(CodeRushStateCause.User, probe);
			Assert.True(CodeRush.Initialized);
			Assert.Equal(InitializeCause.PlugInInstalled, Assert.Single(probe.Initialized));

			Core.Stop(ext_DisconnectMode.ext_dm_HostShutdown);
			Assert.False(CodeRush.Initialized);
			Assert.Equal(FinalizeCause.AppShutdown, Assert.Single(probe.Finalized));
			Assert.Null(CodeRush.Color);

			probe = new ProbeService("Probe", null);
			Core.Start(CodeRushStateCause.Host, probe);
			Assert.Equal(InitializeCause.AppStartup, Assert.Single(probe.Initialized));
			Core.Stop(ext_DisconnectMode.ext_dm_UserClosed);
			Assert.Equal(FinalizeCause.PlugInUninstalled, Assert.Single(probe.Finalized));
		}

		[Fact]
		public void CoreRefusesSecondInitializeAndFinalizeWhenNotInitialized() {
			Core.Start();
			Assert.Throws<ZenmeRixException>(() => CodeRush.InitializeZenmeRix(Core.Dte, CodeRushStateCause.Host));
			Core.Stop(ext_DisconnectMode.ext_dm_HostShutdown);
			Assert.Throws<ZenmeRixException>(() => CodeRush.FinalizeZenmeRix(ext_DisconnectMode.ext_dm_HostShutdown));
		}

		[Fact]
		public void ServicesFinalizeInReverseOrderAndOneFailureStopsNoOther() {
			List<string> log = new List<string>();
			ServiceManager manager = new ServiceManager();
			ProbeService first = new ProbeService("First", log), broken = new ProbeService("Broken", log), last = new ProbeService("Last", log);
			broken.Throws = true;
			manager.Add(first);
			manager.Add(broken);
			manager.Add(last);

			manager.InitializeAll(InitializeCause.AutoLoad);
			manager.FinalizeAll(FinalizeCause.Unloading);

			Assert.Equal(new[] { "init First", "init Broken", "init Last", "final Last", "final Broken", "final First" }, log);
			Assert.Equal(InitializeCause.AutoLoad, Assert.Single(last.Initialized));
			Assert.Equal(FinalizeCause.Unloading, Assert.Single(first.Finalized));
		}

		[Fact]
		public void ServicesAreFoundUnderTheirNameAsTheirOwnType() {
			Core.Start();
			ServiceManager manager = Core.Services;
			Assert.Same(CodeRush.Color, manager[ColorServices.STR_ServiceName]);
			Assert.IsType<ColorServices>(manager["Color"]);
			Assert.Same(CodeRush.PlugInExtensions, manager["PlugInExtensions"]);
			Assert.Null(manager["NoSuchService"]);

			ProbeService probe = new ProbeService("Extra", null);
			manager.Add(probe);
			Assert.Throws<ArgumentException>(() => manager.Add(new ProbeService("Extra", null)));
			manager.Remove(probe);
			Assert.Throws<ArgumentException>(() => manager.Remove(probe));
		}

		[Fact]
		public void PlugInInitializesWhenItsDesignerInitEndsAndDisposeDetachesItsHandlers() {
			Core.Start();
			ProbePlugIn plugIn = new ProbePlugIn();
			ISupportInitialize init = plugIn;
			init.BeginInit();
			Assert.Equal(0, plugIn.InitializeCount);
			init.EndInit();
			Assert.Equal(1, plugIn.InitializeCount);

			EventNexus.OnFeatureInvoked("Navigation", "first");
			plugIn.Dispose();
			EventNexus.OnFeatureInvoked("Refactoring", "second");

			Assert.Equal(new[] { "Navigation" }, plugIn.Features);
		}

		[Fact]
		public void DisposedExtensionIsNoLongerFoundByName() {
			Core.Start();
			ProbeExtension extension = new ProbeExtension("Probe");
			ISupportInitialize init = extension;
			init.BeginInit();
			init.EndInit();
			Assert.Equal(new PlugInExtension[] { extension }, CodeRush.PlugInExtensions.Find("Probes", "Probe"));

			extension.Dispose();

			Assert.Empty(CodeRush.PlugInExtensions.Find("Probes", "Probe"));
		}
	}
}
