/*
 * The "Navigation Links" options page under "Editor\Painting". It hosts the same
 * NavLinksSettingsControl as the navigation-fields page but moves the LineColor of
 * NavLinksSettings. On prepare, it loads settings from the page storage and shows their color in
 * the control. On commit, it writes the control's color over NavLinksSettings.Default, saves it
 * and disposes the storage. Restore-defaults updates only the control.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;

namespace ElmeLix
{
	public class OptNavLinks : OptionsPage
	{
		private NavLinksSettingsControl ctrlNavLinksSettings;
		private System.ComponentModel.Container components = null;

		#region Constructor(s)
		public OptNavLinks()
		{
			// 
			// Required designer support
			// 
			InitializeComponent();
		}
		#endregion

		protected override void Initialize()
		{
			base.Initialize();
		}
		public static string GetCategory()
		{
			return "Editor\\Painting";
		}
		public static string GetPageName()
		{
			return "Navigation Links";
		}
		public static DecoupledStorage Storage
		{
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}

		/// <summary>
		/// Opens the Options dialog directly at "Editor\Painting\Navigation Links".
		/// </summary>
		public static void Show()
		{
			CodeRush.Command.Execute("Options", FullPath);
		}

		public static string FullPath
		{
			get { return GetCategory() + @"\" + GetPageName(); }
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         this.ctrlNavLinksSettings = new ElmeLix.NavLinksSettingsControl();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         this.SuspendLayout();
			// 
			// ctrlNavLinksSettings
			// 
         this.ctrlNavLinksSettings.Color = System.Drawing.Color.Lime;
         this.ctrlNavLinksSettings.Location = new System.Drawing.Point(0, 0);
         this.ctrlNavLinksSettings.Name = "ctrlNavLinksSettings";
         this.ctrlNavLinksSettings.Size = new System.Drawing.Size(400, 264);
         this.ctrlNavLinksSettings.TabIndex = 0;
			// 
			// OptNavLinks
			// 
         this.Controls.Add(this.ctrlNavLinksSettings);
         this.Name = "OptNavLinks";
         this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptNavLinks_RestoreDefaults);
         this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptNavLinks_PreparePage);
         this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptNavLinks_CommitChanges);
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
         this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Does nothing when settings is null, so the control keeps its current color.
		/// </summary>
		private void TransferToControls(NavLinksSettings settings)
		{
			if (settings == null)
				return;
			ctrlNavLinksSettings.Color = settings.LineColor;
		}
		/// <summary>
		/// Only LineColor comes from the control; any other values come from whatever
		/// NavLinksSettings.Default returns.
		/// </summary>
		private NavLinksSettings TransferToSettings()
		{
			NavLinksSettings settings = NavLinksSettings.Default;
			settings.LineColor = ctrlNavLinksSettings.Color;
			return settings;
		}

		private void OptNavLinks_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferToControls(NavLinksSettings.Default);
		}

		private void OptNavLinks_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			NavLinksSettings settings = new NavLinksSettings();
			settings.Load(ea.Storage);
			TransferToControls(settings);
		}

		private void OptNavLinks_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			NavLinksSettings settings = TransferToSettings();
			// The storage is disposed once Save returns.
			using (ea.Storage)
			{
				settings.Save(ea.Storage);
			}
		}
	}
}
