/*
 * Registers an About action in the Help menu that opens About2012 as a modal dialog owned by the
 * IDE. After the host finishes loading, it shows the same dialog at most once per calendar day
 * while an expiring trial product is past its expiration date. It then makes sure a usable
 * community plug-in folder is registered.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;

namespace DX_About
{
	/// <summary>
	/// AboutPlugIn encapsulates a CodeRush plug-in.
	/// </summary>
	public class AboutPlugIn : StandardPlugIn
	{
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.Core.Action actAbout;

		/// <summary>
		/// AboutPlugIn's constructor.
		/// </summary>
		public AboutPlugIn()
		{
			// InitializeComponent() is required to support the Visual Studio.NET interface.
			// It should be called first.
			InitializeComponent();
		}

		/// <summary>
		/// Checks wait for ZenmeRixLoaded because product and options data are used there, not during
		/// plug-in initialization.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			
			// Connect to coderush events
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(EventNexus_CodeRushLoaded);
		}

		public override void FinalizePlugIn()
		{
			// Removing a new delegate instance works because delegates compare by target and
			// method.
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(EventNexus_CodeRushLoaded);
			base.FinalizePlugIn();
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			actAbout = new DevExpress.CodeRush.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(actAbout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actAbout
			// 
			this.actAbout.ActionName = "About";
			this.actAbout.ButtonText = "&About...";
			this.actAbout.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.HelpMenu;
			this.actAbout.Description = "Brings up the About box";
			this.actAbout.ImageBackColor = System.Drawing.Color.Empty;
			this.actAbout.Position = 7;
			this.actAbout.ToolbarItem.ButtonIsPressed = false;
			this.actAbout.ToolbarItem.Caption = null;
			this.actAbout.ToolbarItem.Image = null;
			this.actAbout.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actAbout_Execute);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actAbout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

        private void actAbout_Execute(ExecuteEventArgs ea) {
            using (About2012 aboutForm = new About2012())
                aboutForm.ShowDialog(CodeRush.IDE);
        }

        private void EventNexus_CodeRushLoaded(ZenmeRixLoadedEventArgs ea) {
            foreach (ZenmeRixProduct product in ProductManager.TrialProducts) {
                if (product.Expires) {
                    if (product.ExpirationDate.Date < DateTime.Now) {
                        using (DecoupledStorage storage = CodeRush.Options.GetStorage("Core", "Evaluation")) {
                            // The current time is stored before the comparison, so the warning
                            // shows only when the last one fell on another day. The
                            // DateTime.MinValue default means the first check always shows it.
                            DateTime lastWarning = storage.ReadDateTime("Expiration", "LastWarning", DateTime.MinValue);
                            storage.WriteDateTime("Expiration", "LastWarning", DateTime.Now);
                            if (DateTime.Now.Date != lastWarning.Date) {
                                About2012 aboutForm = new About2012();
                                aboutForm.ShowDialog(CodeRush.IDE);
                                break;
                            }
                        }
                    }
                }
            }
            // Falls back to the default community path when the registered one is missing or
            // unreadable.
            if (!CommunityFolderHelper.IsFolderDefined())
                CommunityFolderHelper.SetDefaultPath();
        }
	}
}
