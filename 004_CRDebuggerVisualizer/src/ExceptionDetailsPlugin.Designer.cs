namespace CR_DebuggerVisualizer
{
	partial class ExceptionDetailsPlugin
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
			this.ctxExceptionWindowIsActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.actShowExceptionDetails = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxExceptionWindowIsActive)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actShowExceptionDetails)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// ctxExceptionWindowIsActive
			// 
			this.ctxExceptionWindowIsActive.Description = "Satisfied when the Exceptions and Stack Traces window is active.";
			this.ctxExceptionWindowIsActive.ProviderName = "System\\Exceptions and Stack Traces Window is active";
			this.ctxExceptionWindowIsActive.Register = true;
			this.ctxExceptionWindowIsActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxExceptionWindowIsActive_ContextSatisfied);
			// 
			// actShowExceptionDetails
			// 
			this.actShowExceptionDetails.ActionName = "Show Exception Details";
			this.actShowExceptionDetails.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actShowExceptionDetails.Description = "Takes details of exception from clipboard and shows it in dedicated tool window.";
			this.actShowExceptionDetails.ImageBackColor = System.Drawing.Color.Empty;
			this.actShowExceptionDetails.ToolbarItem.ButtonIsPressed = false;
			this.actShowExceptionDetails.ToolbarItem.Caption = null;
			this.actShowExceptionDetails.ToolbarItem.Image = null;
			this.actShowExceptionDetails.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actShowExceptionDetails_Execute);
			this.actShowExceptionDetails.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actShowExceptionDetails_CheckAvailability);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxExceptionWindowIsActive)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actShowExceptionDetails)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#endregion

		private DevExpress.CodeRush.Extensions.ContextProvider ctxExceptionWindowIsActive;
		private DevExpress.CodeRush.Core.Action actShowExceptionDetails;
	}
}
