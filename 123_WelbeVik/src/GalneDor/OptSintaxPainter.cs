/*
 * Provides an expert-level options page, "Syntax Painter" under Editor\Painting, with a single
 * check box for mono-colored background painting. Its handlers do not use the page's own Storage
 * property. Each one opens a DecoupledStorage named by SyntaxPainter.OptionsPageFullName inside a
 * using block and reads or writes the boolean "UseMonoColoredBackgroundPainting" in section
 * "General". The value defaults to true.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
namespace GalneDor
{
    /// <summary>
    /// CodeRush OptionsPage
    /// </summary>
    [UserLevel(UserLevel.Expert)]
    public class OptSintaxPainter : OptionsPage
    {
        private IContainer components;
        private CheckEdit chUseMonoColoredBackground;

        protected override void Initialize()
        {
            base.Initialize();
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
            return "Syntax Painter";
        }

        /// <summary>
        /// Writes the check box state straight to the SyntaxPainter storage; the using block
        /// disposes that storage once the write is done.
        /// </summary>
        private void OptSintaxPainter_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            using (DecoupledStorage storage = new DecoupledStorage(DevExpress.CodeRush.UserControls.SyntaxPainter.OptionsPageFullName))
            {
                storage.WriteBoolean("General", "UseMonoColoredBackgroundPainting", chUseMonoColoredBackground.Checked);
            }
        }

        /// <summary>
        /// When no value is stored, the read returns true, which matches RestoreDefaults and the
        /// designer's initial EditValue.
        /// </summary>
        private void OptSintaxPainter_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            using (DecoupledStorage storage = new DecoupledStorage(DevExpress.CodeRush.UserControls.SyntaxPainter.OptionsPageFullName))
            {
                chUseMonoColoredBackground.Checked = storage.ReadBoolean("General", "UseMonoColoredBackgroundPainting", true);
            }
        }

        /// <summary>
        /// Only changes the check box; nothing is stored until CommitChanges writes it.
        /// </summary>
        private void OptSintaxPainter_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            chUseMonoColoredBackground.Checked = true;
        }

        public OptSintaxPainter()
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
            this.chUseMonoColoredBackground = new CheckEdit();
            ((ISupportInitialize)(this.chUseMonoColoredBackground.Properties)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chUseMonoColoredBackground
            // 
            this.chUseMonoColoredBackground.EditValue = true;
            this.chUseMonoColoredBackground.Location = new Point(8, 8);
            this.chUseMonoColoredBackground.Name = "chUseMonoColoredBackground";
            this.chUseMonoColoredBackground.Properties.Caption = "Use mono-colored background for custom syntax painting.";
            this.chUseMonoColoredBackground.Size = new Size(518, 18);
            this.chUseMonoColoredBackground.TabIndex = 6;
            // 
            // OptSintaxPainter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.chUseMonoColoredBackground);
            this.Name = "OptSintaxPainter";
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptSintaxPainter_CommitChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptSintaxPainter_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptSintaxPainter_RestoreDefaults);
            ((ISupportInitialize)(this.chUseMonoColoredBackground.Properties)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Use this property to access the page's storage, which attaches to the correct file at design-time and run-time.
        /// </summary>
        public static DecoupledStorage Storage
        {
            // Returns the page's own storage, which is separate from the SyntaxPainter storage
            // that the handlers above read and write.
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
            // Evaluates to Editor\Painting\Syntax Painter, the path Show hands to the Options
            // command.
            get { return GetCategory() + "\\" + GetPageName(); }
        }

        /// <summary>
        /// Shows the Options dialog for this page
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
