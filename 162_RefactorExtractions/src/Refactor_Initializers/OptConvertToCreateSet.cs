/*
 * Options page for the Decompose Initializer refactoring, stored under Editor\Refactoring, with
 * one checkbox that controls whether a Visual Basic With-block is generated. When the page opens,
 * PreparePage reads a ConvertToCreateSetOptions object from the event's storage into the checkbox.
 * CommitChanges reads the checkbox back into a new options object and saves it, and
 * RestoreDefaults shows the default values without saving them. The public static LoadOptions lets
 * other code read the saved settings without creating the page.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Initializers
{
    public class OptConvertToCreateSet : OptionsPage
    {
        #region Static Members
        /// <summary>
        /// The category and the page name together identify the storage location, and they are
        /// shared by Storage and the overrides so all of them address the same place.
        /// </summary>
        public static string GetCategory()
        {
            return @"Editor\Refactoring";
        }

        public static string GetPageName()
        {
            return "Decompose Initializer";
        }

        /// <summary>
        /// Each get opens a new storage object that the caller owns, which is why LoadOptions wraps
        /// it in a using block.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        #endregion
        #region Public Instance Constructors
        public OptConvertToCreateSet()
        {
            InitializeComponent();
        }
        #endregion
        #region BaseOptionsPage Overrides
        protected override void Initialize()
        {
            base.Initialize();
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
        #endregion
        #region InitializeComponent
        /// <summary>
        /// The checkbox starts checked in the designer code, and PreparePage overwrites that state
        /// with the loaded value.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCreateWith;
        // Required by the Visual Designer
        private System.ComponentModel.Container components = null;

        // NOTE: The following procedure is required by the Visual Designer
        // It can be modified using the Visual Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.chkCreateWith = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.chkCreateWith.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.chkCreateWith.EditValue = true;
            this.chkCreateWith.Location = new System.Drawing.Point(8, 8);
            this.chkCreateWith.Name = "chkCreateWith";
            this.chkCreateWith.Properties.Caption = "Create a With-block for property initialization code (Visual Basic)";
            this.chkCreateWith.Size = new System.Drawing.Size(512, 18);
            this.chkCreateWith.TabIndex = 0;
            this.Controls.Add(this.chkCreateWith);
            this.Name = "OptConvertToCreateSet";
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptConvertToCreateSet_RestoreDefaults);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptConvertToCreateSet_PreparePage);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptConvertToCreateSet_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkCreateWith.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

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
        #endregion

        #region Transfer Options To/From UI
        /// <summary>
        /// A null options object throws instead of leaving the checkbox unchanged.
        /// </summary>
        private void TransferOptionsToUI(ConvertToCreateSetOptions options)
        {
            if (options == null)
                throw new ArgumentNullException("options");
            chkCreateWith.Checked = options.CreateWithBlock;
        }

        private ConvertToCreateSetOptions GetOptionsFromUI()
        {
            return new ConvertToCreateSetOptions
            {
                CreateWithBlock = chkCreateWith.Checked,
            };
        }
        #endregion
        #region Load/Save from Storage
        private static ConvertToCreateSetOptions LoadOptions(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");
            return ConvertToCreateSetOptions.LoadFrom(storage);
        }
        /// <summary>
        /// The storage is disposed as soon as the options have been read from it.
        /// </summary>
        public static ConvertToCreateSetOptions LoadOptions()
        {
            using (DecoupledStorage storage = Storage)
            {
                return LoadOptions(storage);
            }
        }
        #endregion
        #region Events
        private void OptConvertToCreateSet_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }

        private void OptConvertToCreateSet_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            ConvertToCreateSetOptions options = GetOptionsFromUI();
            options.Save(ea.Storage);
        }

        /// <summary>
        /// Only the checkbox is reset here; storage keeps the old value until CommitChanges runs.
        /// </summary>
        private void OptConvertToCreateSet_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            TransferOptionsToUI(ConvertToCreateSetOptions.Default);
        }
        #endregion
    }
}
