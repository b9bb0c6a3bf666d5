/*
 * Options page that chooses where newly declared classes go: a separate file, or above or below in
 * the same file. A RadioGroup holds the three choices, and its SelectedIndex is cast straight to
 * and from NewTypePosition, so item order is the mapping. PreparePage and HandleOptionsChanged
 * both reload the options from storage into the group. RestoreDefaults shows
 * TypeDeclarationOptions.GetDefaults, and CommitChanges saves the selected index as a new
 * TypeDeclarationOptions.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;

namespace Code_Declare {
    using System.ComponentModel;

    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Core;

    [UserLevel(UserLevel.NewUser)]
    public class OptDeclareType : OptionsPage
    {
        private IContainer components = null;
        private LabelControl lblTypePosition;
        private RadioGroup rgTypePosition;
        protected override void Initialize()
        {
            base.Initialize();
        }
        public static string GetCategory()
        {
            return @"Editor\Code Style";
        }
        public static string GetPageName()
        {
            return "Type Declarations";
        }
        private void UpdateUI(TypeDeclarationOptions options)
        {
            // The enum's numeric value is used as the item index, so 0 selects the first item, the
            // separate-file choice.
            rgTypePosition.SelectedIndex = (int)options.NewTypePosition;
        }
        private void Reload(DecoupledStorage storage)
        {
            TypeDeclarationOptions options = new TypeDeclarationOptions();
            options.Load(storage);
            UpdateUI(options);
        }
        /// <summary>
        /// Rereads storage whenever the framework reports changed options, keeping the group in
        /// step with the saved value.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        private void OptDeclareType_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }
        private void OptDeclareType_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            TypeDeclarationOptions options = new TypeDeclarationOptions();
            // Casts the index back to the enum; reordering or inserting RadioGroup items in
            // InitializeComponent would change which position each item saves.
            options.NewTypePosition = (NewTypePosition)rgTypePosition.SelectedIndex;
            options.Save(ea.Storage);
        }

        private void OptDeclareType_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the UI is reset to the defaults; in this page, storage is written only by
            // CommitChanges.
            UpdateUI(TypeDeclarationOptions.GetDefaults());
        }
        #region Component Designer generated code

        #region Constructor/Destructor
        public OptDeclareType()
            : base()
        {
            //This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Component Designer
        //It can be modified using the Component Designer.  Modification using the 
        //Code Editor is not supported.
        private void InitializeComponent()
        {
            this.lblTypePosition = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rgTypePosition = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();

            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgTypePosition.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();



            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptDeclareType_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDeclareType_RestoreDefaults);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptDeclareType_CommitChanges);
            // 
            // lblTypePosition
            // 
            this.lblTypePosition.Location = new System.Drawing.Point(9, 10);
            this.lblTypePosition.Margin = new System.Windows.Forms.Padding(2);
            this.lblTypePosition.Name = "lblTypePosition";
            this.lblTypePosition.Size = new System.Drawing.Size(138, 13);
            this.lblTypePosition.TabIndex = 0;
            this.lblTypePosition.Text = "When declaring new classes:";
            // 
            // rgTypePosition
            // 
            this.rgTypePosition.Location = new System.Drawing.Point(9, 27);
            this.rgTypePosition.Margin = new System.Windows.Forms.Padding(2);
            this.rgTypePosition.Name = "rgTypePosition";
            this.rgTypePosition.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgTypePosition.Properties.Appearance.Options.UseBackColor = true;
            this.rgTypePosition.Properties.AppearanceFocused.Options.UseBackColor = true;
            this.rgTypePosition.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgTypePosition.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(true, "Place newly-declared classes in a separate file"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(false, "Place newly-declared classes above in the same file"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(false, "Place newly-declared classes below in the same file")});
            this.rgTypePosition.Size = new System.Drawing.Size(512, 94);
            this.rgTypePosition.TabIndex = 1;
            // 
            // OptDeclareType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.rgTypePosition);
            this.Controls.Add(this.lblTypePosition);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptDeclareType";
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgTypePosition.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        #region INodeProvider Implementation (for providing documentation tree)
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
        #endregion
        /// <summary>
        /// Gives Editor\Code Style\Type Declarations, the path Show hands to the Options command.
        /// </summary>
        public static string FullPath
        {
            get
            {
                return GetCategory() + @"\" + GetPageName();
            }
        }
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion
    }
}
