namespace Refactor_SplitCallParameters
{
  partial class OptSplitCallParameters
  {
    /// <summary>
    /// 必要なデザイナー変数です。
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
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

    #region コンポーネント デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.cbAlignParam = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.cbAlignMethod = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.spinCount = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
      this.chkIndentFirst = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAlignParam.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAlignMethod.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIndentFirst.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      this.SuspendLayout();
      // 
      // cbAlignParam
      // 
      this.cbAlignParam.Location = new System.Drawing.Point(24, 89);
      this.cbAlignParam.Name = "cbAlignParam";
      this.cbAlignParam.Properties.Caption = "With first parameter/argument";
      this.cbAlignParam.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7)));
      this.cbAlignParam.Properties.RadioGroupIndex = 0;
      this.cbAlignParam.Size = new System.Drawing.Size(504, 18);
      this.cbAlignParam.TabIndex = 3;
      this.cbAlignParam.TabStop = false;
      this.cbAlignParam.CheckedChanged += new System.EventHandler(this.cbAlignParam_CheckedChanged);
      // 
      // cbAlignMethod
      // 
      this.cbAlignMethod.EditValue = true;
      this.cbAlignMethod.Location = new System.Drawing.Point(24, 32);
      this.cbAlignMethod.Name = "cbAlignMethod";
      this.cbAlignMethod.Properties.Caption = "With declaration +1 indent";
      this.cbAlignMethod.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(((((((((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style1 | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Default)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UserDefined)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style2)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style3)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style4)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style5)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style6)
                        | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Style7)));
      this.cbAlignMethod.Properties.RadioGroupIndex = 0;
      this.cbAlignMethod.Size = new System.Drawing.Size(504, 18);
      this.cbAlignMethod.TabIndex = 1;
      this.cbAlignMethod.CheckedChanged += new System.EventHandler(this.cbAlignMethod_CheckedChanged);
      // 
      // label1
      // 
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label1.Location = new System.Drawing.Point(8, 8);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(520, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Align subsequent parameters/arguments:";
      // 
      // label2
      // 
      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.label2.Location = new System.Drawing.Point(8, 121);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(480, 16);
      this.label2.TabIndex = 0;
      this.label2.Text = "Required number of parameters/arguments:";
      // 
      // spinCount
      // 
      this.spinCount.EditValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this.spinCount.Location = new System.Drawing.Point(251, 118);
      this.spinCount.Name = "spinCount";
      this.spinCount.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
      this.spinCount.Properties.MaxValue = new decimal(new int[] {
            99,
            0,
            0,
            0});
      this.spinCount.Properties.MinValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
      this.spinCount.Size = new System.Drawing.Size(65, 22);
      this.spinCount.TabIndex = 4;
      // 
      // chkIndentFirst
      // 
      this.chkIndentFirst.Location = new System.Drawing.Point(43, 56);
      this.chkIndentFirst.Name = "chkIndentFirst";
      this.chkIndentFirst.Properties.Caption = "Indent first parameter/argument";
      this.chkIndentFirst.Size = new System.Drawing.Size(367, 18);
      this.chkIndentFirst.TabIndex = 2;
      // 
      // OptSplitCallParameters
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.chkIndentFirst);
      this.Controls.Add(this.spinCount);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.cbAlignParam);
      this.Controls.Add(this.cbAlignMethod);
      this.Controls.Add(this.label1);
      this.Name = "OptSplitCallParameters";
      this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSplitCallParameters_PreparePage);
      this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSplitCallParameters_RestoreDefaults);
      this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSplitCallParameters_CommitChanges);
      ((System.ComponentModel.ISupportInitialize)(this.cbAlignParam.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbAlignMethod.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spinCount.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chkIndentFirst.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbAlignParam;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbAlignMethod;
    private System.Windows.Forms.Label label2;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spinCount;
    private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIndentFirst;
    private System.Windows.Forms.Label label1;
  }
}
