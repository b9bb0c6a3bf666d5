namespace CR_SpellChecker
{
	partial class SpellCheckerPlugIn
	{
		/// <summary>
		/// Required designer variable.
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
			this.cpSpellchecker = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.actToggleSpellChecker = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpSpellchecker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleSpellChecker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cpSpellchecker
			// 
			this.cpSpellchecker.ActionHintText = "";
			this.cpSpellchecker.ApplicationSphere.CodeMoving = false;
			this.cpSpellchecker.ApplicationSphere.CodeSimplification = false;
			this.cpSpellchecker.ApplicationSphere.MemberSignature = false;
			this.cpSpellchecker.AutoActivate = true;
			this.cpSpellchecker.AutoUndo = false;
			this.cpSpellchecker.BeginGroup = false;
			this.cpSpellchecker.CodeIssueMessage = null;
			this.cpSpellchecker.Description = "";
			this.cpSpellchecker.Image = null;
			this.cpSpellchecker.NeedsSelection = false;
			this.cpSpellchecker.ParentMenu = null;
			this.cpSpellchecker.ProviderName = "Spell Checker";
			this.cpSpellchecker.Register = true;
			this.cpSpellchecker.RequiresSubMenuChoice = false;
			this.cpSpellchecker.SupportsAsyncMode = false;
			this.cpSpellchecker.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpSpellchecker_CheckAvailability);
			this.cpSpellchecker.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpSpellchecker_Apply);
			// 
			// actToggleSpellChecker
			// 
			this.actToggleSpellChecker.ActionName = "ToggleSpellChecker";
			this.actToggleSpellChecker.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actToggleSpellChecker.ImageBackColor = System.Drawing.Color.Empty;
			this.actToggleSpellChecker.RegisterInVS = true;
			this.actToggleSpellChecker.ToolbarItem.ButtonIsPressed = false;
			this.actToggleSpellChecker.ToolbarItem.Caption = "Spell Checker";
			this.actToggleSpellChecker.ToolbarItem.Enabled = true;
			this.actToggleSpellChecker.ToolbarItem.Image = null;
			this.actToggleSpellChecker.ToolbarItem.ImageIndex = 174;
			this.actToggleSpellChecker.ToolbarItem.Index = 1;
			this.actToggleSpellChecker.ToolbarItem.PlaceIntoToolbar = true;
			this.actToggleSpellChecker.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
			this.actToggleSpellChecker.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleSpellChecker_Execute);
			this.actToggleSpellChecker.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleSpellChecker_BeforeQueryStatus);
			// 
			// SpellCheckerPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SpellCheckerPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpSpellchecker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actToggleSpellChecker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		private DevExpress.CodeRush.Core.CodeProvider cpSpellchecker;
		private DevExpress.CodeRush.Core.Action actToggleSpellChecker;
	}
}
