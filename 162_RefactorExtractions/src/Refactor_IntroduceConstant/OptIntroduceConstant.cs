/*
 * Options page for the Introduce Constant refactoring, which keeps its controls in step with an
 * IntroduceConstantOptions object held in CodeRush storage. PreparePage and HandleOptionsChanged
 * load options from storage and push them into the controls through TransferOptionsToUI.
 * CommitChanges builds a fresh options object from the controls and saves it, and RestoreDefaults
 * pushes IntroduceConstantOptions.Default into them. The type prefix table lives in trvPrefixes,
 * and tbPrefix edits the prefix of whichever row is focused. The public static LoadOptions lets
 * other code read the saved settings without creating the page.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Refactor_IntroduceConstant
{
    public class OptIntroduceConstant : DevExpress.CodeRush.Core.OptionsPage
    {
        /// <summary>
        /// Starting value of spinMaxLength, and the fallback GetMaxNameLengthFromUI returns when
        /// the spin value cannot be converted to an int.
        /// </summary>
        const int INT_DefaultMaxConstantNameLength = 48;
        private Label label2;
        private Label label5;
        private Label label7;
        private Label label4;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colType;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colPrefix;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList trvPrefixes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbClass;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAbove;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPicker;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbRegion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbAutomatic;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbWithDialog;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbPrefix;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbOnce;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceUseSuffix;
        private System.ComponentModel.Container components = null;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbRegionName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit tbConstantName;
        private Label label8;
        private Label label9;
        private Label label3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinMaxLength;
        private Label label6;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbPromoteTypes;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbMethod;
        private Color _FocucedNodeColor = Color.Lavender;
        public OptIntroduceConstant()
        {
            InitializeComponent();
        }
        protected override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// The category path and GetPageName together locate this page's storage in Storage and
        /// identify the page to the options dialog.
        /// </summary>
        public static string GetCategory()
        {
            return "Editor\\Refactoring";
        }
        public static string GetPageName()
        {
            return "Introduce Constant";
        }
        /// <summary>
        /// Asks CodeRush for the storage on every get; the public LoadOptions wraps the result in
        /// using so it is disposed once read.
        /// </summary>
        public static DevExpress.CodeRush.Core.DecoupledStorage Storage
        {
            get { return DevExpress.CodeRush.Core.CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }
        /// <summary>
        /// Builds the layout. Replace-mode radios share RadioGroupIndex 0 and position radios share
        /// 1, with rbWithDialog and rbClass checked at the start. rbMethod is hidden at the same
        /// spot as rbPicker. Page events are wired only after all controls are created, before
        /// EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.rbAutomatic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbWithDialog = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbClass = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbAbove = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbPicker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbRegion = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.label4 = new System.Windows.Forms.Label();
            this.trvPrefixes = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colType = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colPrefix = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.tbPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.rbOnce = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceUseSuffix = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.tbRegionName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.tbConstantName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.spinMaxLength = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.label6 = new System.Windows.Forms.Label();
            this.rbMethod = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.cbPromoteTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWithDialog.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbClass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPicker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbRegion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trvPrefixes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPrefix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbOnce.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseSuffix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRegionName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbConstantName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinMaxLength.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbMethod.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbPromoteTypes.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            this.label2.Location = new System.Drawing.Point(16, 35);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(296, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "Base Name:";
            this.label5.Location = new System.Drawing.Point(16, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(296, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Maximum Length:";
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new System.Drawing.Point(8, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(312, 16);
            this.label7.TabIndex = 0;
            this.label7.Text = "Name:";
            this.rbAutomatic.Location = new System.Drawing.Point(16, 352);
            this.rbAutomatic.Name = "rbAutomatic";
            this.rbAutomatic.Properties.Caption = "All values in the current context (strings only)";
            this.rbAutomatic.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbAutomatic.Properties.RadioGroupIndex = 0;
            this.rbAutomatic.Size = new System.Drawing.Size(328, 18);
            this.rbAutomatic.TabIndex = 12;
            this.rbAutomatic.TabStop = false;
            this.rbWithDialog.EditValue = true;
            this.rbWithDialog.Location = new System.Drawing.Point(16, 384);
            this.rbWithDialog.Name = "rbWithDialog";
            this.rbWithDialog.Properties.Caption = "Only the values I choose";
            this.rbWithDialog.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbWithDialog.Properties.RadioGroupIndex = 0;
            this.rbWithDialog.Size = new System.Drawing.Size(328, 18);
            this.rbWithDialog.TabIndex = 13;
            this.rbClass.EditValue = true;
            this.rbClass.Location = new System.Drawing.Point(16, 160);
            this.rbClass.Name = "rbClass";
            this.rbClass.Properties.Caption = "At the top of the current type";
            this.rbClass.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbClass.Properties.RadioGroupIndex = 1;
            this.rbClass.Size = new System.Drawing.Size(328, 18);
            this.rbClass.TabIndex = 5;
            this.rbAbove.Location = new System.Drawing.Point(16, 192);
            this.rbAbove.Name = "rbAbove";
            this.rbAbove.Properties.Caption = "Above the first use";
            this.rbAbove.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbAbove.Properties.RadioGroupIndex = 1;
            this.rbAbove.Size = new System.Drawing.Size(328, 18);
            this.rbAbove.TabIndex = 6;
            this.rbAbove.TabStop = false;
            this.rbPicker.Location = new System.Drawing.Point(16, 224);
            this.rbPicker.Name = "rbPicker";
            this.rbPicker.Properties.Caption = "At the location I choose with the target picker";
            this.rbPicker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPicker.Properties.RadioGroupIndex = 1;
            this.rbPicker.Size = new System.Drawing.Size(328, 18);
            this.rbPicker.TabIndex = 8;
            this.rbPicker.TabStop = false;
            this.rbRegion.Location = new System.Drawing.Point(16, 256);
            this.rbRegion.Name = "rbRegion";
            this.rbRegion.Properties.Caption = "Inside of a region named ";
            this.rbRegion.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbRegion.Properties.RadioGroupIndex = 1;
            this.rbRegion.Size = new System.Drawing.Size(328, 18);
            this.rbRegion.TabIndex = 9;
            this.rbRegion.TabStop = false;
            this.rbRegion.CheckedChanged += new System.EventHandler(this.rbRegion_CheckedChanged);
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(312, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(224, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "Type Prefixes:";
            this.trvPrefixes.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] { this.colType, this.colPrefix });
            this.trvPrefixes.Location = new System.Drawing.Point(312, 32);
            this.trvPrefixes.Name = "trvPrefixes";
            this.trvPrefixes.OptionsBehavior.AutoChangeParent = false;
            this.trvPrefixes.OptionsBehavior.AutoNodeHeight = false;
            this.trvPrefixes.OptionsBehavior.AutoSelectAllInEditor = false;
            this.trvPrefixes.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.trvPrefixes.OptionsBehavior.Editable = false;
            this.trvPrefixes.OptionsBehavior.ExpandNodeOnDrag = false;
            this.trvPrefixes.OptionsBehavior.KeepSelectedOnClick = false;
            this.trvPrefixes.OptionsBehavior.MoveOnEdit = false;
            this.trvPrefixes.OptionsBehavior.ShowToolTips = false;
            this.trvPrefixes.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.trvPrefixes.OptionsView.ShowButtons = false;
            this.trvPrefixes.OptionsView.ShowFocusedFrame = false;
            this.trvPrefixes.OptionsView.ShowHorzLines = false;
            this.trvPrefixes.OptionsView.ShowIndicator = false;
            this.trvPrefixes.OptionsView.ShowRoot = false;
            this.trvPrefixes.Size = new System.Drawing.Size(208, 344);
            this.trvPrefixes.TabIndex = 14;
            this.trvPrefixes.VertScrollVisibility = DevExpress.ZenmeRix.Controls.XtraTreeList.ScrollVisibility.Always;
            this.trvPrefixes.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.trvPrefixes_FocusedNodeChanged);
            this.colType.Caption = "Type";
            this.colType.FieldName = "treeListColumn1";
            this.colType.Name = "colType";
            this.colType.Visible = true;
            this.colType.VisibleIndex = 0;
            this.colPrefix.Caption = "Prefix";
            this.colPrefix.FieldName = "treeListColumn1";
            this.colPrefix.Name = "colPrefix";
            this.colPrefix.Visible = true;
            this.colPrefix.VisibleIndex = 1;
            this.tbPrefix.EditValue = "";
            this.tbPrefix.Location = new System.Drawing.Point(312, 448);
            this.tbPrefix.Name = "tbPrefix";
            this.tbPrefix.Size = new System.Drawing.Size(208, 20);
            this.tbPrefix.TabIndex = 16;
            this.tbPrefix.EditValueChanged += new System.EventHandler(this.tbPrefix_EditValueChanged);
            this.rbOnce.Location = new System.Drawing.Point(16, 320);
            this.rbOnce.Name = "rbOnce";
            this.rbOnce.Properties.Caption = "Just the current value";
            this.rbOnce.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbOnce.Properties.RadioGroupIndex = 0;
            this.rbOnce.Size = new System.Drawing.Size(328, 18);
            this.rbOnce.TabIndex = 11;
            this.rbOnce.TabStop = false;
            this.ceUseSuffix.EditValue = true;
            this.ceUseSuffix.Location = new System.Drawing.Point(136, 96);
            this.ceUseSuffix.Name = "ceUseSuffix";
            this.ceUseSuffix.Properties.Caption = "Insert digit values as suffix";
            this.ceUseSuffix.Size = new System.Drawing.Size(224, 18);
            this.ceUseSuffix.TabIndex = 4;
            this.tbRegionName.EditValue = "private constants...";
            this.tbRegionName.Location = new System.Drawing.Point(184, 256);
            this.tbRegionName.Name = "tbRegionName";
            this.tbRegionName.Size = new System.Drawing.Size(112, 20);
            this.tbRegionName.TabIndex = 10;
            this.tbConstantName.EditValue = "Constant";
            this.tbConstantName.Location = new System.Drawing.Point(136, 32);
            this.tbConstantName.Name = "tbConstantName";
            this.tbConstantName.Size = new System.Drawing.Size(120, 20);
            this.tbConstantName.TabIndex = 1;
            this.label8.Location = new System.Drawing.Point(16, 96);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(280, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Prefixes:";
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label9.Location = new System.Drawing.Point(8, 136);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(336, 16);
            this.label9.TabIndex = 0;
            this.label9.Text = "Insert new constants:";
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label3.Location = new System.Drawing.Point(8, 296);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(336, 16);
            this.label3.TabIndex = 0;
            this.label3.Text = "Replace:";
            this.spinMaxLength.EditValue = new decimal(new int[] { INT_DefaultMaxConstantNameLength, 0, 0, 0 });
            this.spinMaxLength.Location = new System.Drawing.Point(136, 64);
            this.spinMaxLength.Name = "spinMaxLength";
            this.spinMaxLength.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] { new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton() });
            this.spinMaxLength.Properties.Mask.EditMask = "n0";
            this.spinMaxLength.Size = new System.Drawing.Size(120, 20);
            this.spinMaxLength.TabIndex = 3;
            this.label6.Location = new System.Drawing.Point(312, 416);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(240, 16);
            this.label6.TabIndex = 0;
            this.label6.Text = "Change/remove prefix:";
            this.rbMethod.Location = new System.Drawing.Point(16, 224);
            this.rbMethod.Name = "rbMethod";
            this.rbMethod.Properties.Caption = "Inside current method";
            this.rbMethod.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbMethod.Properties.RadioGroupIndex = 1;
            this.rbMethod.Size = new System.Drawing.Size(328, 18);
            this.rbMethod.TabIndex = 7;
            this.rbMethod.TabStop = false;
            this.rbMethod.Visible = false;
            this.cbPromoteTypes.EditValue = true;
            this.cbPromoteTypes.Location = new System.Drawing.Point(312, 384);
            this.cbPromoteTypes.Name = "cbPromoteTypes";
            this.cbPromoteTypes.Properties.Caption = "Promote to System.Int32";
            this.cbPromoteTypes.Size = new System.Drawing.Size(240, 18);
            this.cbPromoteTypes.TabIndex = 15;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.cbPromoteTypes);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.spinMaxLength);
            this.Controls.Add(this.tbConstantName);
            this.Controls.Add(this.tbRegionName);
            this.Controls.Add(this.tbPrefix);
            this.Controls.Add(this.trvPrefixes);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rbRegion);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ceUseSuffix);
            this.Controls.Add(this.rbOnce);
            this.Controls.Add(this.rbPicker);
            this.Controls.Add(this.rbAbove);
            this.Controls.Add(this.rbClass);
            this.Controls.Add(this.rbWithDialog);
            this.Controls.Add(this.rbAutomatic);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.rbMethod);
            this.Name = "OptIntroduceConstant";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptIntroduceConstant_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptIntroduceConstant_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptIntroduceConstant_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAutomatic.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWithDialog.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbClass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbAbove.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPicker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbRegion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trvPrefixes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPrefix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbOnce.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceUseSuffix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRegionName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbConstantName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinMaxLength.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbMethod.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbPromoteTypes.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            // Refreshes the controls when the stored options change while the page is open.
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        /// <summary>
        /// Rebuilds the tree from the options. Clearing first keeps repeated loads from piling up
        /// rows, and the unbound-load bracket batches the appends. Each row's values follow the
        /// column order, type then prefix.
        /// </summary>
        private void AddTypePrefixes(IntroduceConstantOptions options)
        {
            trvPrefixes.BeginUnboundLoad();
            trvPrefixes.ClearNodes();
            string strType;
            string strPrefix;
            for (int i = 0; i < options.TypePrefixCount; i++)
            {
                strType = string.Empty;
                strPrefix = string.Empty;
                options.GetTypePrefix(i, out strType, out strPrefix);
                trvPrefixes.AppendNode(new object[] { strType, strPrefix }, null);
            }
            trvPrefixes.EndUnboundLoad();
        }
        /// <summary>
        /// Resets the prefixes to their defaults first, so the tree's rows only overwrite entries;
        /// with no rows the options keep the defaults.
        /// </summary>
        private void GetTypePrefixes(IntroduceConstantOptions options)
        {
            if (options == null)
                throw new System.ArgumentNullException("options");
            options.ResetTypePrefixesToDefaults();
            if (!trvPrefixes.HasChildren) return;
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode nd;
            string strType;
            string strPrefix;
            for (int i = 0; i < trvPrefixes.Nodes.Count; i++)
            {
                nd = trvPrefixes.Nodes[i];
                // Cell values are cast to string, so a null cell passes through as null and any
                // other type throws.
                strType = (string)nd.GetValue(colType);
                strPrefix = (string)nd.GetValue(colPrefix);
                options.SetTypePrefix(strType, strPrefix);
            }
        }
        /// <summary>
        /// Setting rbRegion.Checked raises rbRegion_CheckedChanged, which enables or disables
        /// tbRegionName to match the loaded position.
        /// </summary>
        private void TransferOptionsToUI(IntroduceConstantOptions options)
        {
            if (options == null)
                throw new System.ArgumentNullException("options");
            tbConstantName.Text = options.DefaultConstantName;
            // The int setting converts implicitly to the spin editor's decimal Value.
            this.spinMaxLength.Value = options.MaxConstantNameLength;
            rbAutomatic.Checked = options.ReplaceAutomatic;
            rbWithDialog.Checked = options.ReplaceWithDialog;
            rbOnce.Checked = options.ReplaceOnce;
            ceUseSuffix.Checked = options.UseSuffix;
            rbClass.Checked = options.PositionClass;
            rbAbove.Checked = options.PositionAbove;
            rbPicker.Checked = options.PositionPicker;
            rbRegion.Checked = options.PositionRegion;
            rbMethod.Checked = options.PositionMethod;
            cbPromoteTypes.Checked = options.PromoteTypes;
            tbRegionName.Text = options.PosRegionName;
            AddTypePrefixes(options);
        }
        /// <summary>
        /// Starts from a new options instance, so any setting not copied here keeps whatever the
        /// constructor gives it rather than the stored value.
        /// </summary>
        private IntroduceConstantOptions GetOptionsFromUI()
        {
            IntroduceConstantOptions options = new IntroduceConstantOptions();
            options.DefaultConstantName = tbConstantName.Text;
            options.ReplaceOnce = rbOnce.Checked;
            options.ReplaceAutomatic = rbAutomatic.Checked;
            options.ReplaceWithDialog = rbWithDialog.Checked;
            options.UseSuffix = ceUseSuffix.Checked;
            options.PositionClass = rbClass.Checked;
            options.PositionAbove = rbAbove.Checked;
            options.PositionPicker = rbPicker.Checked;
            options.PositionRegion = rbRegion.Checked;
            options.PositionMethod = rbMethod.Checked;
            options.PosRegionName = tbRegionName.Text;
            options.PromoteTypes = cbPromoteTypes.Checked;
            options.MaxConstantNameLength = this.GetMaxNameLengthFromUI();
            // type prefixes
            GetTypePrefixes(options);
            return options;
        }
        /// <summary>
        /// Casting the decimal to int drops any fraction (12.7 gives 12), and a value beyond the
        /// int range throws OverflowException, which is caught so the default of 48 is returned
        /// instead.
        /// </summary>
        private int GetMaxNameLengthFromUI()
        {
            try
            {
                return (int)this.spinMaxLength.Value;
            }
            catch 
            {
                return INT_DefaultMaxConstantNameLength;
            }
        }
        /// <summary>
        /// Rejects null storage before handing it to IntroduceConstantOptions.LoadFrom.
        /// </summary>
        private static IntroduceConstantOptions LoadOptions(DevExpress.CodeRush.Core.DecoupledStorage storage)
        {
            if (storage == null)
                throw new System.ArgumentNullException("storage");
            return IntroduceConstantOptions.LoadFrom(storage);
        }
        public static IntroduceConstantOptions LoadOptions()
        {
            using (DevExpress.CodeRush.Core.DecoupledStorage storage = Storage)
            {
                return LoadOptions(storage);
            }
        }
        /// <summary>
        /// Typing in tbPrefix writes straight into the focused row's prefix cell; with no focused
        /// row the text is not stored anywhere.
        /// </summary>
        private void tbPrefix_EditValueChanged(object sender, System.EventArgs e)
        {
            DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode node = trvPrefixes.FocusedNode;
            if (node == null) return;
            node.SetValue(colPrefix, tbPrefix.Text);
        }
        private void OptIntroduceConstant_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            TransferOptionsToUI(LoadOptions(ea.Storage));
        }
        private void OptIntroduceConstant_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea)
        {
            // The options are read from the controls at commit time, so edits made to the tree
            // through tbPrefix are included.
            GetOptionsFromUI().Save(ea.Storage);
        }
        private void OptIntroduceConstant_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea)
        {
            // Clears the tree and the prefix box before reloading, so no stale prefix text is left
            // showing for a row that no longer exists.
            trvPrefixes.ClearNodes();
            this.tbPrefix.Text = string.Empty;
            TransferOptionsToUI(IntroduceConstantOptions.Default);
        }
        /// <summary>
        /// Measures the drawn bounds of text inside rect. Empty text returns a zero-size rectangle
        /// at rect's origin without measuring. The format is copied before it is given the
        /// measurable range, so the caller's StringFormat is left unchanged.
        /// </summary>
        private RectangleF StringRectF(Graphics grfx, string text, Font font, Rectangle rect, StringFormat format)
        {
            RectangleF rectF = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            if (text == string.Empty)
            {
                rectF.Width = 0;
                rectF.Height = 0;
                return rectF;
            }
            // Get the string's bounding region.
            CharacterRange[] new_char_ranges = { new CharacterRange(0, text.Length) };
            StringFormat string_format = new StringFormat(format);
            string_format.SetMeasurableCharacterRanges(new_char_ranges);
            Region[] string_regions = new Region[1];
            string_regions = grfx.MeasureCharacterRanges(text, font, rectF, string_format);
            return string_regions[0].GetBounds(grfx);
        }
        /// <summary>
        /// Draws the text, then moves rect past its measured width so the next call draws to the
        /// right of it. For rect X=10, Width=100 and a measured width of 37.2, i becomes 38,
        /// leaving X=48 and Width=62.
        /// </summary>
        private void DrawSubText(DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
        {
            // Do not display empty strings.
            if (text == string.Empty) return;
            e.Graphics.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
            RectangleF rectF = StringRectF(e.Graphics, text, font, rect, e.Appearance.GetStringFormat());
            int i;
            i = (int)System.Math.Ceiling(rectF.Width);
            rect.X = rect.X + i;
            rect.Width = rect.Width - i;
        }
        /// <summary>
        /// Insets the cell by one pixel at top and bottom, and sets Handled so the tree skips its
        /// own drawing of the cell.
        /// </summary>
        private void DrawText(DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            Rectangle rect =
                new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);
            DrawSubText(e, e.CellText, e.Appearance.GetFont(), SystemBrushes.WindowText, ref rect);
            e.Handled = true;
        }
        /// <summary>
        /// Alpha 80 of 255 tints the rectangle while the content below stays visible; the brush is
        /// disposed after the fill.
        /// </summary>
        private void DrawOverlayTransparentRect(Graphics graphics, Color color, Rectangle rect)
        {
            Brush brush;
            using (brush = new SolidBrush(Color.FromArgb(80, color)))
                graphics.FillRectangle(brush, rect);
        }
        /// <summary>
        /// Shows the newly focused row's prefix in tbPrefix, and clears the box when focus leaves
        /// every row.
        /// </summary>
        private void trvPrefixes_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            if (e.Node == null)
            {
                this.tbPrefix.Text = string.Empty;
                return;
            }
            this.tbPrefix.Text = (string)e.Node.GetValue(colPrefix);
        }

        /// <summary>
        /// The region name can be edited only while the region position is selected.
        /// </summary>
        private void rbRegion_CheckedChanged(object sender, System.EventArgs e)
        {
            this.tbRegionName.Enabled = rbRegion.Checked;
        }
    }
}
