/*
 * Shows and edits the settings of the Split Initialization From Declaration refactoring as a page
 * with two mutually exclusive placement choices and an empty-line checkbox. When the page is
 * prepared or its options change, settings are read from the event's storage into a
 * SplitInitializationFromDeclarationOptions object and copied onto the controls. On commit, a new
 * options object is built from the controls and saved to the event's storage. Restoring defaults
 * only resets the controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_Declarations
{
    /// <summary>
    /// A Code Rush options page for the Split Initialization From Declaration refactoring.
    /// </summary>
    public class OptSplitInitializationFromDeclaration : OptionsPage
    {
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Shares RadioGroupIndex 1 with rbNearReference, so the two act as one radio pair; this
        /// one starts checked.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbBelowDeclaration;
        private System.Windows.Forms.Label lblMove;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbInsertLine;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbNearReference;

        public OptSplitInitializationFromDeclaration()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Together with GetPageName, this string keys the options storage, so changing it means
        /// previously saved settings are no longer read.
        /// </summary>
        public static string GetCategory()
        {
            return "Editor\\Refactoring";
        }

        public static string GetPageName()
        {
            return "Split Initialization From Declaration";
        }

        public static DecoupledStorage Storage
        {
            get
            {
                // LoadOptions() wraps the returned storage in using, so code that reads this
                // property disposes the storage itself.
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMove = new System.Windows.Forms.Label();
            this.rbBelowDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbNearReference = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbInsertLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.rbBelowDeclaration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNearReference.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbInsertLine.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblMove
            // 
            this.lblMove.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMove.AutoSize = true;
            this.lblMove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMove.Location = new System.Drawing.Point(3, 4);
            this.lblMove.Margin = new System.Windows.Forms.Padding(3, 4, 3, 8);
            this.lblMove.Name = "lblMove";
            this.lblMove.Size = new System.Drawing.Size(612, 13);
            this.lblMove.TabIndex = 0;
            this.lblMove.Text = "Move initialization:";
            this.lblMove.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbBelowDeclaration
            // 
            this.rbBelowDeclaration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbBelowDeclaration.EditValue = true;
            this.rbBelowDeclaration.Location = new System.Drawing.Point(18, 28);
            this.rbBelowDeclaration.Margin = new System.Windows.Forms.Padding(18, 3, 3, 3);
            this.rbBelowDeclaration.Name = "rbBelowDeclaration";
            this.rbBelowDeclaration.Properties.Caption = "Below declaration";
            this.rbBelowDeclaration.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbBelowDeclaration.Properties.RadioGroupIndex = 1;
            this.rbBelowDeclaration.Size = new System.Drawing.Size(597, 21);
            this.rbBelowDeclaration.TabIndex = 1;
            // 
            // rbNearReference
            // 
            this.rbNearReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.rbNearReference.Location = new System.Drawing.Point(18, 55);
            this.rbNearReference.Margin = new System.Windows.Forms.Padding(18, 3, 3, 3);
            this.rbNearReference.Name = "rbNearReference";
            this.rbNearReference.Properties.Caption = "Near first reference";
            this.rbNearReference.Properties.CheckStyle = unchecked((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbNearReference.Properties.RadioGroupIndex = 1;
            this.rbNearReference.Size = new System.Drawing.Size(597, 21);
            this.rbNearReference.TabIndex = 2;
            this.rbNearReference.TabStop = false;
            // 
            // cbInsertLine
            // 
            this.cbInsertLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cbInsertLine.Location = new System.Drawing.Point(3, 82);
            this.cbInsertLine.Name = "cbInsertLine";
            this.cbInsertLine.Properties.Caption = "Insert an empty line between declaration and initialization";
            this.cbInsertLine.Size = new System.Drawing.Size(612, 21);
            this.cbInsertLine.TabIndex = 16;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.lblMove, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbInsertLine, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.rbBelowDeclaration, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.rbNearReference, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 591);
            this.tableLayoutPanel1.TabIndex = 17;
            // 
            // OptSplitInitializationFromDeclaration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OptSplitInitializationFromDeclaration";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSplitInitializationFromDeclaration_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSplitInitializationFromDeclaration_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSplitInitializationFromDeclaration_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.rbBelowDeclaration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbNearReference.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbInsertLine.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        /// <summary>
        /// Reloads from the storage carried by the event, keeping the controls in step with options
        /// changed while the page is open.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }

        #region Private Methods

        private void TransferOptionsToUI(SplitInitializationFromDeclarationOptions options)
        {
            // Throws before touching any control, so a null options object never leaves the page
            // partly updated.
            if (options == null)
                throw new ArgumentNullException("options");

            rbBelowDeclaration.Checked = options.BelowDeclaration;
            rbNearReference.Checked = options.NearReference;
            cbInsertLine.Checked = options.InsertLine;
        }

        private SplitInitializationFromDeclarationOptions GetOptionsFromUI()
        {
            // A new object is built on each call, so the result reflects only the current control
            // state.
            SplitInitializationFromDeclarationOptions options = new SplitInitializationFromDeclarationOptions();
            options.BelowDeclaration = rbBelowDeclaration.Checked;
            options.NearReference = rbNearReference.Checked;
            options.InsertLine = cbInsertLine.Checked;
            return options;
        }

        #endregion

        #region Public Methods

        static SplitInitializationFromDeclarationOptions LoadOptions(DecoupledStorage storage)
        {
            if (storage == null)
                throw new ArgumentNullException("storage");
            // Reading individual values is left to the options type.
            return SplitInitializationFromDeclarationOptions.LoadFrom(storage);
        }

        public static SplitInitializationFromDeclarationOptions LoadOptions()
        {
            // The storage is disposed once the options object has been loaded from it.
            using (DecoupledStorage storage = OptSplitInitializationFromDeclaration.Storage)
            {
                return LoadOptions(storage);
            }
        }

        #endregion

        #region Handlers

        private void OptSplitInitializationFromDeclaration_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Saves to the storage supplied by the event rather than to the static Storage
            // property.
            GetOptionsFromUI().Save(ea.Storage);
        }

        private void OptSplitInitializationFromDeclaration_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }

        private void OptSplitInitializationFromDeclaration_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Only the controls are reset; the defaults reach storage when the page is next
            // committed.
            TransferOptionsToUI(SplitInitializationFromDeclarationOptions.Default);
        }

        #endregion
    }
}
