/*
 * An options page that shows one cached UnitTestServiceOptions object as checkboxes, a
 * thread-count spinner, an error-highlight colour with opacity, and a list of framework paths for
 * each test provider. When the page is prepared, options are loaded from DecoupledStorage and
 * SetControls pushes them into the controls. On commit, SetOptions pulls the control values back
 * and SaveOptions writes them; restoring defaults resets the object and refreshes the controls.
 * The _Options field is shared by every path and is created lazily by the Options property. Each
 * provider path is checked with the provider's CheckCanExecute, and its subfolders are searched
 * when the chosen folder itself fails.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;

using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using System.IO;


namespace CR_UnitTestRunner {
	[UserLevel(UserLevel.NewUser)]
	public class OptUnitTestService : OptionsPage {

		#region Constants
		/// <summary>
		/// The {0} placeholder is filled with the provider's DisplayName when SetProviderPath
		/// rejects a folder.
		/// </summary>
		private const string STR_TestProviderIncorrectPath = "Test Provider '{0}' can't find required assemblies in this path";
		private const string STR_ErrorCaption				 = "Error";
		#endregion // Constants

		#region Designer fields
		private System.ComponentModel.IContainer components = null;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbEnable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbShowIcons;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbUseOutput;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbShowResultOnStatusBar;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbClearAllBeforeRun;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit sedtThreads;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlFrameworkPaths;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcProvider;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcPath;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemButtonEdit ribtnChoosePath;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbProcessEveryTestStep;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbHighlightErrorLine;
		private DevExpress.CodeRush.UserControls.ColorSwatch cwErrorBackgroundColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lBgErrorColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trackErrorOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbForcex64;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label8;
		private ErrorHighlightCodeView errorHighlightCodeView;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbDisableBuildBeforeTesting;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbOutputSuppressIgnored;
		#endregion

		#region Constructor and Dispose
		public OptUnitTestService() {
			InitializeComponent();
		}
		protected override void Dispose(bool disposing) {
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion

		#region Data Storage
		/// <summary>
		/// Each access calls CodeRush.Options.GetStorage for this page's category and page name;
		/// LoadOptions and SaveOptions wrap it in using so it is disposed after each load or save.
		/// </summary>
		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		#endregion

		#region Overrides
		public override string Category {
			get { return GetCategory(); }
		}
		public override string PageName {
			get { return GetPageName(); }
		}
		#endregion

		#region Properties
		private UnitTestServiceOptions _Options;
		/// <summary>
		/// Creates the options object on first use and loads it. _Options must be assigned before
		/// LoadOptions is called, because LoadOptions returns early while _Options is null.
		/// </summary>
		private UnitTestServiceOptions Options {
			get {
				if (_Options == null) {
					_Options = new UnitTestServiceOptions();
					LoadOptions();
				}
				return _Options;
			}
		}
		#endregion

		#region Misc
		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return "Unit Testing";
		}
		public static string GetPageName() {
			return "Test Runner";
		}
		/// <summary>
		/// Yields "Unit Testing\Test Runner", which Show passes to the Options command to open this
		/// page.
		/// </summary>
		public static string FullPath {
			get { return OptUnitTestService.GetCategory() + @"\" + OptUnitTestService.GetPageName(); }
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", OptUnitTestService.FullPath);
		}
		#endregion

		#region XtraUserControl methods implementation
		/// <summary>
		/// Copies option values into the controls; a null argument leaves them unchanged. The
		/// stored colour is split: the swatch gets only RGB and the alpha goes to the opacity track
		/// bar, so an alpha of 128 puts the bar at 128 out of 255.
		/// </summary>
		private void SetControls(UnitTestServiceOptions options) {
			if (options == null)
				return;

			bool enable = options.Enabled;

			cbEnable.Checked                = enable;
			cbShowIcons.Checked             = options.EnableTiles;
			cbUseOutput.Checked             = options.UseOutputWindow;
			cbShowResultOnStatusBar.Checked = options.ShowResultOnStatusBar;
			cbClearAllBeforeRun.Checked     = options.ClearAllBeforeRun;
			cbProcessEveryTestStep.Checked  = options.ProcessEveryTestStep;
			sedtThreads.Value				        = options.ThreadsCount;

			cbHighlightErrorLine.Checked = options.HighlightErrorLine;
      cwErrorBackgroundColor.Color = Color.FromArgb(options.ErrorBackgroundColor.R, options.ErrorBackgroundColor.G, options.ErrorBackgroundColor.B);
      trackErrorOpacity.Value = options.ErrorBackgroundColor.A;
      cbForcex64.Checked = options.ForceX64;
	    cbDisableBuildBeforeTesting.Checked = options.DisableBuild;
      cbOutputSuppressIgnored.Checked = options.OutputSuppressIgnored;
      // The framework list is rebuilt from the Options property, not from the argument.
      UpdateFrameworksList();

      // SetEnabled must come before SetUseOutputWindow, because SetEnabled turns the
      // suppress-ignored checkbox on with every other control and the second call then narrows it
      // again.
      SetEnabled(enable);
      SetUseOutputWindow(options.UseOutputWindow);
		}
		/// <summary>
		/// Writes control values back into the options object, the reverse of SetControls. The
		/// thread count comes from the spinner, which InitializeComponent limits to 1 to 5 with an
		/// n0 mask.
		/// </summary>
		private void SetOptions(UnitTestServiceOptions options) {
			if (options == null)
				return;

			bool enable = cbEnable.Checked;

			options.Enabled                   = enable;
			options.ShowResultOnStatusBar     = cbShowResultOnStatusBar.Checked;
			options.UseOutputWindow			      = cbUseOutput.Checked;
			options.EnableTiles				        = cbShowIcons.Checked;
			options.ClearAllBeforeRun		      = cbClearAllBeforeRun.Checked;
			options.ProcessEveryTestStep	    = cbProcessEveryTestStep.Checked;
			options.ThreadsCount			        = int.Parse(sedtThreads.Value.ToString());
			
      options.ErrorBackgroundColor      = ErrorColor;
      options.HighlightErrorLine        = cbHighlightErrorLine.Checked;
      options.ForceX64                  = cbForcex64.Checked;
      options.DisableBuild              = cbDisableBuildBeforeTesting.Checked;
      options.OutputSuppressIgnored     = cbOutputSuppressIgnored.Checked;

      // Each row's path goes through SetProviderPath, which may replace it with a matching
      // subfolder or reject it with a message. The list is then rebuilt so the rows show what was
      // actually stored.
      for (int i = 0; i < tlFrameworkPaths.Nodes.Count; ++i)
			{
				TreeListNode node					      		 = tlFrameworkPaths.Nodes[i];
				UnitTestProvider provider  = 
					node.GetValue(tlcProvider.FieldName) as UnitTestProvider;
				string nodePath			       		 = node.GetValue(tlcPath.FieldName) as string;
				SetProviderPath(provider, nodePath);
			}
			UpdateFrameworksList();
		}
		/// <summary>
		/// Toggles every top-level control except the master checkbox. When enabling, it then
		/// applies dependent rules: the x64 option stays off on non-64-bit Windows, and the colour
		/// and opacity controls follow the highlight checkbox. When disabling, it returns right
		/// after turning everything off.
		/// </summary>
		private void SetEnabled(bool enabled) {
			foreach (Control control in Controls) {
				if (control != cbEnable)
					control.Enabled		 = enabled;
			}
			if (!enabled) return;

			if (!TestRunnerHelper.Is64Windows())
				cbForcex64.Enabled   = false;

			bool enable              = cbHighlightErrorLine.Checked;
			cwErrorBackgroundColor.Enabled = enable;
			trackErrorOpacity.Enabled = enable;
		}
		private void SetUseOutputWindow(bool useOutput)
		{
		  cbOutputSuppressIgnored.Enabled = useOutput;
		}

    /// <summary>
    /// Does nothing while _Options is null, so it never creates the object itself.
    /// </summary>
    private void LoadOptions() {
			if (_Options == null)
				return;

			using (DecoupledStorage storage = Storage) {
        _Options.Load(storage);
      }
    }
    private void SaveOptions() {
			using (DecoupledStorage storage = Storage) {
				Options.Save(storage);
      }
    }
		/// <summary>
		/// Keeps the focused provider, clears the list and adds one row per provider holding the
		/// provider object and its path, then refocuses the same provider. A stored path that fails
		/// CheckCanExecute is blanked both in the row and in Options.FrameworkPaths, so invalid
		/// stored paths are dropped whenever the list is shown.
		/// </summary>
		private void UpdateFrameworksList() {
			UnitTestProvider focusedoption = null;
			if (tlFrameworkPaths.FocusedNode != null)
				focusedoption = tlFrameworkPaths.FocusedNode.GetValue(tlcProvider.FieldName) as UnitTestProvider;

			tlFrameworkPaths.ClearNodes();

      foreach (UnitTestProvider provider in UnitTestService.Instance.Providers)
			{
				string providerName = provider.DisplayName;
				if (string.IsNullOrEmpty(providerName))
					providerName = provider.ProviderName;

				string path = Options.FrameworkPaths[provider];
				if (string.IsNullOrEmpty(path))
				  path = string.Empty;

				if (!provider.CheckCanExecute(path))
		    {
		      path = string.Empty;
          Options.FrameworkPaths[provider] = string.Empty;
		    }

        object[] nodeData = {provider, path};
				TreeListNode node = tlFrameworkPaths.AppendNode(nodeData, null);
				if (node != null && provider == focusedoption)
				{
					tlFrameworkPaths.FocusedNode = node;
				}
			}
		}
		/// <summary>
		/// Returns the first provider whose display name or provider name equals the argument, or
		/// null if none matches.
		/// </summary>
		private UnitTestProvider GetProvider(string providerName) {
			foreach (UnitTestProvider provider in UnitTestService.Instance.Providers)
			{
				if (providerName == provider.DisplayName ||
					  providerName == provider.ProviderName)
					return provider;
			}
			return null;
		}
    /// <summary>
    /// A null provider is ignored, and a null or empty path clears the stored path. If the chosen
    /// folder fails CheckCanExecute, all subfolders are searched recursively and the first that
    /// passes is stored instead, so choosing a parent folder whose nested bin folder holds the
    /// assemblies stores that bin folder. IO or access errors during the search count as no
    /// subfolders. If nothing passes, a message is shown and the stored path stays as it was.
    /// </summary>
    private void SetProviderPath(UnitTestProvider provider, string path)
    {
			if (provider == null)
				return;

			if (string.IsNullOrEmpty(path))
				path = string.Empty;
			else
			{
				DirectoryInfo rootDir = new DirectoryInfo(path);
				bool isCanExecute     = provider.CheckCanExecute(path);

				if (!isCanExecute)
				{
					DirectoryInfo[] subDirs;
					try
					{
						subDirs = rootDir.GetDirectories("*.*", SearchOption.AllDirectories);
					}
					catch (IOException)
					{
						subDirs = new DirectoryInfo[0];
					}
					catch (UnauthorizedAccessException)
					{
						subDirs = new DirectoryInfo[0];
					}
					foreach (DirectoryInfo dir in subDirs)
						if (provider.CheckCanExecute(dir.FullName))
						{
							isCanExecute = true;
							path = dir.FullName;
							break;
						}
				}
				if (!isCanExecute)
				{
					MessageBox.Show(string.Format(STR_TestProviderIncorrectPath, provider.DisplayName), STR_ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			
			Options.FrameworkPaths[provider] = path;
		}
    #endregion

    #region OptionsPage methods implementation
    /// <summary>
    /// Drops the cached object so it is rebuilt from storage. The reload itself happens in the
    /// Options getter when SetControls is called, because LoadOptions does nothing while _Options
    /// is null.
    /// </summary>
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
      _Options = null;
			LoadOptions();
      SetControls(Options);
    }
    #endregion

    #region Control Events

    /// <summary>
    /// Combines the swatch's RGB with the track bar value as alpha; a swatch of (255,0,0) with the
    /// bar at 64 gives ARGB (64,255,0,0).
    /// </summary>
    private Color ErrorColor
    {
      get
      {
        Color color = cwErrorBackgroundColor.Color;
        return Color.FromArgb(trackErrorOpacity.Value, color.R, color.G, color.B);
      }
    }

    private void OptUnitTestService_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      LoadOptions();
      SetControls(Options);
    }
    /// <summary>
    /// Control values must be copied into the object before saving, or the saved values would be
    /// the ones from before the page was edited.
    /// </summary>
    private void OptUnitTestService_CommitChanges(object sender, CommitChangesEventArgs ea) {
      SetOptions(Options);
      SaveOptions();
    }
    /// <summary>
    /// Resets only the in-memory object; nothing is written to storage until the changes are
    /// committed.
    /// </summary>
    private void OptUnitTestService_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      Options.Default();
      SetControls(Options);
    }
    /// <summary>
    /// The suppress-ignored checkbox is enabled only when the service is enabled and output to the
    /// Output Window is also checked.
    /// </summary>
    private void cbEnable_CheckedChanged(object sender, EventArgs e) {
      SetEnabled(cbEnable.Checked);
      SetUseOutputWindow(cbEnable.Checked && cbUseOutput.Checked);
    }
		/// <summary>
		/// Opens a folder browser that starts at the focused row's path, or else at the last folder
		/// picked on this page. Cancelling changes nothing. The picked folder is remembered even if
		/// the provider then rejects it.
		/// </summary>
		private void ribtnChoosePath_ButtonClick(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (tlFrameworkPaths.FocusedNode == null)
				return;
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			dialog.RootFolder = Environment.SpecialFolder.MyComputer;
      string nodePath = tlFrameworkPaths.FocusedNode.GetValue(tlcPath.FieldName) as string;
			if (!string.IsNullOrEmpty(nodePath))
				dialog.SelectedPath = nodePath;
			else if (!string.IsNullOrEmpty(_LastOpenedDirectory))
				dialog.SelectedPath = _LastOpenedDirectory;
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			_LastOpenedDirectory = dialog.SelectedPath;

			UnitTestProvider provider = tlFrameworkPaths.FocusedNode.GetValue(tlcProvider.FieldName) as UnitTestProvider;
			SetProviderPath(provider, dialog.SelectedPath);

			UpdateFrameworksList();
		}
		/// <summary>
		/// Updates the preview control live, using the current swatch colour and opacity.
		/// </summary>
		private void cwErrorBackgroundColor_ColorChange(object sender, System.EventArgs e)
		{
			errorHighlightCodeView.ErrorColor = ErrorColor;
		}
		private void trackErrorOpacity_ValueChanged(object sender, EventArgs e)
		{
			errorHighlightCodeView.ErrorColor = ErrorColor;
		}
    #endregion
    /// <summary>
    /// Kept only for the lifetime of this page instance; it is not saved to storage.
    /// </summary>
    private string _LastOpenedDirectory;
    /// <summary>
    /// SetEnabled(true) re-runs the enabling rules, so the colour and opacity controls follow the
    /// highlight checkbox; the output dependency is then applied again.
    /// </summary>
    private void cbHighlightErrorLine_CheckedChanged(object sender, EventArgs e)
    {
      SetEnabled(true);
      SetUseOutputWindow(cbUseOutput.Checked);
    }
    /// <summary>
    /// The provider column holds the provider object itself; this shows its DisplayName, or its
    /// ProviderName when DisplayName is empty.
    /// </summary>
    private void tlFrameworkPaths_GetNodeDisplayValue(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.GetNodeDisplayValueEventArgs e)
    {
      if (e.Column != tlcProvider)
        return;

      UnitTestProvider provider = e.Node.GetValue(tlcProvider.FieldName) as UnitTestProvider;
      if (provider == null)
        return;

      string providerName = provider.DisplayName;
      if (string.IsNullOrEmpty(providerName))
        providerName = provider.ProviderName;

      e.Value = providerName;
    }

    private void cbUseOutput_CheckedChanged(object sender, EventArgs e)
    {
      SetUseOutputWindow(cbUseOutput.Checked);
    }

		#region Component Designer generated code
		/// <summary>
		/// Designer layout: it limits the thread spinner to 1 to 5, gives the opacity bar a maximum
		/// of 255 to match a colour's alpha, and wires the page's PreparePage, CommitChanges and
		/// RestoreDefaults events to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbEnable = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbShowIcons = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbUseOutput = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.cbShowResultOnStatusBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbClearAllBeforeRun = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.label3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.sedtThreads = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.tlFrameworkPaths = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.tlcProvider = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.tlcPath = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.ribtnChoosePath = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.cbProcessEveryTestStep = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbHighlightErrorLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cwErrorBackgroundColor = new DevExpress.CodeRush.UserControls.ColorSwatch();
			this.lBgErrorColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.trackErrorOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.cbForcex64 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.errorHighlightCodeView = new CR_UnitTestRunner.ErrorHighlightCodeView();
			this.cbDisableBuildBeforeTesting = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbOutputSuppressIgnored = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbEnable.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbShowIcons.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseOutput.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbShowResultOnStatusBar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClearAllBeforeRun.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sedtThreads.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlFrameworkPaths)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ribtnChoosePath)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbProcessEveryTestStep.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbHighlightErrorLine.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cwErrorBackgroundColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackErrorOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackErrorOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbForcex64.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorHighlightCodeView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDisableBuildBeforeTesting.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbOutputSuppressIgnored.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// cbEnable
			// 
			this.cbEnable.Location = new System.Drawing.Point(3, 3);
			this.cbEnable.Name = "cbEnable";
			this.cbEnable.Properties.Caption = "Enable Unit Tests Service";
			this.cbEnable.Size = new System.Drawing.Size(147, 19);
			this.cbEnable.TabIndex = 0;
			this.cbEnable.CheckedChanged += new System.EventHandler(this.cbEnable_CheckedChanged);
			// 
			// cbShowIcons
			// 
			this.cbShowIcons.Location = new System.Drawing.Point(11, 162);
			this.cbShowIcons.Name = "cbShowIcons";
			this.cbShowIcons.Properties.Caption = "Show test run icons in the editor";
			this.cbShowIcons.Size = new System.Drawing.Size(181, 19);
			this.cbShowIcons.TabIndex = 5;
			// 
			// cbUseOutput
			// 
			this.cbUseOutput.Location = new System.Drawing.Point(11, 47);
			this.cbUseOutput.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
			this.cbUseOutput.Name = "cbUseOutput";
			this.cbUseOutput.Properties.Caption = "Send test results to Output Window";
			this.cbUseOutput.Size = new System.Drawing.Size(331, 19);
			this.cbUseOutput.TabIndex = 1;
			this.cbUseOutput.CheckedChanged += new System.EventHandler(this.cbUseOutput_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.Location = new System.Drawing.Point(3, 31);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(92, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Service options:";
			// 
			// cbShowResultOnStatusBar
			// 
			this.cbShowResultOnStatusBar.Location = new System.Drawing.Point(11, 116);
			this.cbShowResultOnStatusBar.Name = "cbShowResultOnStatusBar";
			this.cbShowResultOnStatusBar.Properties.Caption = "Summarize test run results on Visual Studio's status bar";
			this.cbShowResultOnStatusBar.Size = new System.Drawing.Size(290, 19);
			this.cbShowResultOnStatusBar.TabIndex = 3;
			// 
			// cbClearAllBeforeRun
			// 
			this.cbClearAllBeforeRun.Location = new System.Drawing.Point(11, 139);
			this.cbClearAllBeforeRun.Name = "cbClearAllBeforeRun";
			this.cbClearAllBeforeRun.Properties.Caption = "Clear all test results when running an individual test";
			this.cbClearAllBeforeRun.Size = new System.Drawing.Size(302, 19);
			this.cbClearAllBeforeRun.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label2.Location = new System.Drawing.Point(3, 338);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(89, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Thread options:";
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(11, 357);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(161, 13);
			this.labelControl1.TabIndex = 8;
			this.labelControl1.Text = "Max assemblies to test in parallel:";
			// 
			// labelControl2
			// 
			this.labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic);
			this.labelControl2.Location = new System.Drawing.Point(11, 376);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(428, 13);
			this.labelControl2.TabIndex = 10;
			this.labelControl2.Text = "Note: In debug mode and in the Silverlight framework assemblies must be tested in serial.";
			// 
			// label3
			// 
			this.label3.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label3.Location = new System.Drawing.Point(3, 392);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(130, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Test providers options:";
			// 
			// labelControl3
			// 
			this.labelControl3.Location = new System.Drawing.Point(11, 408);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(98, 13);
			this.labelControl3.TabIndex = 13;
			this.labelControl3.Text = "Path to frameworks:";
			// 
			// sedtThreads
			// 
			this.sedtThreads.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sedtThreads.Location = new System.Drawing.Point(227, 355);
			this.sedtThreads.Name = "sedtThreads";
			this.sedtThreads.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.sedtThreads.Properties.DisplayFormat.FormatString = "n0";
			this.sedtThreads.Properties.EditFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.sedtThreads.Properties.Mask.EditMask = "n0";
			this.sedtThreads.Properties.MaxValue = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.sedtThreads.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.sedtThreads.Size = new System.Drawing.Size(45, 20);
			this.sedtThreads.TabIndex = 6;
			// 
			// tlFrameworkPaths
			// 
			this.tlFrameworkPaths.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tlFrameworkPaths.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcProvider,
            this.tlcPath});
			this.tlFrameworkPaths.Location = new System.Drawing.Point(11, 427);
			this.tlFrameworkPaths.Margin = new System.Windows.Forms.Padding(11, 3, 11, 11);
			this.tlFrameworkPaths.Name = "tlFrameworkPaths";
			this.tlFrameworkPaths.OptionsBehavior.PopulateServiceColumns = true;
			this.tlFrameworkPaths.OptionsMenu.EnableColumnMenu = false;
			this.tlFrameworkPaths.OptionsMenu.EnableFooterMenu = false;
			this.tlFrameworkPaths.OptionsView.ShowButtons = false;
			this.tlFrameworkPaths.OptionsView.ShowFocusedFrame = false;
			this.tlFrameworkPaths.OptionsView.ShowIndicator = false;
			this.tlFrameworkPaths.OptionsView.ShowRoot = false;
			this.tlFrameworkPaths.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.ribtnChoosePath});
			this.tlFrameworkPaths.Size = new System.Drawing.Size(500, 130);
			this.tlFrameworkPaths.TabIndex = 7;
			this.tlFrameworkPaths.GetNodeDisplayValue += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetNodeDisplayValueEventHandler(this.tlFrameworkPaths_GetNodeDisplayValue);
			// 
			// tlcProvider
			// 
			this.tlcProvider.Caption = "Test Provider";
			this.tlcProvider.FieldName = "tlcProvider";
			this.tlcProvider.Name = "tlcProvider";
			this.tlcProvider.OptionsColumn.AllowEdit = false;
			this.tlcProvider.OptionsColumn.AllowFocus = false;
			this.tlcProvider.OptionsColumn.AllowMove = false;
			this.tlcProvider.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcProvider.OptionsColumn.ReadOnly = true;
			this.tlcProvider.OptionsColumn.ShowInCustomizationForm = false;
			this.tlcProvider.SortOrder = System.Windows.Forms.SortOrder.Ascending;
			this.tlcProvider.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
			this.tlcProvider.Visible = true;
			this.tlcProvider.VisibleIndex = 0;
			this.tlcProvider.Width = 86;
			// 
			// tlcPath
			// 
			this.tlcPath.Caption = "Path";
			this.tlcPath.ColumnEdit = this.ribtnChoosePath;
			this.tlcPath.FieldName = "tlcPath";
			this.tlcPath.Name = "tlcPath";
			this.tlcPath.OptionsColumn.AllowMove = false;
			this.tlcPath.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcPath.OptionsColumn.ShowInCustomizationForm = false;
			this.tlcPath.UnboundType = DevExpress.ZenmeRix.Controls.XtraTreeList.Data.UnboundColumnType.String;
			this.tlcPath.Visible = true;
			this.tlcPath.VisibleIndex = 1;
			this.tlcPath.Width = 311;
			// 
			// ribtnChoosePath
			// 
			this.ribtnChoosePath.AutoHeight = false;
			this.ribtnChoosePath.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.ribtnChoosePath.Name = "ribtnChoosePath";
			this.ribtnChoosePath.ButtonClick += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.ribtnChoosePath_ButtonClick);
			// 
			// cbProcessEveryTestStep
			// 
			this.cbProcessEveryTestStep.Location = new System.Drawing.Point(11, 93);
			this.cbProcessEveryTestStep.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
			this.cbProcessEveryTestStep.Name = "cbProcessEveryTestStep";
			this.cbProcessEveryTestStep.Properties.Caption = "Process every step from test steps while forming statistics";
			this.cbProcessEveryTestStep.Size = new System.Drawing.Size(314, 19);
			this.cbProcessEveryTestStep.TabIndex = 2;
			// 
			// cbHighlightErrorLine
			// 
			this.cbHighlightErrorLine.Location = new System.Drawing.Point(11, 186);
			this.cbHighlightErrorLine.Name = "cbHighlightErrorLine";
			this.cbHighlightErrorLine.Properties.Caption = "Highlight the error line for a failed test";
			this.cbHighlightErrorLine.Size = new System.Drawing.Size(236, 19);
			this.cbHighlightErrorLine.TabIndex = 14;
			this.cbHighlightErrorLine.CheckedChanged += new System.EventHandler(this.cbHighlightErrorLine_CheckedChanged);
			// 
			// cwErrorBackgroundColor
			// 
			this.cwErrorBackgroundColor.Color = System.Drawing.SystemColors.Control;
			this.cwErrorBackgroundColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cwErrorBackgroundColor.DropDownOnMouseHover = false;
			this.cwErrorBackgroundColor.InternalCloseOnLostFocus = true;
			this.cwErrorBackgroundColor.InternalCloseOnOuterMouseClick = true;
			this.cwErrorBackgroundColor.Location = new System.Drawing.Point(132, 210);
			this.cwErrorBackgroundColor.Name = "cwErrorBackgroundColor";
			this.cwErrorBackgroundColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cwErrorBackgroundColor.Properties.PopupSizeable = false;
			this.cwErrorBackgroundColor.Properties.ShowPopupCloseButton = false;
			this.cwErrorBackgroundColor.ShowColorName = false;
			this.cwErrorBackgroundColor.Size = new System.Drawing.Size(154, 20);
			this.cwErrorBackgroundColor.TabIndex = 15;
			this.cwErrorBackgroundColor.ToolTip = null;
			this.cwErrorBackgroundColor.ColorChange += new System.EventHandler(this.cwErrorBackgroundColor_ColorChange);
			// 
			// lBgErrorColor
			// 
			this.lBgErrorColor.Location = new System.Drawing.Point(29, 213);
			this.lBgErrorColor.Name = "lBgErrorColor";
			this.lBgErrorColor.Size = new System.Drawing.Size(86, 13);
			this.lBgErrorColor.TabIndex = 16;
			this.lBgErrorColor.Text = "Background color:";
			// 
			// trackErrorOpacity
			// 
			this.trackErrorOpacity.EditValue = null;
			this.trackErrorOpacity.Location = new System.Drawing.Point(130, 239);
			this.trackErrorOpacity.Name = "trackErrorOpacity";
			this.trackErrorOpacity.Properties.AllowFocused = false;
			this.trackErrorOpacity.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.trackErrorOpacity.Properties.Maximum = 255;
			this.trackErrorOpacity.Properties.SmallChange = 25;
			this.trackErrorOpacity.Properties.TickFrequency = 15;
			this.trackErrorOpacity.Size = new System.Drawing.Size(156, 45);
			this.trackErrorOpacity.TabIndex = 17;
			this.trackErrorOpacity.ValueChanged += new System.EventHandler(this.trackErrorOpacity_ValueChanged);
			// 
			// lOpacity
			// 
			this.lOpacity.Location = new System.Drawing.Point(29, 248);
			this.lOpacity.Name = "lOpacity";
			this.lOpacity.Size = new System.Drawing.Size(41, 13);
			this.lOpacity.TabIndex = 18;
			this.lOpacity.Text = "Opacity:";
			// 
			// cbForcex64
			// 
			this.cbForcex64.Location = new System.Drawing.Point(11, 290);
			this.cbForcex64.Name = "cbForcex64";
			this.cbForcex64.Properties.Caption = "Execute in x64 mode if active configuration is AnyCPU";
			this.cbForcex64.Size = new System.Drawing.Size(331, 19);
			this.cbForcex64.TabIndex = 19;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label4.Location = new System.Drawing.Point(243, 274);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(43, 13);
			this.label4.TabIndex = 34;
			this.label4.Text = "opaque";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label8.Location = new System.Drawing.Point(139, 274);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(64, 13);
			this.label8.TabIndex = 33;
			this.label8.Text = "transparent";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// errorHighlightCodeView
			// 
			this.errorHighlightCodeView.BorderColor = System.Drawing.Color.Empty;
			this.errorHighlightCodeView.ErrorColor = System.Drawing.SystemColors.ActiveCaption;
			this.errorHighlightCodeView.LanguageID = "CSharp";
			this.errorHighlightCodeView.LeftPixel = 0;
			this.errorHighlightCodeView.Location = new System.Drawing.Point(292, 210);
			this.errorHighlightCodeView.Name = "errorHighlightCodeView";
			this.errorHighlightCodeView.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.errorHighlightCodeView.Size = new System.Drawing.Size(219, 77);
			this.errorHighlightCodeView.TabIndex = 35;
			this.errorHighlightCodeView.TextChangeEffect = DevExpress.CodeRush.UserControls.TextChangeEffect.None;
			this.errorHighlightCodeView.TopLine = 0;
			this.errorHighlightCodeView.TransitionTime = 900;
			// 
			// cbDisableBuildBeforeTesting
			// 
			this.cbDisableBuildBeforeTesting.Location = new System.Drawing.Point(11, 314);
			this.cbDisableBuildBeforeTesting.Name = "cbDisableBuildBeforeTesting";
			this.cbDisableBuildBeforeTesting.Properties.Caption = "Do not build required projects before testing";
			this.cbDisableBuildBeforeTesting.Size = new System.Drawing.Size(331, 19);
			this.cbDisableBuildBeforeTesting.TabIndex = 36;
			// 
			// cbOutputSuppressIgnored
			// 
			this.cbOutputSuppressIgnored.Location = new System.Drawing.Point(27, 70);
			this.cbOutputSuppressIgnored.Margin = new System.Windows.Forms.Padding(11, 3, 3, 3);
			this.cbOutputSuppressIgnored.Name = "cbOutputSuppressIgnored";
			this.cbOutputSuppressIgnored.Properties.Caption = " Suppress Ignored test results";
			this.cbOutputSuppressIgnored.Size = new System.Drawing.Size(314, 19);
			this.cbOutputSuppressIgnored.TabIndex = 40;
			// 
			// OptUnitTestService
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.cbOutputSuppressIgnored);
			this.Controls.Add(this.cbDisableBuildBeforeTesting);
			this.Controls.Add(this.errorHighlightCodeView);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.cbForcex64);
			this.Controls.Add(this.lOpacity);
			this.Controls.Add(this.trackErrorOpacity);
			this.Controls.Add(this.lBgErrorColor);
			this.Controls.Add(this.cwErrorBackgroundColor);
			this.Controls.Add(this.cbHighlightErrorLine);
			this.Controls.Add(this.cbProcessEveryTestStep);
			this.Controls.Add(this.tlFrameworkPaths);
			this.Controls.Add(this.sedtThreads);
			this.Controls.Add(this.labelControl3);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelControl2);
			this.Controls.Add(this.labelControl1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cbClearAllBeforeRun);
			this.Controls.Add(this.cbShowResultOnStatusBar);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbUseOutput);
			this.Controls.Add(this.cbShowIcons);
			this.Controls.Add(this.cbEnable);
			this.Name = "OptUnitTestService";
			this.Size = new System.Drawing.Size(522, 568);
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptUnitTestService_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptUnitTestService_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptUnitTestService_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbEnable.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbShowIcons.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbUseOutput.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbShowResultOnStatusBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClearAllBeforeRun.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sedtThreads.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlFrameworkPaths)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ribtnChoosePath)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbProcessEveryTestStep.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbHighlightErrorLine.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cwErrorBackgroundColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackErrorOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackErrorOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbForcex64.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorHighlightCodeView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbDisableBuildBeforeTesting.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbOutputSuppressIgnored.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
  }
}
