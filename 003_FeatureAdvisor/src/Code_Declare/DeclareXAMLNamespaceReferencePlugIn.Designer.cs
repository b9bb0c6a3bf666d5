namespace Code_Declare
{
	partial class DeclareXAMLNamespaceReferencePlugIn
	{
		public DeclareXAMLNamespaceReferencePlugIn()
		{
			InitializeComponent();
		}

		/// <summary>
		///  Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      this.cpDeclareXAMLNamespaceReference = new DevExpress.CodeRush.Core.CodeProvider(this.components);
      this.cpDeclareAllXAMLNamespaceReferences = new DevExpress.CodeRush.Core.CodeProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.cpDeclareXAMLNamespaceReference)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpDeclareAllXAMLNamespaceReferences)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // cpDeclareXAMLNamespaceReference
      // 
      this.cpDeclareXAMLNamespaceReference.ActionHintText = "";
      this.cpDeclareXAMLNamespaceReference.ApplicationSphere.CodeMoving = false;
      this.cpDeclareXAMLNamespaceReference.ApplicationSphere.CodeSimplification = false;
      this.cpDeclareXAMLNamespaceReference.ApplicationSphere.MemberSignature = false;
      this.cpDeclareXAMLNamespaceReference.AutoActivate = true;
      this.cpDeclareXAMLNamespaceReference.AutoUndo = true;
      this.cpDeclareXAMLNamespaceReference.CodeIssueMessage = null;
      this.cpDeclareXAMLNamespaceReference.Description = "";
      this.cpDeclareXAMLNamespaceReference.Image = ((System.Drawing.Bitmap)(null));
      this.cpDeclareXAMLNamespaceReference.NeedsSelection = false;
      this.cpDeclareXAMLNamespaceReference.ParentMenu = null;
      this.cpDeclareXAMLNamespaceReference.ProviderName = "Declare XAML Namespace Reference";
      this.cpDeclareXAMLNamespaceReference.Register = true;
      this.cpDeclareXAMLNamespaceReference.RequiresSubMenuChoice = false;
      this.cpDeclareXAMLNamespaceReference.SupportsAsyncMode = false;
      this.cpDeclareXAMLNamespaceReference.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareXAMLNamespaceReference_CheckAvailability);
      this.cpDeclareXAMLNamespaceReference.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareXAMLNamespaceReference_Apply);
      // 
      // cpDeclareAllXAMLNamespaceReferences
      // 
      this.cpDeclareAllXAMLNamespaceReferences.ActionHintText = "";
      this.cpDeclareAllXAMLNamespaceReferences.ApplicationSphere.CodeMoving = false;
      this.cpDeclareAllXAMLNamespaceReferences.ApplicationSphere.CodeSimplification = false;
      this.cpDeclareAllXAMLNamespaceReferences.ApplicationSphere.MemberSignature = false;
      this.cpDeclareAllXAMLNamespaceReferences.AutoActivate = true;
      this.cpDeclareAllXAMLNamespaceReferences.AutoUndo = true;
      this.cpDeclareAllXAMLNamespaceReferences.CodeIssueMessage = null;
      this.cpDeclareAllXAMLNamespaceReferences.Description = "";
      this.cpDeclareAllXAMLNamespaceReferences.Image = ((System.Drawing.Bitmap)(null));
      this.cpDeclareAllXAMLNamespaceReferences.NeedsSelection = false;
      this.cpDeclareAllXAMLNamespaceReferences.ParentMenu = null;
      this.cpDeclareAllXAMLNamespaceReferences.ProviderName = "Declare All XAML Namespace References";
      this.cpDeclareAllXAMLNamespaceReferences.Register = true;
      this.cpDeclareAllXAMLNamespaceReferences.RequiresSubMenuChoice = false;
      this.cpDeclareAllXAMLNamespaceReferences.SupportsAsyncMode = false;
      this.cpDeclareAllXAMLNamespaceReferences.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareAllXAMLNamespaceReferences_CheckAvailability);
      this.cpDeclareAllXAMLNamespaceReferences.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareAllXAMLNamespaceReferences_Apply);
      ((System.ComponentModel.ISupportInitialize)(this.cpDeclareXAMLNamespaceReference)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cpDeclareAllXAMLNamespaceReferences)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		private DevExpress.CodeRush.Core.CodeProvider cpDeclareXAMLNamespaceReference;
		private DevExpress.CodeRush.Core.CodeProvider cpDeclareAllXAMLNamespaceReferences;
  }
}
