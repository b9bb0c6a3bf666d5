namespace CR_DebuggerVisualizer.Options 
{
    partial class OptDebuggerVisualizer 
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceBoldBooleanExpression;
        private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgNodeMap;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlExpressionVisualizerOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlDebuggerVisualizerOptions;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowExpressionValues;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowBooleanConditionIcons;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowLoopCounters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceAnimateLineTransformations;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowHistoricalValues;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowRecurrentCallCounters;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceFadeOutOtherCodePaths;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowValuesWhenThereIsRoom;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowValuesOnDemand;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit ceShowValuesAlways;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl clbDisabledLanguages;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;

        protected override void Dispose(bool disposing) 
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() 
        {
            this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceBoldBooleanExpression = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rgNodeMap = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
            this.pnlDebuggerVisualizerOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.ceFadeOutOtherCodePaths = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowRecurrentCallCounters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.pnlExpressionVisualizerOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.ceShowValuesWhenThereIsRoom = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowValuesOnDemand = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceAnimateLineTransformations = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowValuesAlways = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowHistoricalValues = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.ceShowExpressionValues = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowLoopCounters = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ceShowBooleanConditionIcons = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.clbDisabledLanguages = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckedListBoxControl();
            this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceBoldBooleanExpression.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgNodeMap.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDebuggerVisualizerOptions)).BeginInit();
            this.pnlDebuggerVisualizerOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceFadeOutOtherCodePaths.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowRecurrentCallCounters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlExpressionVisualizerOptions)).BeginInit();
            this.pnlExpressionVisualizerOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesWhenThereIsRoom.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesOnDemand.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceAnimateLineTransformations.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesAlways.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowHistoricalValues.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowExpressionValues.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowLoopCounters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowBooleanConditionIcons.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clbDisabledLanguages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(2, 2);
            this.chkEnabled.Margin = new System.Windows.Forms.Padding(2);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(66, 19);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // ceBoldBooleanExpression
            // 
            this.ceBoldBooleanExpression.Location = new System.Drawing.Point(5, 140);
            this.ceBoldBooleanExpression.Name = "ceBoldBooleanExpression";
            this.ceBoldBooleanExpression.Properties.Caption = "Highlight child boolean expressions that determine their parent\'s value";
            this.ceBoldBooleanExpression.Size = new System.Drawing.Size(372, 19);
            this.ceBoldBooleanExpression.TabIndex = 0;
            // 
            // rgNodeMap
            // 
            this.rgNodeMap.Location = new System.Drawing.Point(2, 180);
            this.rgNodeMap.Name = "rgNodeMap";
            this.rgNodeMap.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.rgNodeMap.Properties.Appearance.Options.UseBackColor = true;
            this.rgNodeMap.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgNodeMap.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Always"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Only for wrapped expressions"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(null, "Never")});
            this.rgNodeMap.Size = new System.Drawing.Size(381, 61);
            this.rgNodeMap.TabIndex = 2;
            // 
            // pnlDebuggerVisualizerOptions
            // 
            this.pnlDebuggerVisualizerOptions.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.ceFadeOutOtherCodePaths);
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.ceShowRecurrentCallCounters);
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.pnlExpressionVisualizerOptions);
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.ceShowExpressionValues);
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.ceShowLoopCounters);
            this.pnlDebuggerVisualizerOptions.Controls.Add(this.ceShowBooleanConditionIcons);
            this.pnlDebuggerVisualizerOptions.Location = new System.Drawing.Point(9, 22);
            this.pnlDebuggerVisualizerOptions.Name = "pnlDebuggerVisualizerOptions";
            this.pnlDebuggerVisualizerOptions.Size = new System.Drawing.Size(496, 452);
            this.pnlDebuggerVisualizerOptions.TabIndex = 1;
            // 
            // ceFadeOutOtherCodePaths
            // 
            this.ceFadeOutOtherCodePaths.Location = new System.Drawing.Point(5, 327);
            this.ceFadeOutOtherCodePaths.Name = "ceFadeOutOtherCodePaths";
            this.ceFadeOutOtherCodePaths.Properties.Caption = "De-emphasize code outside the current execution path";
            this.ceFadeOutOtherCodePaths.Size = new System.Drawing.Size(398, 19);
            this.ceFadeOutOtherCodePaths.TabIndex = 6;
            // 
            // ceShowRecurrentCallCounters
            // 
            this.ceShowRecurrentCallCounters.Location = new System.Drawing.Point(5, 30);
            this.ceShowRecurrentCallCounters.Name = "ceShowRecurrentCallCounters";
            this.ceShowRecurrentCallCounters.Properties.Caption = "Show recursive call counters";
            this.ceShowRecurrentCallCounters.Size = new System.Drawing.Size(280, 19);
            this.ceShowRecurrentCallCounters.TabIndex = 5;
            // 
            // pnlExpressionVisualizerOptions
            // 
            this.pnlExpressionVisualizerOptions.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlExpressionVisualizerOptions.Controls.Add(this.labelControl2);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceShowValuesWhenThereIsRoom);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceShowValuesOnDemand);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceAnimateLineTransformations);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceShowValuesAlways);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceShowHistoricalValues);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.labelControl1);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.rgNodeMap);
            this.pnlExpressionVisualizerOptions.Controls.Add(this.ceBoldBooleanExpression);
            this.pnlExpressionVisualizerOptions.Location = new System.Drawing.Point(15, 77);
            this.pnlExpressionVisualizerOptions.Name = "pnlExpressionVisualizerOptions";
            this.pnlExpressionVisualizerOptions.Size = new System.Drawing.Size(563, 239);
            this.pnlExpressionVisualizerOptions.TabIndex = 3;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(8, 120);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(99, 13);
            this.labelControl2.TabIndex = 9;
            this.labelControl2.Text = "Expression Explorer:";
            // 
            // ceShowValuesWhenThereIsRoom
            // 
            this.ceShowValuesWhenThereIsRoom.Location = new System.Drawing.Point(5, 23);
            this.ceShowValuesWhenThereIsRoom.Name = "ceShowValuesWhenThereIsRoom";
            this.ceShowValuesWhenThereIsRoom.Properties.Caption = "Only when room is available (hold Ctrl key down to reveal expression previews)";
            this.ceShowValuesWhenThereIsRoom.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.ceShowValuesWhenThereIsRoom.Size = new System.Drawing.Size(439, 19);
            this.ceShowValuesWhenThereIsRoom.TabIndex = 7;
            this.ceShowValuesWhenThereIsRoom.CheckedChanged += new System.EventHandler(this.ceShowValuesWhenThereIsRoom_CheckedChanged);
            // 
            // ceShowValuesOnDemand
            // 
            this.ceShowValuesOnDemand.Location = new System.Drawing.Point(5, 41);
            this.ceShowValuesOnDemand.Name = "ceShowValuesOnDemand";
            this.ceShowValuesOnDemand.Properties.Caption = "Only on demand (hold Ctrl key down to reveal expression previews)";
            this.ceShowValuesOnDemand.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.ceShowValuesOnDemand.Size = new System.Drawing.Size(439, 19);
            this.ceShowValuesOnDemand.TabIndex = 6;
            this.ceShowValuesOnDemand.CheckedChanged += new System.EventHandler(this.ceShowValuesOnDemand_CheckedChanged);
            // 
            // ceAnimateLineTransformations
            // 
            this.ceAnimateLineTransformations.Location = new System.Drawing.Point(6, 92);
            this.ceAnimateLineTransformations.Name = "ceAnimateLineTransformations";
            this.ceAnimateLineTransformations.Properties.Caption = "Smoothly change line height when expanding/collapsing expression previews";
            this.ceAnimateLineTransformations.Size = new System.Drawing.Size(427, 19);
            this.ceAnimateLineTransformations.TabIndex = 4;
            // 
            // ceShowValuesAlways
            // 
            this.ceShowValuesAlways.Location = new System.Drawing.Point(5, 5);
            this.ceShowValuesAlways.Name = "ceShowValuesAlways";
            this.ceShowValuesAlways.Properties.Caption = "Always (some lines heights may expand to make room for previews when needed)";
            this.ceShowValuesAlways.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.ceShowValuesAlways.Size = new System.Drawing.Size(439, 19);
            this.ceShowValuesAlways.TabIndex = 5;
            this.ceShowValuesAlways.CheckedChanged += new System.EventHandler(this.ceShowValuesAlways_CheckedChanged);
            // 
            // ceShowHistoricalValues
            // 
            this.ceShowHistoricalValues.Location = new System.Drawing.Point(6, 67);
            this.ceShowHistoricalValues.Name = "ceShowHistoricalValues";
            this.ceShowHistoricalValues.Properties.Caption = "Show historical values";
            this.ceShowHistoricalValues.Size = new System.Drawing.Size(427, 19);
            this.ceShowHistoricalValues.TabIndex = 3;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(8, 165);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(135, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Show expression node map:";
            // 
            // ceShowExpressionValues
            // 
            this.ceShowExpressionValues.Location = new System.Drawing.Point(5, 55);
            this.ceShowExpressionValues.Name = "ceShowExpressionValues";
            this.ceShowExpressionValues.Properties.Caption = "Show values of variables and expressions";
            this.ceShowExpressionValues.Size = new System.Drawing.Size(280, 19);
            this.ceShowExpressionValues.TabIndex = 2;
            this.ceShowExpressionValues.CheckedChanged += new System.EventHandler(this.ceShowExpressionValues_CheckedChanged);
            // 
            // ceShowLoopCounters
            // 
            this.ceShowLoopCounters.Location = new System.Drawing.Point(5, 430);
            this.ceShowLoopCounters.Name = "ceShowLoopCounters";
            this.ceShowLoopCounters.Properties.Caption = "Show loop counters (beta)";
            this.ceShowLoopCounters.Size = new System.Drawing.Size(280, 19);
            this.ceShowLoopCounters.TabIndex = 0;
            this.ceShowLoopCounters.Visible = false;
            // 
            // ceShowBooleanConditionIcons
            // 
            this.ceShowBooleanConditionIcons.Location = new System.Drawing.Point(5, 5);
            this.ceShowBooleanConditionIcons.Name = "ceShowBooleanConditionIcons";
            this.ceShowBooleanConditionIcons.Properties.Caption = "Show icons for boolean conditions";
            this.ceShowBooleanConditionIcons.Size = new System.Drawing.Size(280, 19);
            this.ceShowBooleanConditionIcons.TabIndex = 1;
            // 
            // clbDisabledLanguages
            // 
            this.clbDisabledLanguages.Location = new System.Drawing.Point(525, 22);
            this.clbDisabledLanguages.Name = "clbDisabledLanguages";
            this.clbDisabledLanguages.Size = new System.Drawing.Size(169, 163);
            this.clbDisabledLanguages.TabIndex = 2;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(525, 5);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(96, 13);
            this.labelControl3.TabIndex = 10;
            this.labelControl3.Text = "Disabled languages:";
            // 
            // OptDebuggerVisualizer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.clbDisabledLanguages);
            this.Controls.Add(this.pnlDebuggerVisualizerOptions);
            this.Controls.Add(this.chkEnabled);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "OptDebuggerVisualizer";
            this.Size = new System.Drawing.Size(801, 487);
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptDebuggerVisualizer_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptDebuggerVisualizer_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptDebuggerVisualizer_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceBoldBooleanExpression.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgNodeMap.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDebuggerVisualizerOptions)).EndInit();
            this.pnlDebuggerVisualizerOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ceFadeOutOtherCodePaths.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowRecurrentCallCounters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlExpressionVisualizerOptions)).EndInit();
            this.pnlExpressionVisualizerOptions.ResumeLayout(false);
            this.pnlExpressionVisualizerOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesWhenThereIsRoom.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesOnDemand.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceAnimateLineTransformations.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowValuesAlways.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowHistoricalValues.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowExpressionValues.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowLoopCounters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowBooleanConditionIcons.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clbDisabledLanguages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
