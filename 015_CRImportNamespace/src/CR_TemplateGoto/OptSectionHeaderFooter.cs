/*
 * An options page for editing the header and footer text of four member sections: fields, methods,
 * properties and constructors. The eight text boxes are loaded from a DecoupledStorage keyed by
 * section name and "Header" or "Footer", and are written back when changes are committed.
 * Restoring defaults refills them from Defaults. On a language change, the boxes are saved under
 * the old language, then reloaded for the new one. Static members find the storage and open the
 * page from its category and page name.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.Core;

namespace CR_TemplateGoto
{
    [UserLevel(UserLevel.NewUser)]
    public class OptSectionHeaderFooter : OptionsPage
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// The category and the page name together locate the storage used by Storage and FullPath.
        /// Changing either one points the page at a different storage location.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Code Style";
        }

        public static string GetPageName()
        {
            return "Member Sections";
        }

        /// <summary>
        /// Reloads every box from the event's storage for the current language whenever the options
        /// report a change.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            this.TransferStorageToControls(ea.Storage, this.LanguageID);
        }

        /// <summary>
        /// When a key is missing, the read falls back to the matching Defaults value, so a new
        /// language starts with default text rather than an empty box.
        /// </summary>
        private void TransferStorageToControls(DecoupledStorage storage, string languageId)
        {
            // This must run before any read, because the section/key pairs below are looked up
            // under whichever language is set here.
            storage.LanguageID = languageId;
            txtFieldHeader.Text = storage.ReadString("Fields", "Header", Defaults.GetFieldHeader(this.LanguageID));
            txtFieldFooter.Text = storage.ReadString("Fields", "Footer", Defaults.GetFieldFooter(this.LanguageID));
            txtMethodHeader.Text = storage.ReadString("Methods", "Header", Defaults.GetMethodHeader(this.LanguageID));
            txtMethodFooter.Text = storage.ReadString("Methods", "Footer", Defaults.GetMethodFooter(this.LanguageID));
            txtPropertyHeader.Text = storage.ReadString("Properties", "Header", Defaults.GetPropertyHeader(this.LanguageID));
            txtPropertyFooter.Text = storage.ReadString("Properties", "Footer", Defaults.GetPropertyFooter(this.LanguageID));
            txtConstructorHeader.Text = storage.ReadString("Constructors", "Header", Defaults.GetConstructorHeader(this.LanguageID));
            txtConstructorFooter.Text = storage.ReadString("Constructors", "Footer", Defaults.GetConstructorFooter(this.LanguageID));
        }

        private void Options1_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferStorageToControls(ea.Storage, this.LanguageID);
        }

        /// <summary>
        /// Uses exactly the same section and key strings as TransferStorageToControls. Renaming one
        /// side breaks the round trip, and saved text would no longer be read back.
        /// </summary>
        private void TransferControlsToStorage(DecoupledStorage storage, string languageID)
        {
            storage.LanguageID = languageID;
            storage.WriteString("Fields", "Header", txtFieldHeader.Text);
            storage.WriteString("Fields", "Footer", txtFieldFooter.Text);
            storage.WriteString("Methods", "Header", txtMethodHeader.Text);
            storage.WriteString("Methods", "Footer", txtMethodFooter.Text);
            storage.WriteString("Properties", "Header", txtPropertyHeader.Text);
            storage.WriteString("Properties", "Footer", txtPropertyFooter.Text);
            storage.WriteString("Constructors", "Header", txtConstructorHeader.Text);
            storage.WriteString("Constructors", "Footer", txtConstructorFooter.Text);
        }

        private void Options1_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            TransferControlsToStorage(ea.Storage, this.LanguageID);
        }

        private void Options1_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            txtFieldHeader.Text = Defaults.GetFieldHeader(this.LanguageID);
            txtFieldFooter.Text = Defaults.GetFieldFooter(this.LanguageID);
            txtMethodHeader.Text = Defaults.GetMethodHeader(this.LanguageID);
            txtMethodFooter.Text = Defaults.GetMethodFooter(this.LanguageID);
            txtPropertyHeader.Text = Defaults.GetPropertyHeader(this.LanguageID);
            txtPropertyFooter.Text = Defaults.GetPropertyFooter(this.LanguageID);
            txtConstructorHeader.Text = Defaults.GetConstructorHeader(this.LanguageID);
            txtConstructorFooter.Text = Defaults.GetConstructorFooter(this.LanguageID);
        }
        /// <summary>
        /// The order matters. Saving first keeps the edits made for the old language before the
        /// boxes are overwritten with the new language's values.
        /// </summary>
        private void Options1_LanguageChange(object sender, LanguageChangedEventArgs ea)
        {
            TransferControlsToStorage(Storage, ea.OldLanguageID);
            TransferStorageToControls(Storage, ea.LanguageID);
        }
        #region Windows Form Designer generated code

        public OptSectionHeaderFooter()
        {
            InitializeComponent();
        }

        Container components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// The handlers are wired to the page events at the end of this method. The text boxes are
        /// anchored left and right so they stretch with the page width.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label2 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label3 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            txtFieldHeader = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            txtFieldFooter = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            txtMethodFooter = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            txtMethodHeader = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            label4 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label5 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label6 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            txtPropertyFooter = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            txtPropertyHeader = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            label7 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label8 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label9 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label10 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label11 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            label12 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            txtConstructorHeader = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            txtConstructorFooter = new global::DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            label13 = new global::DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            label1.ForeColor = SystemColors.ButtonShadow;
            label1.Location = new Point(11, 43);
            label1.Name = "label1";
            label1.Size = new Size(46, 17);
            label1.TabIndex = 16;
            label1.Text = "Fields";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(55, 66);
            label2.Name = "label2";
            label2.Size = new Size(46, 13);
            label2.TabIndex = 0;
            label2.Text = "Header:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(55, 88);
            label3.Name = "label3";
            label3.Size = new Size(43, 13);
            label3.TabIndex = 2;
            label3.Text = "Footer:";
            // 
            // txtFieldHeader
            // 
            txtFieldHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtFieldHeader.Location = new Point(119, 63);
            txtFieldHeader.Name = "txtFieldHeader";
            txtFieldHeader.Size = new Size(386, 21);
            txtFieldHeader.TabIndex = 1;
            // 
            // txtFieldFooter
            // 
            txtFieldFooter.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtFieldFooter.Location = new Point(119, 85);
            txtFieldFooter.Name = "txtFieldFooter";
            txtFieldFooter.Size = new Size(386, 21);
            txtFieldFooter.TabIndex = 3;
            // 
            // txtMethodFooter
            // 
            txtMethodFooter.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtMethodFooter.Location = new Point(119, 162);
            txtMethodFooter.Name = "txtMethodFooter";
            txtMethodFooter.Size = new Size(386, 21);
            txtMethodFooter.TabIndex = 7;
            // 
            // txtMethodHeader
            // 
            txtMethodHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtMethodHeader.Location = new Point(119, 140);
            txtMethodHeader.Name = "txtMethodHeader";
            txtMethodHeader.Size = new Size(386, 21);
            txtMethodHeader.TabIndex = 5;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(55, 165);
            label4.Name = "label4";
            label4.Size = new Size(43, 13);
            label4.TabIndex = 6;
            label4.Text = "Footer:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(55, 143);
            label5.Name = "label5";
            label5.Size = new Size(46, 13);
            label5.TabIndex = 4;
            label5.Text = "Header:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            label6.ForeColor = SystemColors.ButtonShadow;
            label6.Location = new Point(11, 120);
            label6.Name = "label6";
            label6.Size = new Size(68, 17);
            label6.TabIndex = 17;
            label6.Text = "Methods";
            // 
            // txtPropertyFooter
            // 
            txtPropertyFooter.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtPropertyFooter.Location = new Point(119, 243);
            txtPropertyFooter.Name = "txtPropertyFooter";
            txtPropertyFooter.Size = new Size(386, 21);
            txtPropertyFooter.TabIndex = 11;
            // 
            // txtPropertyHeader
            // 
            txtPropertyHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtPropertyHeader.Location = new Point(119, 221);
            txtPropertyHeader.Name = "txtPropertyHeader";
            txtPropertyHeader.Size = new Size(386, 21);
            txtPropertyHeader.TabIndex = 9;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(55, 246);
            label7.Name = "label7";
            label7.Size = new Size(43, 13);
            label7.TabIndex = 10;
            label7.Text = "Footer:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(55, 224);
            label8.Name = "label8";
            label8.Size = new Size(46, 13);
            label8.TabIndex = 8;
            label8.Text = "Header:";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            label9.ForeColor = SystemColors.ButtonShadow;
            label9.Location = new Point(11, 201);
            label9.Name = "label9";
            label9.Size = new Size(79, 17);
            label9.TabIndex = 18;
            label9.Text = "Properties";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            label10.ForeColor = SystemColors.ButtonShadow;
            label10.Location = new Point(11, 285);
            label10.Name = "label10";
            label10.Size = new Size(99, 17);
            label10.TabIndex = 19;
            label10.Text = "Constructors";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(55, 308);
            label11.Name = "label11";
            label11.Size = new Size(46, 13);
            label11.TabIndex = 12;
            label11.Text = "Header:";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(55, 330);
            label12.Name = "label12";
            label12.Size = new Size(43, 13);
            label12.TabIndex = 14;
            label12.Text = "Footer:";
            // 
            // txtConstructorHeader
            // 
            txtConstructorHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtConstructorHeader.Location = new Point(119, 305);
            txtConstructorHeader.Name = "txtConstructorHeader";
            txtConstructorHeader.Size = new Size(386, 21);
            txtConstructorHeader.TabIndex = 13;
            // 
            // txtConstructorFooter
            // 
            txtConstructorFooter.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            txtConstructorFooter.Location = new Point(119, 327);
            txtConstructorFooter.Name = "txtConstructorFooter";
            txtConstructorFooter.Size = new Size(386, 21);
            txtConstructorFooter.TabIndex = 15;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Location = new Point(12, 14);
            label13.Name = "label13";
            label13.Size = new Size(347, 13);
            label13.TabIndex = 14;
            label13.Text = "Set the text to appear before and after each of the specified sections.";
            // 
            // OptSectionHeaderFooter
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            ((Control)(this)).Controls.Add(txtConstructorFooter);
            ((Control)(this)).Controls.Add(txtPropertyFooter);
            ((Control)(this)).Controls.Add(label13);
            ((Control)(this)).Controls.Add(txtConstructorHeader);
            ((Control)(this)).Controls.Add(label12);
            ((Control)(this)).Controls.Add(txtPropertyHeader);
            ((Control)(this)).Controls.Add(label11);
            ((Control)(this)).Controls.Add(label7);
            ((Control)(this)).Controls.Add(label10);
            ((Control)(this)).Controls.Add(label8);
            ((Control)(this)).Controls.Add(label9);
            ((Control)(this)).Controls.Add(txtMethodFooter);
            ((Control)(this)).Controls.Add(txtMethodHeader);
            ((Control)(this)).Controls.Add(label4);
            ((Control)(this)).Controls.Add(label5);
            ((Control)(this)).Controls.Add(label6);
            ((Control)(this)).Controls.Add(txtFieldFooter);
            ((Control)(this)).Controls.Add(txtFieldHeader);
            ((Control)(this)).Controls.Add(label3);
            ((Control)(this)).Controls.Add(label2);
            ((Control)(this)).Controls.Add(label1);
            ((Control)(this)).Margin = new Padding(4, 5, 4, 5);
            this.Name = "OptSectionHeaderFooter";
            this.CommitChanges += new CommitChangesEventHandler(this.Options1_CommitChanges);
            this.PreparePage += new PreparePageEventHandler(this.Options1_PreparePage);
            this.RestoreDefaults += new RestoreDefaultsEventHandler(this.Options1_RestoreDefaults);
            this.LanguageChange += new LanguageChangeEventHandler(this.Options1_LanguageChange);
            ((System.ComponentModel.ISupportInitialize)(Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        LabelControl label1;
        LabelControl label2;
        LabelControl label3;
        /// <summary>
        /// Each text box maps to one section/key pair in storage, such as "Fields"/"Header".
        /// </summary>
        TextEdit txtFieldHeader;
        TextEdit txtFieldFooter;
        TextEdit txtMethodFooter;
        TextEdit txtMethodHeader;
        LabelControl label4;
        LabelControl label5;
        LabelControl label6;
        TextEdit txtPropertyFooter;
        TextEdit txtPropertyHeader;
        LabelControl label7;
        LabelControl label8;
        LabelControl label9;
        LabelControl label10;
        LabelControl label11;
        LabelControl label12;
        TextEdit txtConstructorHeader;
        TextEdit txtConstructorFooter;
        LabelControl label13;
        #endregion
        /// <summary>
        /// Looked up again on every access from the category and page name. Options1_LanguageChange
        /// uses this instead of event storage.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(OptSectionHeaderFooter.GetCategory(), OptSectionHeaderFooter.GetPageName()); } }
        public override string Category { get { return OptSectionHeaderFooter.GetCategory(); } }
        public override string PageName { get { return OptSectionHeaderFooter.GetPageName(); } }
        /// <summary>
        /// With the values above, this yields "Editor\Code Style\Member Sections".
        /// </summary>
        public static string FullPath { get { return OptSectionHeaderFooter.GetCategory() + @"\" + OptSectionHeaderFooter.GetPageName(); } }
        /// <summary>
        /// Runs the "Options" command with FullPath as its argument, naming this page.
        /// </summary>
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
    }
}
