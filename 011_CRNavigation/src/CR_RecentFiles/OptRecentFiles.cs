/*
 * Options page for the recent-files feature that moves five settings between its editors and a
 * RecentFilesOptions object. On PreparePage and HandleOptionsChanged it loads the options from
 * storage and copies them into the controls. On CommitChanges it copies the controls into a fresh
 * options object and saves it. RestoreDefaults only fills the controls from a default object, so
 * nothing is stored until a commit. The static GetOptionsStorage and LoadOptions helpers open the
 * same "Recent Files Options" storage that RecentFilesPlugIn reads directly, so settings can be
 * read without an instance of the page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;

namespace CR_RecentFiles
{
  [UserLevel(UserLevel.NewUser)]
  public class OptRecentFiles : OptionsPage
  {
    /// <summary>
    /// Container for designer components; Dispose releases it only when it is non-null.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Text editor for the default extension filter; it starts as "*", which the hint label beside
    /// it describes as matching all extensions.
    /// </summary>
    private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edDefExt;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label2;
    private CheckEdit chkDisplayTmpFiles;
    private CheckEdit chkUseNetworkFiles;
    private System.Windows.Forms.Label label3;
    /// <summary>
    /// Spin editor for the maximum number of tracked files, bounded to 500 through 10,000,000 in
    /// InitializeComponent.
    /// </summary>
    private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edNumFiles;
    private CheckEdit chkShowFullPath;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Label label1;

    public OptRecentFiles ()
    {
      InitializeComponent();
    }

    protected override void Initialize ()
		{
			base.Initialize ();
		}
		
		/// <summary>
		/// The category and page name identify this page to the options system; Category and
		/// PageName return them, and Storage combines them.
		/// </summary>
		public static string GetCategory ()
		{
			return CodeRush.Options.Categories.IDE;
		}

		public static string GetPageName ()
		{
			return "Recent Files";
		}

		/// <summary>
		/// Opens a new storage for the category and page name on each get; the caller must dispose
		/// it.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get
			{
				return CodeRush.Options.GetStorage (GetCategory (), GetPageName ());
			}
		}

    public override string Category
    {
      get { return GetCategory (); }
    }

    public override string PageName
    {
      get { return GetPageName (); }
    }
		
    /// <summary>
    /// Designer-built layout. The editors' properties and the page itself enter BeginInit, and
    /// layout is suspended before any property is set. EndInit and ResumeLayout run at the end so
    /// the settings are applied as one batch.
    /// </summary>
    private void InitializeComponent ()
    {
      this.edDefExt = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
      this.label4 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.chkDisplayTmpFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkUseNetworkFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label3 = new System.Windows.Forms.Label();
      this.edNumFiles = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
      this.chkShowFullPath = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDefExt.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDisplayTmpFiles.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseNetworkFiles.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edNumFiles.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowFullPath.Properties)).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // edDefExt
      // 
      this.edDefExt.EditValue = "*";
      this.edDefExt.Location = new System.Drawing.Point(273, 29);
      this.edDefExt.Name = "edDefExt";
      this.edDefExt.Size = new System.Drawing.Size(32, 20);
      this.edDefExt.TabIndex = 3;
      // 
      // label4
      // 
      this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.label4.Location = new System.Drawing.Point(3, 26);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(184, 26);
      this.label4.TabIndex = 2;
      this.label4.Text = "Default file extension for filter:";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label2
      // 
      this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.label2.Location = new System.Drawing.Point(3, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(208, 26);
      this.label2.TabIndex = 0;
      this.label2.Text = "Maximum number of files to track:";
      this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.label1.Location = new System.Drawing.Point(343, 26);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(192, 26);
      this.label1.TabIndex = 4;
      this.label1.Text = "(\" * \" matches all extensions)";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // chkDisplayTmpFiles
      // 
      this.chkDisplayTmpFiles.Location = new System.Drawing.Point(3, 94);
      this.chkDisplayTmpFiles.Name = "chkDisplayTmpFiles";
      this.chkDisplayTmpFiles.Properties.Caption = "Include missing files in list.";
      this.chkDisplayTmpFiles.Size = new System.Drawing.Size(264, 18);
      this.chkDisplayTmpFiles.TabIndex = 5;
      // 
      // chkUseNetworkFiles
      // 
      this.chkUseNetworkFiles.Location = new System.Drawing.Point(3, 118);
      this.chkUseNetworkFiles.Name = "chkUseNetworkFiles";
      this.chkUseNetworkFiles.Properties.Caption = "Include network files in list.";
      this.chkUseNetworkFiles.Size = new System.Drawing.Size(264, 18);
      this.chkUseNetworkFiles.TabIndex = 6;
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
      this.label3.Location = new System.Drawing.Point(18, 143);
      // The 18-pixel left margin indents this note under the network checkbox in the row above it.
      this.label3.Margin = new System.Windows.Forms.Padding(18, 4, 3, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(246, 13);
      this.label3.TabIndex = 7;
      this.label3.Text = "This may take time if network path is not available";
      this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // edNumFiles
      // 
      this.edNumFiles.EditValue = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.edNumFiles.Location = new System.Drawing.Point(273, 3);
      this.edNumFiles.Name = "edNumFiles";
      this.edNumFiles.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
      // The "n0" display format and edit mask show and accept whole numbers only, matching the int
      // that ControlsToOptions converts to.
      this.edNumFiles.Properties.DisplayFormat.FormatString = "n0";
      this.edNumFiles.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
      this.edNumFiles.Properties.Mask.EditMask = "n0";
      // Upper bound of 10,000,000, built the same way as the value above.
      this.edNumFiles.Properties.MaxValue = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
      // The lower bound equals the 500 default.
      this.edNumFiles.Properties.MinValue = new decimal(new int[] {
            500,
            0,
            0,
            0});
      this.edNumFiles.Size = new System.Drawing.Size(64, 20);
      this.edNumFiles.TabIndex = 8;
      // 
      // chkShowFullPath
      // 
      this.chkShowFullPath.Location = new System.Drawing.Point(3, 70);
      // The 18-pixel top margin separates the checkbox group from the two rows of editors above
      // it.
      this.chkShowFullPath.Margin = new System.Windows.Forms.Padding(3, 18, 3, 3);
      this.chkShowFullPath.Name = "chkShowFullPath";
      this.chkShowFullPath.Properties.Caption = "Show full path column.";
      this.chkShowFullPath.Size = new System.Drawing.Size(264, 18);
      this.chkShowFullPath.TabIndex = 9;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.label3, 0, 5);
      this.tableLayoutPanel1.Controls.Add(this.chkShowFullPath, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.chkUseNetworkFiles, 0, 4);
      this.tableLayoutPanel1.Controls.Add(this.edNumFiles, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.chkDisplayTmpFiles, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.label4, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.edDefExt, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.label1, 2, 1);
      // Docking to Fill makes the table take the page's whole client area.
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 6;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel1.Size = new System.Drawing.Size(530, 480);
      this.tableLayoutPanel1.TabIndex = 10;
      // 
      // OptRecentFiles
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "OptRecentFiles";
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptRecentFiles_CommitChanges);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptRecentFiles_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptRecentFiles_RestoreDefaults);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edDefExt.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkDisplayTmpFiles.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkUseNetworkFiles.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edNumFiles.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkShowFullPath.Properties)).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    protected override void Dispose (bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose ();
      base.Dispose (disposing);
    }
    
    /// <summary>
    /// Each option property needs a line here and one in ControlsToOptions to round-trip through
    /// the page.
    /// </summary>
    private void OptionsToControls (RecentFilesOptions options)
    {
      // The int is widened implicitly to the editor's decimal Value.
      this.edNumFiles.Value = options.NumFiles;
      this.edDefExt.Text = options.DefExt;
      this.chkDisplayTmpFiles.Checked = options.DisplayTmpFiles;
      this.chkUseNetworkFiles.Checked = options.UseNetworkFiles;
      this.chkShowFullPath.Checked = options.ShowPathColumn;
    }
    
    private void ControlsToOptions (RecentFilesOptions options)
    { 
      // Convert.ToInt32 on a decimal rounds to the nearest integer, with ties going to even, and
      // throws OverflowException outside the int range; the editor's 10,000,000 maximum is far
      // below int.MaxValue.
      options.NumFiles = Convert.ToInt32 (this.edNumFiles.Value);
      options.DefExt = this.edDefExt.Text;
      options.DisplayTmpFiles = this.chkDisplayTmpFiles.Checked;
      options.UseNetworkFiles = this.chkUseNetworkFiles.Checked;
      options.ShowPathColumn = this.chkShowFullPath.Checked;
    }

    /// <summary>
    /// LoadOptions disposes the storage it is given, so the storage passed here must not be used
    /// afterwards.
    /// </summary>
    private void Reload (DecoupledStorage storage)
    {
      OptionsToControls(LoadOptions (storage));
    }

    protected override void HandleOptionsChanged (OptionsPageStorageEventArgs ea)
    {
      // The event's storage is disposed by LoadOptions through Reload once it has been read.
      Reload (ea.Storage);
		}

    private void OptRecentFiles_CommitChanges (object sender, OptionsPageStorageEventArgs ea)
    {
      // A fresh object starts with defaults, but ControlsToOptions overwrites all five fields, so
      // nothing depends on those defaults.
      RecentFilesOptions lOptions = new RecentFilesOptions();
      ControlsToOptions(lOptions);
      
      // A separate storage is opened instead of using ea.Storage, and the using block disposes it
      // after the save.
      using (DecoupledStorage lStorage = GetOptionsStorage ())
          lOptions.Save (lStorage);
    }

    private void OptRecentFiles_PreparePage (object sender, OptionsPageStorageEventArgs ea)
    {
      // Reloads the controls from storage, replacing whatever they currently show.
      Reload(GetOptionsStorage ());
    }

    private void OptRecentFiles_RestoreDefaults (object sender, OptionsPageEventArgs ea)
    {
      // The constructor calls ResetToDefaults, so this shows 500 files, "*", missing files off,
      // network files on and the path column off. Storage stays unchanged until the page is
      // committed.
      RecentFilesOptions options = new RecentFilesOptions();
      OptionsToControls(options);
    }
    
    // ------------
    // Support
    // ---------

    public static DecoupledStorage GetOptionsStorage ()
    {
      // The IDE category and the name "Recent Files Options" must stay in step with
      // RecentFilesPlugIn.LoadOptions, which opens the same storage by its literal name.
      return CodeRush.Options.GetStorage (CodeRush.Options.Categories.IDE, "Recent Files Options");
    }

    public static RecentFilesOptions LoadOptions ()
    {
      // Opens a new storage, reads it and disposes it, so each call sees what is currently stored.
      return LoadOptions (GetOptionsStorage());
    }

    public static RecentFilesOptions LoadOptions (DecoupledStorage storage)
    {
      RecentFilesOptions option = new RecentFilesOptions ();
      // The using statement disposes the storage on exit even when Load throws, so ownership
      // passes to this method.
      using (storage)
        option.Load (storage);
      return option;
    }
  }
}
