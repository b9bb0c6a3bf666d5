/*
 * The "Navigation Fields" options page under "Editor\Painting". It hosts a NavLinksSettingsControl
 * and moves the LineColor of NavFieldsSettings between that control and the page storage.
 * PreparePage loads settings from storage into the control. CommitChanges builds settings from the
 * control, saves them and disposes the storage. RestoreDefaults pushes NavFieldsSettings.Default
 * into the control without saving it.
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
	public class OptNavFields : OptionsPage
	{
		private NavLinksSettingsControl ctrlNavLinksSettings;
		private System.ComponentModel.Container components = null;

		#region Constructor(s)
		public OptNavFields()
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
			return "Navigation Fields";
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
		/// Opens the Options dialog at FullPath, "Editor\Painting\Navigation Fields".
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
			// OptNavFields
			// 
         this.Controls.Add(this.ctrlNavLinksSettings);
         this.Name = "OptNavFields";
         this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptNavFields_RestoreDefaults);
         this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptNavFields_PreparePage);
         this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptNavFields_CommitChanges);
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
		/// A null settings object leaves the control's current color unchanged.
		/// </summary>
		private void TransferToControls(NavFieldsSettings settings)
		{
			if (settings == null)
				return;
			ctrlNavLinksSettings.Color = settings.LineColor;
		}
		/// <summary>
		/// Starts from NavFieldsSettings.Default and overwrites only LineColor, so every other
		/// value comes from whatever Default returns.
		/// </summary>
		private NavFieldsSettings TransferToSettings()
		{
			NavFieldsSettings settings = NavFieldsSettings.Default;
			settings.LineColor = ctrlNavLinksSettings.Color;
			return settings;
		}
		private void OptNavFields_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			TransferToControls(NavFieldsSettings.Default);
		}

		private void OptNavFields_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Loads into a fresh instance, so values the storage does not hold come from that new
			// object.
			NavFieldsSettings settings = new NavFieldsSettings();
			settings.Load(ea.Storage);
			TransferToControls(settings);
		}

		private void OptNavFields_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			NavFieldsSettings settings = TransferToSettings();
			// The using block disposes the storage right after Save, so the storage must not be
			// used after this handler runs.
			using (ea.Storage)
			{
				settings.Save(ea.Storage);
			}
		}
	}
}
