/*
 * A CodeRush plug-in registers itself as the status bar engine and, on the UI thread, places a
 * StatusBarHost into a Grid taken from the Visual Studio main window. The IStatusBarEngine members
 * pass sector requests on to that host. They return null or do nothing while no host exists, as
 * when the main window or its status bar cannot be found.
 */
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.StatusBar;
using DevExpress.ZenmeRix.Threading;
using WinMediaColor = System.Windows.Media.Color;
using WinMouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace CynoLin {
	public class StatusBarEnginePlugIn: StandardPlugIn, IStatusBarEngine {
		StatusBarHost _Host;
		System.ComponentModel.IContainer components;

		public StatusBarEnginePlugIn() {
			InitializeComponent();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			DevExpress.CodeRush.Core.CodeRush.Interfaces.RegisterStatusBarEngine(this);
			// Send runs InitializeStatusBar synchronously on the UI thread, so the host exists, or
			// stays null, before InitializePlugIn returns.
			SynchronizationManager.UIThreadContext.Send(delegate { InitializeStatusBar(); }, null);
		}
		public override void FinalizePlugIn() {
			DevExpress.CodeRush.Core.CodeRush.Interfaces.UnregisterStatusBarEngine();
			base.FinalizePlugIn();
		}

		Grid CreateStatusBarContainer() {
			if(DevExpress.CodeRush.Core.CodeRush.ApplicationObject == null) return null;
			EnvDTE.Window window = DevExpress.CodeRush.Core.CodeRush.ApplicationObject.MainWindow;
			if(window == null) return null;
			HWND wnd = new HWND(window.HWnd);
			if(wnd.IsEmpty) return null;
			// Visual Studio 2010 and later take the WPF integration path; earlier versions
			// subclass the native status bar through WindowStatusBarIntegration.
			if(CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS_2010))
				return WpfStatusBarIntegration.ObtainHost(wnd);
			return WindowStatusBarIntegration.ObtainContainer(wnd);
		}
		void InitializeStatusBar() {
			Grid container = CreateStatusBarContainer();
			if(container == null) return;
			_Host = new StatusBarHost();
			// Clears any earlier children so that the container holds only this host.
			container.Children.Clear();
			container.Children.Add(_Host);
		}
		#region IStatusBarEngine Members
		public DevExpress.ZenmeRix.StatusBar.IStatusBarSector AddSector(string name) {
			if(_Host == null) return null;
			return _Host.AddSector(name);
		}
		public DevExpress.ZenmeRix.StatusBar.IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent) {
			if(_Host == null) return null;
			// Behaves like the four-argument overload with useHintSettings set to false.
			return _Host.AddSectorWithIcon(name, icon, hintContent, false);
		}
		public DevExpress.ZenmeRix.StatusBar.IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent, bool useHintSettings) {
			if(_Host == null) return null;
			return _Host.AddSectorWithIcon(name, icon, hintContent, useHintSettings);
		}
		public void RemoveSector(string name) {
			if(_Host == null) return;
			_Host.RemoveSector(name);
		}
		public void RemoveSector(DevExpress.ZenmeRix.StatusBar.IStatusBarSector sector) {
			if(_Host == null) return;
			_Host.RemoveSector(sector);
		}
		public DevExpress.ZenmeRix.StatusBar.IStatusBarSector FindSector(string name) {
			if(_Host == null) return null;
			return _Host.FindSector(name);
		}
		public DevExpress.ZenmeRix.StatusBar.IStatusBarSector FindSectorOrCreate(string name) {
			// Looks up by name first and adds only when nothing is found; with no host, both steps
			// return null.
			IStatusBarSector sector = FindSector(name);
			if(sector != null) return sector;
			return AddSector(name);
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		void InitializeComponent() {
			components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			((System.ComponentModel.ISupportInitialize)this).EndInit();
		}
	}
}
