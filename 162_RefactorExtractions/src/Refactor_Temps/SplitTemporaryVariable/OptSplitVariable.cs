/*
 * Shows an options page where the user edits the prefix and suffix for the split variable, with a
 * live sample of the resulting name. Opening the page and any outside options change both call
 * Reload, which drops the cached options object and copies the active record's prefix and suffix
 * into the two text boxes. Each edit in either box rebuilds the sample. Committing copies the box
 * text back into the cached options and saves them to the storage passed with the event. Restoring
 * defaults fills the boxes from the default options without touching the cache until the next
 * commit.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using Label = System.Windows.Forms.Label;
    
namespace Refactor_Temps.SplitTemporaryVariable 
{
  public class OptSplitVariable : OptionsPage
  {
    const int INT_CamelCase = 0;
    const int INT_PascalCase = 1;

    const string STR_VariableText = "Variable";

    /// <summary>
    /// Cache built on first read of Options; Reload sets it to null so the next read builds a fresh
    /// instance.
    /// </summary>
    private SplitVariableOptions    _Options;

    internal Label label2;
    internal Label label1;
    internal Label           label7;
    internal DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtSuffix;
    internal DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtPrefix;
    internal Label           lblVarPreview;
    TableLayoutPanel tableLayoutPanel1;
    private IContainer components = null; 

    public OptSplitVariable()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

    public static string GetCategory()
    {
      return @"Editor\Refactoring";
    }

    public static string GetPageName()
    {
      return "Split Temporary Variable";
    }

    /// <summary>
    /// Each read asks the options service again for this page's storage, keyed by the same category
    /// and page name that the page reports.
    /// </summary>
    public static DecoupledStorage Storage
    {
      get
      {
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

    private void InitializeComponent()
    {
            this.txtSuffix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtPrefix = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.lblVarPreview = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.txtSuffix.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPrefix.Properties)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // txtSuffix
            // 
            this.txtSuffix.EditValue = "";
            this.txtSuffix.Location = new System.Drawing.Point(54, 31);
            this.txtSuffix.Name = "txtSuffix";
            this.txtSuffix.Size = new System.Drawing.Size(68, 22);
            this.txtSuffix.TabIndex = 3;
            this.txtSuffix.EditValueChanged += new System.EventHandler(this.VariableSettingsChanged);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 29);
            this.label2.TabIndex = 2;
            this.label2.Text = "Suffix:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 28);
            this.label1.TabIndex = 0;
            this.label1.Text = "Prefix:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPrefix
            // 
            this.txtPrefix.EditValue = "";
            this.txtPrefix.Location = new System.Drawing.Point(54, 3);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new System.Drawing.Size(68, 22);
            this.txtPrefix.TabIndex = 1;
            this.txtPrefix.EditValueChanged += new System.EventHandler(this.VariableSettingsChanged);
            // 
            // lblVarPreview
            // 
            this.lblVarPreview.BackColor = System.Drawing.SystemColors.Window;
            this.lblVarPreview.Font = new System.Drawing.Font("Courier New", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVarPreview.ForeColor = System.Drawing.SystemColors.WindowText;
            this.lblVarPreview.Location = new System.Drawing.Point(141, 28);
            this.lblVarPreview.Margin = new System.Windows.Forms.Padding(16, 0, 3, 0);
            this.lblVarPreview.Name = "lblVarPreview";
            this.lblVarPreview.Size = new System.Drawing.Size(207, 29);
            this.lblVarPreview.TabIndex = 5;
            this.lblVarPreview.Text = " _MyField";
            this.lblVarPreview.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(141, 0);
            this.label7.Margin = new System.Windows.Forms.Padding(16, 0, 3, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(56, 28);
            this.label7.TabIndex = 4;
            this.label7.Text = "Sample:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblVarPreview, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtSuffix, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label7, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtPrefix, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 591);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // OptSplitVariable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "OptSplitVariable";
            this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSplitVariable_CommitChanges);
            this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSplitVariable_PreparePage);
            this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSplitVariable_RestoreDefaults);
            ((System.ComponentModel.ISupportInitialize)(this.txtSuffix.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtPrefix.Properties)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

    } 
  #endregion Component Designer generated code 

  protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
        
				if (components != null) 
          components.Dispose();
			}
			base.Dispose(disposing);
    }

    /// <summary>
    /// Clearing the cache first means controls always show a newly built options object rather than
    /// values left from an earlier edit.
    /// </summary>
    private void Reload()
    {
      _Options = null;
      TransferToControls(Options, string.Empty);
    }
		
    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
      Reload();
    }

    void UpdatePreview()
    {
      // With prefix "_" and suffix "1" the sample becomes "_Variable1", shown as " _Variable1";
      // the leading space matches the designer's initial text.
      string sample = txtPrefix.Text + STR_VariableText + txtSuffix.Text;
      lblVarPreview.Text = " " + sample;
      // Colours are read from the editor settings on every refresh, so the sample follows the
      // current editor theme.
      lblVarPreview.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
      lblVarPreview.BackColor = CodeRush.VSSettings.BackgroundColor;
    }

    void CorrectControls()
    {
    }

    private void TransferToControls(SplitVariableOptions options, string languageID)
    {
        // A null options object or language leaves the controls as they are, and the preview is
        // not refreshed.
        if (options == null || languageID == null)
        {
            return;
        }

        options.ActiveLanguage = languageID;
        if (options.ActiveRecord != null)
        {
            try
            {
                txtPrefix.Text = options.ActiveRecord.Prefix;
                txtSuffix.Text = options.ActiveRecord.Suffix;
            }
            finally
            {
                // The finally block keeps the sample in step with whatever text was set, even if
                // reading the record throws.
                UpdatePreview();
            }
        }
    }

    private void GetFromControls(SplitVariableOptions options, string languageID)
    {
      // The record checked here is the one active before ActiveLanguage is set on the next line.
      if (options.ActiveRecord == null || languageID == null)
      {
        return;
      }
      options.ActiveLanguage = languageID;
      options.ActiveRecord.Prefix = txtPrefix.Text;
      options.ActiveRecord.Suffix = txtSuffix.Text;
    }

    private void LoadDefaultIdentifiers()
    {
      // Only the controls change here; the defaults reach the cached options when a commit copies
      // the box text back.
      TransferToControls(SplitVariableOptions.Default, string.Empty);
    }

    public static SplitVariableOptions GetOptions()
    {
      SplitVariableOptions result = new SplitVariableOptions();
      return result;
    }

    void VariableSettingsChanged(object sender, System.EventArgs e)
    {
      UpdatePreview();
    }

    private void OptSplitVariable_PreparePage(object sender, OptionsPageStorageEventArgs e)
    {
      Reload();
    }

    private void OptSplitVariable_CommitChanges(object sender, OptionsPageStorageEventArgs e)
    {
      CorrectControls();
      GetFromControls(Options, string.Empty);
      // The storage from the event is disposed as soon as Save returns.
      using (DecoupledStorage storage = e.Storage)
        Options.Save(storage);
    }

    private void OptSplitVariable_LanguageChange(object sender, LanguageChangedEventArgs ea)
    {
      // Edits are stored under the language being left before the boxes are refilled for the new
      // one.
      this.GetFromControls(this.Options, ea.OldLanguageID);
      this.TransferToControls(this.Options, ea.LanguageID);
    }

    private void OptSplitVariable_RestoreDefaults(object sender, OptionsPageEventArgs ea)
    {
      LoadDefaultIdentifiers();
    }

    private SplitVariableOptions Options
    {
      get
      {
        // The options object receives this page, and that instance is kept until Reload clears it.
        if (_Options == null)
          _Options = new SplitVariableOptions(this);
        return _Options;
      }
    }

  }
}
