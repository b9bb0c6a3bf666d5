/*
 * Presents two check boxes for the duplicate-line settings on a CodeRush options page and moves
 * their values between the page and DuplicateLineOptions in storage. Preparing the page or a
 * change of options loads settings from the storage and pushes them into the boxes. Committing
 * reads the boxes into a new options object and saves it. Category and page name together form the
 * path used to find storage and to open the page.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_DuplicateLine
{
    [UserLevel(UserLevel.Advanced)]
    public class OptDuplicateLineSetup : OptionsPage
    {
        private IContainer components;
        private CheckEdit cbCopyLine;
        private CheckEdit cbDuplicatePrevious;

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return @"Editor\Auto Complete";
        }

        public static string GetPageName()
        {
            return "Duplicate Line Setup";
        }

        /// <summary>
        /// Reads the check boxes into a new options object; the commit handler saves what this
        /// returns.
        /// </summary>
        private DuplicateLineOptions GetOptionsFromUI()
        {
            return new DuplicateLineOptions()
            {
                CopyLineIfNoMatchFound = cbCopyLine.Checked,
                DuplicatePreviousLine = cbDuplicatePrevious.Checked
            };
        }

        /// <summary>
        /// Does the reverse of GetOptionsFromUI and is shared by the prepare, options-changed and
        /// restore-defaults paths.
        /// </summary>
        private void TransferOptionsToUI(DuplicateLineOptions options)
        {
            cbCopyLine.Checked = options.CopyLineIfNoMatchFound;
            cbDuplicatePrevious.Checked = options.DuplicatePreviousLine;
        }

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            DuplicateLineOptions options = DuplicateLineOptions.Load(ea.Storage);
            TransferOptionsToUI(options);
        }

        private void OptDuplicateLineSetup_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            DuplicateLineOptions options = GetOptionsFromUI();
            DuplicateLineOptions.Save(ea.Storage, options);
        }

        private void OptDuplicateLineSetup_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            DuplicateLineOptions options = DuplicateLineOptions.Load(ea.Storage);
            TransferOptionsToUI(options);
        }

        /// <summary>
        /// Changes only the check boxes and writes nothing, so the defaults are stored only when
        /// the page is later committed.
        /// </summary>
        private void OptDuplicateLineSetup_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            DuplicateLineOptions options = DuplicateLineOptions.Default;
            TransferOptionsToUI(options);
        }

        public OptDuplicateLineSetup()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribes the prepare, restore and commit handlers; without this, the page would not
        /// load settings on prepare or save them on commit.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbCopyLine = new CheckEdit();
            this.cbDuplicatePrevious = new CheckEdit();
            ((ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.cbCopyLine.AutoSize = true;
            this.cbCopyLine.Location = new Point(3, 3);
            this.cbCopyLine.Name = "cbCopyLine";
            this.cbCopyLine.Size = new Size(301, 17);
            this.cbCopyLine.TabIndex = 0;
            this.cbCopyLine.Text = "Copy a source code line if no Duplicate Line match occurs";
            this.cbDuplicatePrevious.AutoSize = true;
            this.cbDuplicatePrevious.Location = new Point(3, 26);
            this.cbDuplicatePrevious.Name = "cbDuplicatePrevious";
            this.cbDuplicatePrevious.Size = new Size(328, 17);
            this.cbDuplicatePrevious.TabIndex = 1;
            this.cbDuplicatePrevious.Text = "Duplicate a previous source code line if the current one is empty";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.Controls.Add(this.cbDuplicatePrevious);
            base.Controls.Add(this.cbCopyLine);
            base.Name = "OptDuplicateLineSetup";
            base.PreparePage += new OptionsPage.PreparePageEventHandler(OptDuplicateLineSetup_PreparePage);
            base.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(OptDuplicateLineSetup_RestoreDefaults);
            base.CommitChanges += new OptionsPage.CommitChangesEventHandler(OptDuplicateLineSetup_CommitChanges);
            ((ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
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

        public static string FullPath
        {
            // Gives "Editor\Auto Complete\Duplicate Line Setup", which Show passes to the
            // "Options" command.
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
