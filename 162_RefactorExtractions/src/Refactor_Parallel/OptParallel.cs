/*
 * Options dialog page "Parallel Refactorings" under Editor\Refactoring, holding the
 * ParallelOptions picker mode as three check edits. PreparePage and HandleOptionsChanged load
 * ParallelOptions from the page storage and copy the mode into the check boxes. RestoreDefaults
 * copies a fresh default instance into the boxes. CommitChanges reads the boxes back into a new
 * ParallelOptions and saves it. The constructor must run InitializeComponent, since that is where
 * the three handlers are attached.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using System.ComponentModel;
using System.Windows.Forms;

namespace Refactor_Parallel
{
  [UserLevel(UserLevel.NewUser)]
  public class OptParallel : OptionsPage
  {
    private IContainer components = null;
    private LabelControl lblShowTargetPicker;
    private CheckEdit chkAlwaysShow;
    private CheckEdit chkNotShowWhenOneLocation;
    private CheckEdit chkNewerShow;
    private DevExpress.ZenmeRix.Controls.Utils.ToolTipController toolTipController;

    protected override void Initialize()
    {
      base.Initialize();
    }

    /// <summary>
    /// Gets the name of the category in which the options page should fit.
    /// </summary>
    /// <returns>A string representing the name of the options category in which this options page will be located.</returns>
    /// <remarks>If you want your options page to reside in an existing category like "Browse Mode" or "Outlining", simply set the category name to the path of that category. For example, to extend the options within the "Outlining" tree, return the path "Editor\\Outlining" from this method.</remarks>
    public static string GetCategory()
    {
      return @"Editor\Refactoring";
    }

    /// <summary>
    /// Gets the name of the page that will represent your options.
    /// </summary>
    /// <returns>A string representing the name of this options page.</returns>
    /// <remarks>Once you've added an options page, provided it has a unique name that doesn't match anything previously defined, your new page will appear under the Options dialog tree view. Try to keep the name as short as possible (like "Ranking") but something that uniquely describes the page (not just "Page1").</remarks>
    public static string GetPageName()
    {
      return "Parallel Refactorings";
    }

    /// <summary>
    /// Only the box for the stored mode is set. All three boxes share RadioGroupIndex 1, so
    /// checking one clears the others. Null options, or a mode outside the three cases, leaves the
    /// controls as they are.
    /// </summary>
    private void TransferToControls(ParallelOptions options)
    {
      if (options == null)
        return;

      switch (options.ShowTargetPickerMode)
      {
        case ShowWaitTargetPicker.AlwaysShow:
          chkAlwaysShow.Checked = true;
          break;
        case ShowWaitTargetPicker.NotShowWhenOneLocation:
          chkNotShowWhenOneLocation.Checked = true;
          break;
        case ShowWaitTargetPicker.NeverShow:
          chkNewerShow.Checked = true;
          break;
      }
    }

    /// <summary>
    /// Starts from the ParallelOptions default (NotShowWhenOneLocation), so that mode is saved when
    /// no box is checked.
    /// </summary>
    private ParallelOptions GetFromControls()
    {
      ParallelOptions opt = new ParallelOptions();

      if (chkAlwaysShow.Checked)
        opt.ShowTargetPickerMode = ShowWaitTargetPicker.AlwaysShow;
      else if (chkNotShowWhenOneLocation.Checked)
        opt.ShowTargetPickerMode = ShowWaitTargetPicker.NotShowWhenOneLocation;
      else if (chkNewerShow.Checked)
        opt.ShowTargetPickerMode = ShowWaitTargetPicker.NeverShow;

      return opt;
    }

    /// <summary>
    /// A new instance supplies the default when the storage lacks the key. Load returns at once on
    /// null storage, leaving the default in place.
    /// </summary>
    private ParallelOptions LoadOptions(DecoupledStorage storage)
    {
      ParallelOptions opt = new ParallelOptions();
      opt.Load(storage);

      return opt;
    }

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      TransferToControls(LoadOptions(ea.Storage));
    }

    /// <summary>
    /// The commit arguments are cast to OptionsPageStorageEventArgs to reach the storage. Any other
    /// argument type throws InvalidCastException.
    /// </summary>
    private void OptParallel_CommitChanges(object sender, CommitChangesEventArgs ea)
    {
      ParallelOptions opt = GetFromControls();

      // The using block disposes the storage once the mode has been written.
      using (DecoupledStorage storage = ((OptionsPageStorageEventArgs)ea).Storage)
      {
        opt.Save(storage);
      }
    }

    private void OptParallel_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
      TransferToControls(LoadOptions(ea.Storage));
    }

    /// <summary>
    /// Only the controls change here. Nothing is stored until the page commits.
    /// </summary>
    private void OptParallel_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      TransferToControls(ParallelOptions.Default);
    }

    public OptParallel()
      : base()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Disposing the container releases the tooltip controller created with it, and then the base
    /// page is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout. Each check edit uses radio check style with RadioGroupIndex 1, so the three
    /// act as one exclusive choice. This method also attaches the PreparePage, RestoreDefaults and
    /// CommitChanges handlers.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lblShowTargetPicker = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
      this.toolTipController = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
      this.chkAlwaysShow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkNotShowWhenOneLocation = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.chkNewerShow = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysShow.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkNotShowWhenOneLocation.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkNewerShow.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // lblShowTargetPicker
      // 
      this.lblShowTargetPicker.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lblShowTargetPicker.Appearance.Options.UseFont = true;
      this.lblShowTargetPicker.Location = new System.Drawing.Point(12, 20);
      this.lblShowTargetPicker.Name = "lblShowTargetPicker";
      this.lblShowTargetPicker.Size = new System.Drawing.Size(385, 13);
      this.lblShowTargetPicker.TabIndex = 0;
      this.lblShowTargetPicker.Text = "The target picker availability for choosing the Wait method position:";
      // 
      // toolTipController
      // 
      this.toolTipController.AutoPopDelay = 1000;
      // 
      // chkAlwaysShow
      // 
      this.chkAlwaysShow.Location = new System.Drawing.Point(20, 48);
      this.chkAlwaysShow.Name = "chkAlwaysShow";
      this.chkAlwaysShow.Properties.Caption = "Always show the target picker";
      this.chkAlwaysShow.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio)));
      this.chkAlwaysShow.Properties.RadioGroupIndex = 1;
      this.chkAlwaysShow.Size = new System.Drawing.Size(484, 18);
      this.chkAlwaysShow.TabIndex = 1;
      this.chkAlwaysShow.TabStop = false;
      this.chkAlwaysShow.ToolTipController = this.toolTipController;
      // 
      // chkNotShowWhenOneLocation
      // 
      this.chkNotShowWhenOneLocation.Location = new System.Drawing.Point(20, 82);
      this.chkNotShowWhenOneLocation.Name = "chkNotShowWhenOneLocation";
      this.chkNotShowWhenOneLocation.Properties.Caption = "Show the target picker only if there are more then one available positions of the " +
    "Wait method";
      this.chkNotShowWhenOneLocation.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio)));
      this.chkNotShowWhenOneLocation.Properties.RadioGroupIndex = 1;
      this.chkNotShowWhenOneLocation.Size = new System.Drawing.Size(484, 18);
      this.chkNotShowWhenOneLocation.TabIndex = 2;
      this.chkNotShowWhenOneLocation.TabStop = false;
      this.chkNotShowWhenOneLocation.ToolTipController = this.toolTipController;
      // 
      // chkNewerShow
      // 
      this.chkNewerShow.Location = new System.Drawing.Point(20, 116);
      this.chkNewerShow.Name = "chkNewerShow";
      this.chkNewerShow.Properties.Caption = "Never show the target picker (places the Wait method right after the initial vari" +
    "able)";
      this.chkNewerShow.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7) 
            | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio)));
      this.chkNewerShow.Properties.RadioGroupIndex = 1;
      this.chkNewerShow.Size = new System.Drawing.Size(484, 18);
      this.chkNewerShow.TabIndex = 3;
      this.chkNewerShow.TabStop = false;
      this.chkNewerShow.ToolTipController = this.toolTipController;
      // 
      // OptParallel
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.chkNewerShow);
      this.Controls.Add(this.chkNotShowWhenOneLocation);
      this.Controls.Add(this.chkAlwaysShow);
      this.Controls.Add(this.lblShowTargetPicker);
      this.Name = "OptParallel";
      this.toolTipController.SetSuperTip(this, null);
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptParallel_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptParallel_RestoreDefaults);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptParallel_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.chkAlwaysShow.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkNotShowWhenOneLocation.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkNewerShow.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    /// <summary>
    /// Opens the storage for this page's category and page name, the same pair the page itself
    /// reports, so code outside the dialog reads the same settings.
    /// </summary>
    public static DecoupledStorage Storage
    {
      get
      {
        return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
      }
    }

    public override string Category
    {
      get
      {
        return GetCategory();
      }
    }

    public override string PageName
    {
      get
      {
        return GetPageName();
      }
    }

    public static string FullPath
    {
      get
      {
        // Yields "Editor\Refactoring\Parallel Refactorings". Show passes this path to the Options
        // command to open the dialog at this page.
        return GetCategory() + @"\" + GetPageName();
      }
    }

    public static void Show()
    {
      CodeRush.Command.Execute("Options", FullPath);
    }
  }
}
