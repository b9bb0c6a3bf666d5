/*
 * Provides an expert-level CodeRush options page, "GDI Compatibility" under Editor\Painting, with
 * four check boxes that switch the EditorPaint events. A PaintingEventsSettings object created in
 * Initialize sits between storage and the check boxes. PreparePage and HandleOptionsChanged load
 * it from storage and then copy it into the controls. CommitChanges copies the controls into it
 * and then saves it. RestoreDefaults resets it and refreshes the controls without writing storage.
 * The static Storage, FullPath and Show members are all derived from GetCategory and GetPageName.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Gdi.TextViews;
namespace GalneDor
{
    /// <summary>
    /// CodeRush OptionsPage
    /// </summary>
    [UserLevel(UserLevel.Expert)]
    public class OptPaintingCompatibility : OptionsPage
    {
        /// <summary>
        /// Created in Initialize; every handler reads or writes it, so they depend on Initialize
        /// having run first.
        /// </summary>
        private PaintingEventsSettings _Settings;
        private IContainer components;
        private CheckEdit chkEnableEditorPaint;
        private CheckEdit chkEnableEditorPaintBackground;
        private CheckEdit chkEnableEditorPaintForeground;
        private CheckEdit chkEnableEditorPaintLanguageElement;

        protected override void Initialize()
        {
            base.Initialize();
            _Settings = new PaintingEventsSettings();
        }

        /// <summary>
        /// Get the category for this page
        /// </summary>
        public static string GetCategory()
        {
            return "Editor\\Painting";
        }

        /// <summary>
        /// Get the name for this page
        /// </summary>
        public static string GetPageName()
        {
            return "GDI Compatibility";
        }

        /// <summary>
        /// Loading must happen before OptionsToControls, otherwise the check boxes would show the
        /// previous values.
        /// </summary>
        private void Reload(DecoupledStorage storage)
        {
            LoadOptions(storage);
            OptionsToControls();
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Changes only the in-memory settings and the controls; the defaults reach storage only if
        /// CommitChanges runs later.
        /// </summary>
        private void OptPaintingCompatibility_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            _Settings.ResetToDefaults();
            OptionsToControls();
        }

        /// <summary>
        /// The controls are copied into _Settings before saving; reversing the order would save the
        /// values loaded earlier.
        /// </summary>
        private void OptPaintingCompatibility_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            ControlsToOptions();
            SaveOptions(ea.Storage);
        }

        private void OptPaintingCompatibility_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void LoadOptions(DecoupledStorage storage)
        {
            _Settings.LoadSettings(storage);
        }

        private void SaveOptions(DecoupledStorage storage)
        {
            _Settings.SaveSettings(storage);
        }

        /// <summary>
        /// Mirrors ControlsToOptions field for field, so any new option needs a line in both
        /// methods and a control in InitializeComponent.
        /// </summary>
        private void OptionsToControls()
        {
            chkEnableEditorPaint.Checked = _Settings.EnableEditorPaint;
            chkEnableEditorPaintBackground.Checked = _Settings.EnableEditorPaintBackground;
            chkEnableEditorPaintForeground.Checked = _Settings.EnableEditorPaintForeground;
            chkEnableEditorPaintLanguageElement.Checked = _Settings.EnableEditorPaintLanguageElement;
        }

        private void ControlsToOptions()
        {
            _Settings.EnableEditorPaint = chkEnableEditorPaint.Checked;
            _Settings.EnableEditorPaintBackground = chkEnableEditorPaintBackground.Checked;
            _Settings.EnableEditorPaintForeground = chkEnableEditorPaintForeground.Checked;
            _Settings.EnableEditorPaintLanguageElement = chkEnableEditorPaintLanguageElement.Checked;
        }

        public OptPaintingCompatibility()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.chkEnableEditorPaint = new CheckEdit();
            this.chkEnableEditorPaintBackground = new CheckEdit();
            this.chkEnableEditorPaintForeground = new CheckEdit();
            this.chkEnableEditorPaintLanguageElement = new CheckEdit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnableEditorPaint
            // 
            this.chkEnableEditorPaint.AutoSize = true;
            this.chkEnableEditorPaint.Location = new Point(17, 20);
            this.chkEnableEditorPaint.Name = "chkEnableEditorPaint";
            this.chkEnableEditorPaint.Size = new Size(144, 17);
            this.chkEnableEditorPaint.TabIndex = 0;
            this.chkEnableEditorPaint.Text = "Enable EditorPaint event";
            // 
            // chkEnableEditorPaintBackground
            // 
            this.chkEnableEditorPaintBackground.AutoSize = true;
            this.chkEnableEditorPaintBackground.Location = new Point(17, 43);
            this.chkEnableEditorPaintBackground.Name = "chkEnableEditorPaintBackground";
            this.chkEnableEditorPaintBackground.Size = new Size(200, 17);
            this.chkEnableEditorPaintBackground.TabIndex = 1;
            this.chkEnableEditorPaintBackground.Text = "Enable EditorPaintBackground event";
            // 
            // chkEnableEditorPaintForeground
            // 
            this.chkEnableEditorPaintForeground.AutoSize = true;
            this.chkEnableEditorPaintForeground.Location = new Point(17, 66);
            this.chkEnableEditorPaintForeground.Name = "chkEnableEditorPaintForeground";
            this.chkEnableEditorPaintForeground.Size = new Size(200, 17);
            this.chkEnableEditorPaintForeground.TabIndex = 2;
            this.chkEnableEditorPaintForeground.Text = "Enable EditorPaintForeground event";
            // 
            // chkEnableEditorPaintLanguageElement
            // 
            this.chkEnableEditorPaintLanguageElement.AutoSize = true;
            this.chkEnableEditorPaintLanguageElement.Location = new Point(17, 89);
            this.chkEnableEditorPaintLanguageElement.Name = "chkEnableEditorPaintLanguageElement";
            this.chkEnableEditorPaintLanguageElement.Size = new Size(229, 17);
            this.chkEnableEditorPaintLanguageElement.TabIndex = 3;
            this.chkEnableEditorPaintLanguageElement.Text = "Enable EditorPaintLanguageElement event";
            // 
            // OptPaintingCompatibility
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.chkEnableEditorPaintLanguageElement);
            this.Controls.Add(this.chkEnableEditorPaintForeground);
            this.Controls.Add(this.chkEnableEditorPaintBackground);
            this.Controls.Add(this.chkEnableEditorPaint);
            this.Name = "OptPaintingCompatibility";
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptPaintingCompatibility_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptPaintingCompatibility_RestoreDefaults);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptPaintingCompatibility_CommitChanges);
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Use this property to access the page's storage, which attaches to the correct file at design-time and run-time.
        /// </summary>
        public static DecoupledStorage Storage
        {
            // Resolves storage by the same category and page name that Category and PageName
            // report.
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        /// <summary>
        /// Gets the Category
        /// </summary>
        public override string Category
        {
            get { return GetCategory(); }
        }

        /// <summary>
        /// Gets the PageName
        /// </summary>
        public override string PageName
        {
            get { return GetPageName(); }
        }

        /// <summary>
        /// Gets the FullPath
        /// </summary>
        public static string FullPath
        {
            // Evaluates to Editor\Painting\GDI Compatibility, which is the path Show passes to the
            // Options command.
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// Shows the Options dialog for this page
        /// </summary>
        public static void Show()
        {
            // Opens the Options dialog through the "Options" command, with FullPath selecting this
            // page.
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
