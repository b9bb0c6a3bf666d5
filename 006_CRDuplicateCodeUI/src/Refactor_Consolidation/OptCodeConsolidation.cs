/*
 * Options page for how duplicate code is consolidated, filed under the CodeRush options category
 * returned by GetCategory. Settings are read from a DecoupledStorage into a ConsolidationOptions,
 * and its EngineOptions are copied into the checkboxes, spin editors and radio buttons when the
 * page is prepared or its options change. On commit the controls are copied back into
 * ConsolidationOptions.Default, which is then saved to the storage the event supplies. Restoring
 * defaults copies that same default object into the controls. After every load, UpdateUI enables
 * each spin editor only while its limit checkbox is checked.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.Core;
using System;

namespace Refactor_Consolidation {
    [UserLevel(UserLevel.NewUser)]
    public class OptCodeConsolidation: OptionsPage {
        /// <summary>
        /// Each limit checkbox pairs with the spin editor beside it, and the spin editor is enabled
        /// only while the checkbox is checked.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLimitNumberOfParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seLimitNumberOfParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit seLimitNumberOfTypeParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkLimitNumberOfTypeParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIntroduceParameterObject;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
        /// <summary>
        /// The rb fields are CheckEdits styled as radio buttons; RadioGroupIndex 0, 1 and 2 make
        /// three exclusive pairs, and only one button of each pair is read when saving.
        /// </summary>
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbTypeDeclaration;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbMethodDeclaration;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPassDependenciesAsParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbCreateVirtualMembers;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbPassReferencesAsParameters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbWrapReferencesIntoLambdas;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl5;
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Category and page name together locate this page's storage and build FullPath.
        /// </summary>
        public static string GetCategory() {
            return @"Editor\Code Analysis";
        }

        public static string GetPageName() {
            return "Code Consolidation";
        }

        private global::System.ComponentModel.IContainer components;

        public OptCodeConsolidation() {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base page
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing)
                if(this.components != null)
                    this.components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fresh ConsolidationOptions, fills it from the given storage and shows its
        /// engine settings in the controls.
        /// </summary>
        private void Reload(DecoupledStorage storage) {
            ConsolidationOptions options = new ConsolidationOptions();
            options.Load(storage);
            TransferSettingsToControls(options.EngineOptions);
        }

        /// <summary>
        /// Keeps the page in step when its stored options change while it is open.
        /// </summary>
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
            this.Reload(ea.Storage);
        }

        /// <summary>
        /// Designer layout. The spin editors start at 6 and 3 with a maximum of 999 and
        /// whole-number input, and Reload overwrites these values. The parameter object checkbox is
        /// hidden but is still loaded and saved. Both limit checkboxes are wired to the same
        /// CheckedChanged handler.
        /// </summary>
        private void InitializeComponent() {
            this.chkLimitNumberOfParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.seLimitNumberOfParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.seLimitNumberOfTypeParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.chkLimitNumberOfTypeParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.chkIntroduceParameterObject = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbTypeDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbMethodDeclaration = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.rbPassDependenciesAsParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbCreateVirtualMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbPassReferencesAsParameters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbWrapReferencesIntoLambdas = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl5 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitNumberOfParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLimitNumberOfParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLimitNumberOfTypeParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitNumberOfTypeParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIntroduceParameterObject.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbTypeDeclaration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbMethodDeclaration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPassDependenciesAsParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCreateVirtualMembers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPassReferencesAsParameters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWrapReferencesIntoLambdas.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            //
            // chkLimitNumberOfParameters
            //
            this.chkLimitNumberOfParameters.Location = new System.Drawing.Point(2, 2);
            this.chkLimitNumberOfParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.chkLimitNumberOfParameters.Name = "chkLimitNumberOfParameters";
            this.chkLimitNumberOfParameters.Properties.Caption = "Limit the number of introduced parameters in the consolidated declaration to:";
            this.chkLimitNumberOfParameters.Size = new System.Drawing.Size(439, 18);
            this.chkLimitNumberOfParameters.TabIndex = 0;
            this.chkLimitNumberOfParameters.CheckedChanged += new System.EventHandler(this.chkLimitNumberOfParameters_CheckedChanged);
            //
            // seLimitNumberOfParameters
            //
            this.seLimitNumberOfParameters.EditValue = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.seLimitNumberOfParameters.Location = new System.Drawing.Point(426, 2);
            this.seLimitNumberOfParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.seLimitNumberOfParameters.Name = "seLimitNumberOfParameters";
            this.seLimitNumberOfParameters.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seLimitNumberOfParameters.Properties.IsFloatValue = false;
            this.seLimitNumberOfParameters.Properties.Mask.EditMask = "N00";
            this.seLimitNumberOfParameters.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.seLimitNumberOfParameters.Size = new System.Drawing.Size(99, 20);
            this.seLimitNumberOfParameters.TabIndex = 1;
            //
            // labelControl1
            //
            this.labelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl1.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.labelControl1.Location = new System.Drawing.Point(19, 21);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(383, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "If the number of parameters is exceeded, the Consolidation will not be availabl" +
                "e";
            //
            // labelControl2
            //
            this.labelControl2.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.labelControl2.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.labelControl2.Location = new System.Drawing.Point(19, 62);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(408, 13);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = "If the number of type parameters is exceeded, the Consolidation will not be avai" +
                "lable";
            //
            // seLimitNumberOfTypeParameters
            //
            this.seLimitNumberOfTypeParameters.EditValue = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.seLimitNumberOfTypeParameters.Location = new System.Drawing.Point(426, 43);
            this.seLimitNumberOfTypeParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.seLimitNumberOfTypeParameters.Name = "seLimitNumberOfTypeParameters";
            this.seLimitNumberOfTypeParameters.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seLimitNumberOfTypeParameters.Properties.IsFloatValue = false;
            this.seLimitNumberOfTypeParameters.Properties.Mask.EditMask = "N00";
            this.seLimitNumberOfTypeParameters.Properties.MaxValue = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.seLimitNumberOfTypeParameters.Size = new System.Drawing.Size(99, 20);
            this.seLimitNumberOfTypeParameters.TabIndex = 4;
            //
            // chkLimitNumberOfTypeParameters
            //
            this.chkLimitNumberOfTypeParameters.Location = new System.Drawing.Point(2, 43);
            this.chkLimitNumberOfTypeParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.chkLimitNumberOfTypeParameters.Name = "chkLimitNumberOfTypeParameters";
            this.chkLimitNumberOfTypeParameters.Properties.Caption = "Limit the number of introduced type parameters in the consolidated declaration" +
                " to:";
            this.chkLimitNumberOfTypeParameters.Size = new System.Drawing.Size(439, 19);
            this.chkLimitNumberOfTypeParameters.TabIndex = 3;
            this.chkLimitNumberOfTypeParameters.CheckedChanged += new System.EventHandler(this.chkLimitNumberOfParameters_CheckedChanged);
            //
            // chkIntroduceParameterObject
            //
            this.chkIntroduceParameterObject.Location = new System.Drawing.Point(4, 446);
            this.chkIntroduceParameterObject.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.chkIntroduceParameterObject.Name = "chkIntroduceParameterObject";
            this.chkIntroduceParameterObject.Properties.Caption = "Introduce a single Parameters Object for introduced parameters";
            this.chkIntroduceParameterObject.Size = new System.Drawing.Size(439, 19);
            this.chkIntroduceParameterObject.TabIndex = 2;
            this.chkIntroduceParameterObject.Visible = false;
            //
            // labelControl3
            //
            this.labelControl3.Location = new System.Drawing.Point(5, 87);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(188, 13);
            this.labelControl3.TabIndex = 7;
            this.labelControl3.Text = "Move introduced type parameters into:";
            //
            // rbTypeDeclaration
            //
            this.rbTypeDeclaration.Location = new System.Drawing.Point(17, 107);
            this.rbTypeDeclaration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbTypeDeclaration.Name = "rbTypeDeclaration";
            this.rbTypeDeclaration.Properties.Caption = "Type declaration";
            this.rbTypeDeclaration.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbTypeDeclaration.Properties.RadioGroupIndex = 0;
            this.rbTypeDeclaration.Size = new System.Drawing.Size(361, 19);
            this.rbTypeDeclaration.TabIndex = 5;
            this.rbTypeDeclaration.TabStop = false;
            //
            // rbMethodDeclaration
            //
            this.rbMethodDeclaration.EditValue = true;
            this.rbMethodDeclaration.Location = new System.Drawing.Point(17, 126);
            this.rbMethodDeclaration.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbMethodDeclaration.Name = "rbMethodDeclaration";
            this.rbMethodDeclaration.Properties.Caption = "Method declaration";
            this.rbMethodDeclaration.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbMethodDeclaration.Properties.RadioGroupIndex = 0;
            this.rbMethodDeclaration.Size = new System.Drawing.Size(360, 19);
            this.rbMethodDeclaration.TabIndex = 6;
            //
            // labelControl4
            //
            this.labelControl4.Location = new System.Drawing.Point(5, 153);
            this.labelControl4.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(457, 13);
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "When referenced members with the same signature can be consolidated into an ances" +
                "tor class:";
            //
            // rbPassDependenciesAsParameters
            //
            this.rbPassDependenciesAsParameters.Location = new System.Drawing.Point(18, 189);
            this.rbPassDependenciesAsParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbPassDependenciesAsParameters.Name = "rbPassDependenciesAsParameters";
            this.rbPassDependenciesAsParameters.Properties.Caption = "Pass dependency members as parameters to the consolidated declaration";
            this.rbPassDependenciesAsParameters.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPassDependenciesAsParameters.Properties.RadioGroupIndex = 1;
            this.rbPassDependenciesAsParameters.Size = new System.Drawing.Size(437, 19);
            this.rbPassDependenciesAsParameters.TabIndex = 8;
            this.rbPassDependenciesAsParameters.TabStop = false;
            //
            // rbCreateVirtualMembers
            //
            this.rbCreateVirtualMembers.EditValue = true;
            this.rbCreateVirtualMembers.Location = new System.Drawing.Point(17, 170);
            this.rbCreateVirtualMembers.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbCreateVirtualMembers.Name = "rbCreateVirtualMembers";
            this.rbCreateVirtualMembers.Properties.Caption = "Create virtual or abstract members in the ancestor type";
            this.rbCreateVirtualMembers.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbCreateVirtualMembers.Properties.RadioGroupIndex = 1;
            this.rbCreateVirtualMembers.Size = new System.Drawing.Size(361, 19);
            this.rbCreateVirtualMembers.TabIndex = 7;
            //
            // rbPassReferencesAsParameters
            //
            this.rbPassReferencesAsParameters.EditValue = true;
            this.rbPassReferencesAsParameters.Location = new System.Drawing.Point(17, 252);
            this.rbPassReferencesAsParameters.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbPassReferencesAsParameters.Name = "rbPassReferencesAsParameters";
            this.rbPassReferencesAsParameters.Properties.Caption = "Pass member references as parameters to the consolidated declaration";
            this.rbPassReferencesAsParameters.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPassReferencesAsParameters.Properties.RadioGroupIndex = 2;
            this.rbPassReferencesAsParameters.Size = new System.Drawing.Size(437, 19);
            this.rbPassReferencesAsParameters.TabIndex = 10;
            //
            // rbWrapReferencesIntoLambdas
            //
            this.rbWrapReferencesIntoLambdas.Location = new System.Drawing.Point(17, 233);
            this.rbWrapReferencesIntoLambdas.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.rbWrapReferencesIntoLambdas.Name = "rbWrapReferencesIntoLambdas";
            this.rbWrapReferencesIntoLambdas.Properties.Caption = "Wrap member references into lambda expressions";
            this.rbWrapReferencesIntoLambdas.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbWrapReferencesIntoLambdas.Properties.RadioGroupIndex = 2;
            this.rbWrapReferencesIntoLambdas.Size = new System.Drawing.Size(361, 19);
            this.rbWrapReferencesIntoLambdas.TabIndex = 9;
            this.rbWrapReferencesIntoLambdas.TabStop = false;
            //
            // labelControl5
            //
            this.labelControl5.Location = new System.Drawing.Point(5, 216);
            this.labelControl5.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(269, 13);
            this.labelControl5.TabIndex = 13;
            this.labelControl5.Text = "When code differences promoted into parameters exist:";
            //
            // OptCodeConsolidation
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.rbPassReferencesAsParameters);
            this.Controls.Add(this.rbWrapReferencesIntoLambdas);
            this.Controls.Add(this.labelControl5);
            this.Controls.Add(this.rbPassDependenciesAsParameters);
            this.Controls.Add(this.rbCreateVirtualMembers);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.rbMethodDeclaration);
            this.Controls.Add(this.rbTypeDeclaration);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.chkIntroduceParameterObject);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.seLimitNumberOfTypeParameters);
            this.Controls.Add(this.chkLimitNumberOfTypeParameters);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.seLimitNumberOfParameters);
            this.Controls.Add(this.chkLimitNumberOfParameters);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "OptCodeConsolidation";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptCodeConsolidation_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptCodeConsolidation_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptCodeConsolidation_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitNumberOfParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLimitNumberOfParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.seLimitNumberOfTypeParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLimitNumberOfTypeParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkIntroduceParameterObject.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbTypeDeclaration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbMethodDeclaration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPassDependenciesAsParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbCreateVirtualMembers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPassReferencesAsParameters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbWrapReferencesIntoLambdas.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Looks up the storage by the same category and page name that the page itself reports.
        /// </summary>
        public static DecoupledStorage Storage {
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

        /// <summary>
        /// With the shown names this yields Editor\Code Analysis\Code Consolidation, the path Show
        /// passes to the Options command.
        /// </summary>
        public static string FullPath
        {
            get { return GetCategory() + @"\" + GetPageName(); }
        }

        public static void Show()
        {
            CodeRush.Command.Execute(@"Options", FullPath);
        }

        /// <summary>
        /// Each enum value checks exactly one button of its radio pair. UpdateUI runs last so the
        /// spin editors' enabled state matches the loaded checkbox values.
        /// </summary>
        void TransferSettingsToControls(DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions options) {
            chkLimitNumberOfParameters.Checked = options.LimitMaximumNumberOfIntroducedParameters;
            chkLimitNumberOfTypeParameters.Checked = options.LimitMaximumNumberOfIntroducedTypeParameters;
            seLimitNumberOfParameters.Value = options.MaximumNumberOfIntroducedParameters;
            seLimitNumberOfTypeParameters.Value = options.MaximumNumberOfIntroducedTypeParameters;
            chkIntroduceParameterObject.Checked = options.IntroduceParameterObjectForIntroducedParameters;
            rbMethodDeclaration.Checked = options.MoveIntroducedTypeParametersInto == MoveIntroducedTypeParametersInto.MethodDeclaration;
            rbTypeDeclaration.Checked = options.MoveIntroducedTypeParametersInto == MoveIntroducedTypeParametersInto.TypeDeclaration;
            rbCreateVirtualMembers.Checked = options.DependencyMembersConsolidation == DependencyMembersConsolidation.CreateVirtualOrAbstractMembers;
            rbPassDependenciesAsParameters.Checked = options.DependencyMembersConsolidation == DependencyMembersConsolidation.PassDependenciesAsParameters;
            rbWrapReferencesIntoLambdas.Checked = options.MemberReferencesConsolidation == MemberReferencesConsolidation.WrapReferencesIntoLambdaExpressions;
            rbPassReferencesAsParameters.Checked = options.MemberReferencesConsolidation == MemberReferencesConsolidation.PassReferencesAsParameters;
            UpdateUI();
        }
        /// <summary>
        /// Each radio pair is reduced to a single test. For example, if rbMethodDeclaration is
        /// unchecked, TypeDeclaration is saved whatever rbTypeDeclaration shows.
        /// </summary>
        void TransferControlsToSettings(DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions options) {
            options.LimitMaximumNumberOfIntroducedParameters = chkLimitNumberOfParameters.Checked;
            options.LimitMaximumNumberOfIntroducedTypeParameters = chkLimitNumberOfTypeParameters.Checked;
            // The spin editors accept only whole numbers up to 999, so the cast to int keeps the
            // value.
            options.MaximumNumberOfIntroducedParameters = (int)seLimitNumberOfParameters.Value;
            options.MaximumNumberOfIntroducedTypeParameters = (int)seLimitNumberOfTypeParameters.Value;
            options.IntroduceParameterObjectForIntroducedParameters = chkIntroduceParameterObject.Checked;
            options.MoveIntroducedTypeParametersInto = rbMethodDeclaration.Checked ? MoveIntroducedTypeParametersInto.MethodDeclaration : MoveIntroducedTypeParametersInto.TypeDeclaration;
            options.DependencyMembersConsolidation = rbCreateVirtualMembers.Checked ? DependencyMembersConsolidation.CreateVirtualOrAbstractMembers : DependencyMembersConsolidation.PassDependenciesAsParameters;
            options.MemberReferencesConsolidation = rbWrapReferencesIntoLambdas.Checked ? MemberReferencesConsolidation.WrapReferencesIntoLambdaExpressions : MemberReferencesConsolidation.PassReferencesAsParameters;
        }

        void OptCodeConsolidation_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Writes the controls into the EngineOptions of ConsolidationOptions.Default and saves
        /// that object to the storage the event provides.
        /// </summary>
        void OptCodeConsolidation_CommitChanges(object sender, CommitChangesEventArgs ea) {
            var options = ConsolidationOptions.Default;
            TransferControlsToSettings(options.EngineOptions);
            options.Save(ea.Storage);
        }

        /// <summary>
        /// Shows the default settings without saving them; they reach storage only on the next
        /// commit.
        /// </summary>
        void OptCodeConsolidation_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
            var options = ConsolidationOptions.Default;
            TransferSettingsToControls(options.EngineOptions);
        }

        /// <summary>
        /// Also handles chkLimitNumberOfTypeParameters, so a change to either checkbox refreshes
        /// both spin editors.
        /// </summary>
        void chkLimitNumberOfParameters_CheckedChanged(object sender, EventArgs e) {
            UpdateUI();
        }
        void UpdateUI() {
            this.seLimitNumberOfParameters.Enabled = chkLimitNumberOfParameters.Checked;
            this.seLimitNumberOfTypeParameters.Enabled = chkLimitNumberOfTypeParameters.Checked;
        }
    }
}
