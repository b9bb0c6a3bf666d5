/*
 * An options page that shows per-feature query counts in a read-only grid, enabled only when the
 * stored feature engine options have EnableStatistics set. PreparePage and options-change
 * notifications both call Reload, which reads that flag and then either fills the grid or clears
 * it. Rows come from the plug-in's live FeatureSettings table, or from a table loaded from storage
 * when that is null, and rows with a zero QueryCount are dropped. The grid layout is kept in an
 * XML file beside the page's storage file: it is restored on fill and written on commit. A button
 * exports the grid to an HTML file picked in a save dialog.
 */
namespace ObmeLin
{
    using DevExpress.CodeRush.Core;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using System.ComponentModel;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
    using DevExpress.ZenmeRix.Controls.XtraGrid;
    using DevExpress.CodeRush.Common;
    using DevExpress.CodeRush.Diagnostics.Core;

    [UserLevel(UserLevel.NewUser)]
    public class OptFeaturesStatistic : OptionsPage
    {
        private IContainer components;
        private GridControl gcFeatures;
        private GridView gvFeatures;
        private SimpleButton btnExportHtml;
        private SaveFileDialog saveFileDialog;

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        public static string FullPath { get { return GetCategory() + @"\" + GetPageName(); } }
        /// <summary>
        /// Uses the same category and page name that the instance properties report, so static
        /// callers reach this page's own storage.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }

        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Core";
        }

        public static string GetPageName()
        {
            return "Features Statistics";
        }

        #region Private helpers
        /// <summary>
        /// FillTree and SaveLayout both call this, so the restored and saved layout always share
        /// one path: the storage file name under the preferred settings path, with its extension
        /// changed to .xml.
        /// </summary>
        private string GetXmlFileName()
        {
            string fileName = Path.Combine(ZenmeRixPaths.GetInstance().SettingsPreferredPath, CodeRush.Options.GetStorageFile(this));
            string dir = Path.GetDirectoryName(fileName);
            fileName = Path.ChangeExtension(fileName, ".xml");
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// The group-by-FeatureScope default applies only when no saved layout exists, and only if
        /// binding the list produced columns.
        /// </summary>
        private void FillTree(DecoupledStorage storage)
        {
            FeatureSettingsTable settings = FeatureEnginePlugIn.FeatureSettings;
            if (settings == null)
            {
                settings = new FeatureSettingsTable();
                settings.Load(storage);
            }
            List<FeatureSettings> list = new List<FeatureSettings>(settings.Values);
            this.RemoveZeroCountFromList(list);
            this.gcFeatures.DataSource = list;

            string fileName = GetXmlFileName();
            if (File.Exists(fileName))
                this.gvFeatures.RestoreLayoutFromXml(fileName);
            else
                if (this.gvFeatures.Columns.Count > 0)
                    this.gvFeatures.Columns.ColumnByFieldName("FeatureScope").Group();
        }

        /// <summary>
        /// Walks from the end so removals don't shift entries still to be checked. For example,
        /// counts [0, 3, 0] remove index 2, keep index 1 and remove index 0, leaving [3].
        /// </summary>
        private void RemoveZeroCountFromList(List<FeatureSettings> list)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                FeatureSettings fs = list[i];
                if (fs.QueryCount == 0)
                    list.Remove(fs);
            }
        }

        /// <summary>
        /// An empty result means the user cancelled or an existing file could not be deleted.
        /// Callers treat it as a signal to abort.
        /// </summary>
        private string GetFileName(string extension, string description)
        {
            this.saveFileDialog.Filter = string.Format("{0}|{1}", description, extension);
            if (this.saveFileDialog.ShowDialog() != DialogResult.OK)
                return String.Empty;

            string fileName = this.saveFileDialog.FileName;
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception ex)
                {
                    Log.SendException("Error delete existing file", ex);
                    return String.Empty;
                }
            }
            return fileName;
        }

        /// <summary>
        /// If the old layout file can't be deleted, the method returns quietly and the current
        /// layout is not saved.
        /// </summary>
        private void SaveLayout()
        {
            string fileName = GetXmlFileName();
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                    return;
                }
            }
            this.gvFeatures.SaveLayoutToXml(fileName);
        }

        private void UpdateControls(bool enabled, DecoupledStorage storage)
        {
            this.btnExportHtml.Enabled = enabled;
            this.gcFeatures.Enabled = enabled;

            if (enabled)
            {
                this.FillTree(storage);
            }
            else
            {
                // Clearing the data source keeps the disabled grid from showing rows left over
                // from an earlier fill.
                this.gcFeatures.DataSource = null;
            }
        }

        private void Reload(DecoupledStorage storage)
        {
            bool enabled = false;
            try
            {
                // If loading the options throws, enabled stays false, so the finally block still
                // leaves the page disabled. The exception then propagates.
                FeatureEngineOptions feOptions = new FeatureEngineOptions();
                feOptions.Load(storage);
                enabled = feOptions.EnableStatistics;
            }
            finally
            {
                this.UpdateControls(enabled, storage);
            }
        }

        #endregion

        #region Event Handlers
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            this.Reload(ea.Storage);
        }

        private void OptFeaturesStatistic_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // A null sender or null arguments skip the reload, which leaves the controls in their
            // current state.
            if (sender == null || ea == null)
                return;

            this.Reload(ea.Storage);
        }

        private void OptFeaturesStatistic_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Commit persists only the grid layout; this page writes nothing to the options
            // storage.
            this.SaveLayout();
        }

        private void btnExportHtml_Click(object sender, EventArgs e)
        {
            string fileName = GetFileName("*.html", "Html documents");

            if (String.IsNullOrEmpty(fileName))
                return;

            this.gcFeatures.ExportToHtmlOld(fileName);
        }

        #endregion


        public OptFeaturesStatistic() {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Makes the grid read-only and wires the export button, PreparePage and CommitChanges to
        /// the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.gcFeatures = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
            this.gvFeatures = new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView();
            this.btnExportHtml = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.gcFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFeatures)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // gcFeatures
            // 
            this.gcFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gcFeatures.EmbeddedNavigator.Name = "";
            this.gcFeatures.Location = new System.Drawing.Point(5, 34);
            this.gcFeatures.MainView = this.gvFeatures;
            this.gcFeatures.Margin = new System.Windows.Forms.Padding(3, 3, 5, 5);
            this.gcFeatures.Name = "gcFeatures";
            this.gcFeatures.Size = new System.Drawing.Size(520, 441);
            this.gcFeatures.TabIndex = 0;
            this.gcFeatures.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
            this.gvFeatures});
            // 
            // gvFeatures
            // 
            this.gvFeatures.GridControl = this.gcFeatures;
            this.gvFeatures.Name = "gvFeatures";
            this.gvFeatures.OptionsBehavior.Editable = false;
            this.gvFeatures.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gvFeatures.OptionsSelection.UseIndicatorForSelection = false;
            this.gvFeatures.OptionsView.ShowIndicator = false;
            // 
            // btnExportHtml
            // 
            this.btnExportHtml.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportHtml.Location = new System.Drawing.Point(434, 5);
            this.btnExportHtml.Name = "btnExportHtml";
            this.btnExportHtml.Size = new System.Drawing.Size(91, 23);
            this.btnExportHtml.TabIndex = 1;
            this.btnExportHtml.Text = "Export to HTML";
            this.btnExportHtml.Click += new System.EventHandler(this.btnExportHtml_Click);
            // 
            // OptFeaturesStatistic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.btnExportHtml);
            this.Controls.Add(this.gcFeatures);
            this.Name = "OptFeaturesStatistic";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptFeaturesStatistic_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptFeaturesStatistic_PreparePage);
            ((System.ComponentModel.ISupportInitialize)(this.gcFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvFeatures)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
