namespace Refactor_ConvertToSkin {
  partial class ConvertToSkinPlugIn {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private DevExpress.Refactor.Core.RefactoringProvider rpConvertToSkin;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for DesignerSupport - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.rpConvertToSkin = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.rpConvertToSkin)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // rpConvertToSkin
      // 
      this.rpConvertToSkin.ActionHintText = "$ConvertToSkin";
      this.rpConvertToSkin.AutoActivate = true;
      this.rpConvertToSkin.AutoUndo = false;
      this.rpConvertToSkin.Description = "$Creates a skin based on the style, copying the styling and assigning a skinid t" +
    "o controls using the old class style.";
      this.rpConvertToSkin.ProviderName = "Convert CSS Class to Skin";
      this.rpConvertToSkin.Register = true;
      this.rpConvertToSkin.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpConvertToSkin_LanguageSupported);
      this.rpConvertToSkin.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToSkin_Apply);
      this.rpConvertToSkin.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToSkin_CheckAvailability);
      ((System.ComponentModel.ISupportInitialize)(this.rpConvertToSkin)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

  }
}
