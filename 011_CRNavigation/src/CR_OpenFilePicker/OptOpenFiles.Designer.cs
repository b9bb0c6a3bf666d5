namespace CR_OpenFilePicker
{
    partial class OptOpenFiles
    {
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpArrangeBy;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnArrangeByFile;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnArrangeByProject;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnArrangeByPath;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpShow;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowToolbar;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpVisibleToolbarButtons;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowLastHelpPageButton;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowStartPageButton;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowObjectBrowserButton;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowWebBrowserButton;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl tkbrTimePassedSinceLastModify;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpHotBar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblHotBarSeconds;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblFadeAway;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl groupControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowModifiedColumn;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowChangesColumn;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowProjectColumn;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowPathColumn;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowHotBar;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkShowStatusBar;
    }
}
