/*
 * Builds an options page that shows Open Files settings in check boxes, radio buttons and a track
 * bar, and saves them to a DecoupledStorage found by the category "Tool Windows" and page name
 * "Open Files". PreparePage and HandleOptionsChanged both fill the controls through Reload, and
 * CommitChanges writes them back under the same section and key pairs. RestoreDefaults sets the
 * same values that Reload passes as its last arguments. Four column-index fields carry stored
 * column values from Reload to CommitChanges, with -1 meaning hidden.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_OpenFilePicker
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptOpenFiles : OptionsPage
    {
        /// <summary>
        /// Category and PageName return these same strings, so the static Storage and the page's
        /// own storage both point at the same place.
        /// </summary>
        public static string GetCategory()
        {
            return "Tool Windows";
        }

        public static string GetPageName()
        {
            return "Open Files";
        }

        /// <summary>
        /// Hides the base member with new, so it can be read without an instance.
        /// </summary>
        public new static DecoupledStorage Storage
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

        #region Initilaize UI

        /// <summary>
        /// Stored column values; any negative value means the column is hidden, and 0 or more is
        /// kept as is when the column stays checked.
        /// </summary>
        private int _PathColumnIndex;
        private int _ProjectColumnIndex;
        private int _ChangesColumnIndex;
        private int _ModifiedColumnIndex;

        public OptOpenFiles()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            grpArrangeBy = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            rbnArrangeByPath = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            rbnArrangeByProject = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            rbnArrangeByFile = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            grpShow = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            chkShowStatusBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowToolbar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            grpVisibleToolbarButtons = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            chkShowObjectBrowserButton = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowWebBrowserButton = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowLastHelpPageButton = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowStartPageButton = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            grpHotBar = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            chkShowHotBar = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            lblHotBarSeconds = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            tkbrTimePassedSinceLastModify = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
            lblFadeAway = new System.Windows.Forms.Label();
            groupControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            chkShowModifiedColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowChangesColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowProjectColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            chkShowPathColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(grpArrangeBy)).BeginInit();
            grpArrangeBy.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByPath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByProject.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByFile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpShow)).BeginInit();
            grpShow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkShowStatusBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowToolbar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpVisibleToolbarButtons)).BeginInit();
            grpVisibleToolbarButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkShowObjectBrowserButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowWebBrowserButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowLastHelpPageButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowStartPageButton.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(grpHotBar)).BeginInit();
            grpHotBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkShowHotBar.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tkbrTimePassedSinceLastModify)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tkbrTimePassedSinceLastModify.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(chkShowModifiedColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowChangesColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowProjectColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowPathColumn.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // grpArrangeBy
            // 
            grpArrangeBy.Controls.Add(rbnArrangeByPath);
            grpArrangeBy.Controls.Add(rbnArrangeByProject);
            grpArrangeBy.Controls.Add(rbnArrangeByFile);
            grpArrangeBy.Location = new System.Drawing.Point(6, 318);
            grpArrangeBy.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            grpArrangeBy.Name = "grpArrangeBy";
            grpArrangeBy.Size = new System.Drawing.Size(276, 149);
            grpArrangeBy.TabIndex = 2;
            grpArrangeBy.Text = "Arrange Files By";
            // 
            // rbnArrangeByPath
            // 
            rbnArrangeByPath.Location = new System.Drawing.Point(6, 74);
            rbnArrangeByPath.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            rbnArrangeByPath.Name = "rbnArrangeByPath";
            rbnArrangeByPath.Properties.Caption = "Path";
            rbnArrangeByPath.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            rbnArrangeByPath.Properties.RadioGroupIndex = 0;
            rbnArrangeByPath.Size = new System.Drawing.Size(176, 24);
            rbnArrangeByPath.TabIndex = 2;
            rbnArrangeByPath.TabStop = false;
            // 
            // rbnArrangeByProject
            // 
            rbnArrangeByProject.Location = new System.Drawing.Point(6, 34);
            rbnArrangeByProject.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            rbnArrangeByProject.Name = "rbnArrangeByProject";
            rbnArrangeByProject.Properties.Caption = "Project";
            rbnArrangeByProject.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            rbnArrangeByProject.Properties.RadioGroupIndex = 0;
            rbnArrangeByProject.Size = new System.Drawing.Size(176, 24);
            rbnArrangeByProject.TabIndex = 1;
            rbnArrangeByProject.TabStop = false;
            // 
            // rbnArrangeByFile
            // 
            rbnArrangeByFile.Location = new System.Drawing.Point(6, 113);
            rbnArrangeByFile.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            rbnArrangeByFile.Name = "rbnArrangeByFile";
            rbnArrangeByFile.Properties.Caption = "File";
            rbnArrangeByFile.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            rbnArrangeByFile.Properties.RadioGroupIndex = 0;
            rbnArrangeByFile.Size = new System.Drawing.Size(176, 24);
            rbnArrangeByFile.TabIndex = 0;
            rbnArrangeByFile.TabStop = false;
            // 
            // grpShow
            // 
            grpShow.Controls.Add(chkShowStatusBar);
            grpShow.Controls.Add(chkShowToolbar);
            grpShow.Location = new System.Drawing.Point(6, 5);
            grpShow.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            grpShow.Name = "grpShow";
            grpShow.Size = new System.Drawing.Size(276, 111);
            grpShow.TabIndex = 0;
            grpShow.Text = "Show";
            // 
            // chkShowStatusBar
            // 
            chkShowStatusBar.Location = new System.Drawing.Point(9, 69);
            chkShowStatusBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowStatusBar.Name = "chkShowStatusBar";
            chkShowStatusBar.Properties.Caption = "Status bar";
            chkShowStatusBar.Size = new System.Drawing.Size(237, 24);
            chkShowStatusBar.TabIndex = 1;
            // 
            // chkShowToolbar
            // 
            chkShowToolbar.Location = new System.Drawing.Point(8, 32);
            chkShowToolbar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowToolbar.Name = "chkShowToolbar";
            chkShowToolbar.Properties.Caption = "Toolbar";
            chkShowToolbar.Size = new System.Drawing.Size(238, 24);
            chkShowToolbar.TabIndex = 0;
            chkShowToolbar.CheckedChanged += chkShowToolbar_CheckedChanged;
            // 
            // grpVisibleToolbarButtons
            // 
            grpVisibleToolbarButtons.Controls.Add(chkShowObjectBrowserButton);
            grpVisibleToolbarButtons.Controls.Add(chkShowWebBrowserButton);
            grpVisibleToolbarButtons.Controls.Add(chkShowLastHelpPageButton);
            grpVisibleToolbarButtons.Controls.Add(chkShowStartPageButton);
            grpVisibleToolbarButtons.Location = new System.Drawing.Point(6, 125);
            grpVisibleToolbarButtons.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            grpVisibleToolbarButtons.Name = "grpVisibleToolbarButtons";
            grpVisibleToolbarButtons.Size = new System.Drawing.Size(276, 185);
            grpVisibleToolbarButtons.TabIndex = 1;
            grpVisibleToolbarButtons.Text = "Visible Toolbar Buttons";
            // 
            // chkShowObjectBrowserButton
            // 
            chkShowObjectBrowserButton.Location = new System.Drawing.Point(9, 143);
            chkShowObjectBrowserButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowObjectBrowserButton.Name = "chkShowObjectBrowserButton";
            chkShowObjectBrowserButton.Properties.Caption = "Object Browser";
            chkShowObjectBrowserButton.Size = new System.Drawing.Size(204, 24);
            chkShowObjectBrowserButton.TabIndex = 3;
            // 
            // chkShowWebBrowserButton
            // 
            chkShowWebBrowserButton.Location = new System.Drawing.Point(9, 106);
            chkShowWebBrowserButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowWebBrowserButton.Name = "chkShowWebBrowserButton";
            chkShowWebBrowserButton.Properties.Caption = "Web browser";
            chkShowWebBrowserButton.Size = new System.Drawing.Size(204, 24);
            chkShowWebBrowserButton.TabIndex = 2;
            // 
            // chkShowLastHelpPageButton
            // 
            chkShowLastHelpPageButton.Location = new System.Drawing.Point(9, 69);
            chkShowLastHelpPageButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowLastHelpPageButton.Name = "chkShowLastHelpPageButton";
            chkShowLastHelpPageButton.Properties.Caption = "View help";
            chkShowLastHelpPageButton.Size = new System.Drawing.Size(204, 24);
            chkShowLastHelpPageButton.TabIndex = 1;
            // 
            // chkShowStartPageButton
            // 
            chkShowStartPageButton.Location = new System.Drawing.Point(9, 32);
            chkShowStartPageButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowStartPageButton.Name = "chkShowStartPageButton";
            chkShowStartPageButton.Properties.Caption = "Start page";
            chkShowStartPageButton.Size = new System.Drawing.Size(204, 24);
            chkShowStartPageButton.TabIndex = 0;
            // 
            // grpHotBar
            // 
            grpHotBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            grpHotBar.Controls.Add(chkShowHotBar);
            grpHotBar.Controls.Add(pictureBox1);
            grpHotBar.Controls.Add(lblHotBarSeconds);
            grpHotBar.Controls.Add(label4);
            grpHotBar.Controls.Add(tkbrTimePassedSinceLastModify);
            grpHotBar.Controls.Add(lblFadeAway);
            grpHotBar.Location = new System.Drawing.Point(300, 5);
            grpHotBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            grpHotBar.Name = "grpHotBar";
            grpHotBar.Size = new System.Drawing.Size(392, 217);
            grpHotBar.TabIndex = 3;
            grpHotBar.Text = "Hot Bar";
            // 
            // chkShowHotBar
            // 
            chkShowHotBar.Location = new System.Drawing.Point(9, 180);
            chkShowHotBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowHotBar.Name = "chkShowHotBar";
            chkShowHotBar.Properties.Caption = "Visible";
            chkShowHotBar.Size = new System.Drawing.Size(204, 24);
            chkShowHotBar.TabIndex = 8;
            // 
            // pictureBox1
            // 
            pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            pictureBox1.Image = Images16x16.Images[414];
            pictureBox1.Location = new System.Drawing.Point(8, 35);
            pictureBox1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(26, 27);
            pictureBox1.TabIndex = 5;
            pictureBox1.TabStop = false;
            // 
            // lblHotBarSeconds
            // 
            lblHotBarSeconds.AutoSize = true;
            lblHotBarSeconds.Location = new System.Drawing.Point(288, 35);
            lblHotBarSeconds.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblHotBarSeconds.Name = "lblHotBarSeconds";
            lblHotBarSeconds.Size = new System.Drawing.Size(18, 19);
            lblHotBarSeconds.TabIndex = 4;
            lblHotBarSeconds.Text = "0";
            // 
            // label4
            // 
            label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(226, 145);
            label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(121, 19);
            label4.TabIndex = 3;
            label4.Text = "0 to 15 minutes";
            label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tkbrTimePassedSinceLastModify
            // 
            tkbrTimePassedSinceLastModify.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            tkbrTimePassedSinceLastModify.EditValue = null;
            tkbrTimePassedSinceLastModify.Location = new System.Drawing.Point(12, 71);
            tkbrTimePassedSinceLastModify.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            tkbrTimePassedSinceLastModify.Name = "tkbrTimePassedSinceLastModify";
            tkbrTimePassedSinceLastModify.Properties.Maximum = 900;
            tkbrTimePassedSinceLastModify.Properties.SmallChange = 100;
            tkbrTimePassedSinceLastModify.Properties.TickFrequency = 60;
            tkbrTimePassedSinceLastModify.Size = new System.Drawing.Size(356, 69);
            tkbrTimePassedSinceLastModify.TabIndex = 1;
            tkbrTimePassedSinceLastModify.ValueChanged += tkbrTimePassedSinceLastModify_Scroll;
            // 
            // lblFadeAway
            // 
            lblFadeAway.AutoSize = true;
            lblFadeAway.Location = new System.Drawing.Point(42, 34);
            lblFadeAway.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblFadeAway.Name = "lblFadeAway";
            lblFadeAway.Size = new System.Drawing.Size(198, 19);
            lblFadeAway.TabIndex = 0;
            lblFadeAway.Text = "Fade away after modify in:";
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(chkShowModifiedColumn);
            groupControl1.Controls.Add(chkShowChangesColumn);
            groupControl1.Controls.Add(chkShowProjectColumn);
            groupControl1.Controls.Add(chkShowPathColumn);
            groupControl1.Location = new System.Drawing.Point(6, 477);
            groupControl1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(276, 186);
            groupControl1.TabIndex = 3;
            groupControl1.Text = "Visible Columns";
            groupControl1.Visible = false;
            // 
            // chkShowModifiedColumn
            // 
            chkShowModifiedColumn.Location = new System.Drawing.Point(9, 143);
            chkShowModifiedColumn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowModifiedColumn.Name = "chkShowModifiedColumn";
            chkShowModifiedColumn.Properties.Caption = "Modified";
            chkShowModifiedColumn.Size = new System.Drawing.Size(204, 24);
            chkShowModifiedColumn.TabIndex = 7;
            // 
            // chkShowChangesColumn
            // 
            chkShowChangesColumn.Location = new System.Drawing.Point(9, 106);
            chkShowChangesColumn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowChangesColumn.Name = "chkShowChangesColumn";
            chkShowChangesColumn.Properties.Caption = "Changes";
            chkShowChangesColumn.Size = new System.Drawing.Size(204, 24);
            chkShowChangesColumn.TabIndex = 6;
            // 
            // chkShowProjectColumn
            // 
            chkShowProjectColumn.Location = new System.Drawing.Point(9, 69);
            chkShowProjectColumn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowProjectColumn.Name = "chkShowProjectColumn";
            chkShowProjectColumn.Properties.Caption = "Project";
            chkShowProjectColumn.Size = new System.Drawing.Size(204, 24);
            chkShowProjectColumn.TabIndex = 5;
            // 
            // chkShowPathColumn
            // 
            chkShowPathColumn.Location = new System.Drawing.Point(9, 32);
            chkShowPathColumn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            chkShowPathColumn.Name = "chkShowPathColumn";
            chkShowPathColumn.Properties.Caption = "Path";
            chkShowPathColumn.Size = new System.Drawing.Size(204, 24);
            chkShowPathColumn.TabIndex = 4;
            // 
            // OptOpenFiles
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            Controls.Add(groupControl1);
            Controls.Add(grpHotBar);
            Controls.Add(grpVisibleToolbarButtons);
            Controls.Add(grpShow);
            Controls.Add(grpArrangeBy);
            Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            Name = "OptOpenFiles";
            Size = new System.Drawing.Size(706, 822);
            CommitChanges += OptOpenFiles_CommitChanges;
            PreparePage += OptOpenFiles_PreparePage;
            RestoreDefaults += OptOpenFiles_RestoreDefaults;
            ((System.ComponentModel.ISupportInitialize)(grpArrangeBy)).EndInit();
            grpArrangeBy.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByPath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByProject.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rbnArrangeByFile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpShow)).EndInit();
            grpShow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(chkShowStatusBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowToolbar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpVisibleToolbarButtons)).EndInit();
            grpVisibleToolbarButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(chkShowObjectBrowserButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowWebBrowserButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowLastHelpPageButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowStartPageButton.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(grpHotBar)).EndInit();
            grpHotBar.ResumeLayout(false);
            grpHotBar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(chkShowHotBar.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tkbrTimePassedSinceLastModify.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tkbrTimePassedSinceLastModify)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(groupControl1)).EndInit();
            groupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(chkShowModifiedColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowChangesColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowProjectColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(chkShowPathColumn.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        #region Page events handling

        /// <summary>
        /// Reads every setting into the controls, then refreshes the views that depend on them.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            // parsing
            chkShowToolbar.Checked = storage.ReadBoolean("Show", "Toolbar", true);
            chkShowStatusBar.Checked = storage.ReadBoolean("Show", "StatusBar", true);

            // The three radio buttons share RadioGroupIndex 0, so only one of them stays checked.
            rbnArrangeByPath.Checked = storage.ReadBoolean("ArrangeBy", "Path", false);
            rbnArrangeByProject.Checked = storage.ReadBoolean("ArrangeBy", "Project", false);
            rbnArrangeByFile.Checked = storage.ReadBoolean("ArrangeBy", "File", true);

            chkShowStartPageButton.Checked = storage.ReadBoolean("VisibleToolbarButtons", "StartPage", true);
            chkShowLastHelpPageButton.Checked = storage.ReadBoolean("VisibleToolbarButtons", "LastHelpPage", true);
            chkShowWebBrowserButton.Checked = storage.ReadBoolean("VisibleToolbarButtons", "WebBrowser", false);
            chkShowObjectBrowserButton.Checked = storage.ReadBoolean("VisibleToolbarButtons", "ObjectBrowser", false);

            // The track bar runs from 0 to 900 seconds, which matches the "0 to 15 minutes" label,
            // so the default 300 means five minutes.
            tkbrTimePassedSinceLastModify.Value = storage.ReadInt32("Stats", "HotBarAdvance", 300);

            _PathColumnIndex = storage.ReadInt32("ColumnVisibility", "Path", -1);
            _ProjectColumnIndex = storage.ReadInt32("ColumnVisibility", "Project", -1);
            _ChangesColumnIndex = storage.ReadInt32("ColumnVisibility", "Changes", -1);
            _ModifiedColumnIndex = storage.ReadInt32("ColumnVisibility", "Modified", -1);

            // A stored -1 leaves the box unchecked, while a stored index such as 2 checks it. The
            // Visible Columns group is hidden at design time.
            chkShowPathColumn.Checked = _PathColumnIndex>=0;
            chkShowProjectColumn.Checked = _ProjectColumnIndex >= 0;
            chkShowChangesColumn.Checked = _ChangesColumnIndex >= 0;
            chkShowModifiedColumn.Checked = _ModifiedColumnIndex >= 0;

            chkShowHotBar.Checked = storage.ReadBoolean("Stats", "HotBarVisible", false);

            // view
            EnableShowToolbarButtonsGroupBox();      
            // Called directly because the change events fire only when a value actually changes,
            // so a reload with the same values would leave the group state and the label stale.
            UpdateTimeLabels();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptOpenFiles_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            Reload(e.Storage);
        }

        private void OptOpenFiles_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            DecoupledStorage storage = e.Storage;

            storage.WriteBoolean("Show", "Toolbar", chkShowToolbar.Checked);
            storage.WriteBoolean("Show", "StatusBar", chkShowStatusBar.Checked);

            storage.WriteBoolean("ArrangeBy", "Path", rbnArrangeByPath.Checked);
            storage.WriteBoolean("ArrangeBy", "Project", rbnArrangeByProject.Checked);
            storage.WriteBoolean("ArrangeBy", "File", rbnArrangeByFile.Checked);

            storage.WriteBoolean("VisibleToolbarButtons", "LastHelpPage", chkShowLastHelpPageButton.Checked);
            storage.WriteBoolean("VisibleToolbarButtons", "ObjectBrowser", chkShowObjectBrowserButton.Checked);
            storage.WriteBoolean("VisibleToolbarButtons", "StartPage", chkShowStartPageButton.Checked);
            storage.WriteBoolean("VisibleToolbarButtons", "WebBrowser", chkShowWebBrowserButton.Checked);

            storage.WriteInt32("Stats", "HotBarAdvance", tkbrTimePassedSinceLastModify.Value);

            // An unchecked column is saved as -1. A checked one keeps the index read in Reload.
            if(!chkShowPathColumn.Checked)
                _PathColumnIndex =-1;
            if (!chkShowProjectColumn.Checked)
                _ProjectColumnIndex = -1;
            if (!chkShowChangesColumn.Checked)
                _ChangesColumnIndex = -1;
            if (!chkShowModifiedColumn.Checked)
                _ModifiedColumnIndex = -1;

            storage.WriteInt32("ColumnVisibility", "Path", _PathColumnIndex);
            storage.WriteInt32("ColumnVisibility", "Project", _ProjectColumnIndex);
            storage.WriteInt32("ColumnVisibility", "Changes", _ChangesColumnIndex);
            storage.WriteInt32("ColumnVisibility", "Modified", _ModifiedColumnIndex);

            storage.WriteBoolean("Stats", "HotBarVisible", chkShowHotBar.Checked);
        }

        private void chkShowToolbar_CheckedChanged(object sender, EventArgs e)
        {
            EnableShowToolbarButtonsGroupBox();
        }

        /// <summary>
        /// The toolbar button choices can be edited only while the toolbar itself is shown.
        /// </summary>
        private void EnableShowToolbarButtonsGroupBox()
        {
            grpVisibleToolbarButtons.Enabled = chkShowToolbar.Checked;
        }

        /// <summary>
        /// Sets the controls only. Nothing is written to storage until CommitChanges runs.
        /// </summary>
        private void OptOpenFiles_RestoreDefaults(object sender, OptionsPageEventArgs e)
        {
            chkShowToolbar.Checked = true;
            chkShowStatusBar.Checked = true;

            rbnArrangeByPath.Checked = false;
            rbnArrangeByProject.Checked = false;
            rbnArrangeByFile.Checked = true;

            chkShowStartPageButton.Checked = true;
            chkShowLastHelpPageButton.Checked = true;
            chkShowWebBrowserButton.Checked = false;
            chkShowObjectBrowserButton.Checked = false;

            tkbrTimePassedSinceLastModify.Value = 300;

            EnableShowToolbarButtonsGroupBox();
            UpdateTimeLabels();

            // Every column is reset to hidden, which matches the -1 that Reload uses when no value
            // is stored.
            _PathColumnIndex = -1;
            chkShowPathColumn.Checked = false;
            _ProjectColumnIndex = -1;
            chkShowProjectColumn.Checked = false;
            _ChangesColumnIndex = -1;
            chkShowChangesColumn.Checked = false;
            _ModifiedColumnIndex = -1;
            chkShowModifiedColumn.Checked = false;

            chkShowHotBar.Checked = false;
        }

        /// <summary>
        /// Splits the seconds into minutes and remainder, so 437 reads "7 min., 17 sec." and 300
        /// reads "5 min., 0 sec."
        /// </summary>
        private void UpdateTimeLabels()
        {
            lblHotBarSeconds.Text = string.Format("{0} min., {1} sec.", tkbrTimePassedSinceLastModify.Value/60, tkbrTimePassedSinceLastModify.Value%60);
        }

        /// <summary>
        /// Wired to the track bar's ValueChanged event, so the label follows both dragging and
        /// values set in code.
        /// </summary>
        private void tkbrTimePassedSinceLastModify_Scroll(object sender, EventArgs e)
        {
            UpdateTimeLabels();
        }

        #endregion
    }
}
