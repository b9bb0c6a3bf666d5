using System;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;

namespace DX_ExpressionLab {
	public class RunExpressionLab : StandardPlugIn {
		#region Component Designer generated code
		/// <summary>
		/// Created and wired only in InitializeComponent.
		/// </summary>
		private DevExpress.CodeRush.Core.Action actRunExprLab;
		private System.ComponentModel.IContainer components;
		// NOTE : plugin registration depends greatly on declarations done in the region below.
		// Please do not change this code directly!
		private void InitializeComponent() {
			this.actRunExprLab = new DevExpress.CodeRush.Core.Action();
			((System.ComponentModel.ISupportInitialize)(this.actRunExprLab)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actRunExprLab
			// 
			this.actRunExprLab.ActionName = "RunExpressionLab";
			this.actRunExprLab.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actRunExprLab.ImageBackColor = System.Drawing.Color.Empty;
			this.actRunExprLab.ToolbarItem.ButtonIsPressed = false;
			this.actRunExprLab.ToolbarItem.Image = null;
			this.actRunExprLab.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actRunExprLab_Execute);
			((System.ComponentModel.ISupportInitialize)(this.actRunExprLab)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		/// <summary>
		/// The designer code must run here so the action exists and its Execute handler is attached
		/// before the plugin loads.
		/// </summary>
		public RunExpressionLab() {
			InitializeComponent();
		}
		// Handle this event to perform additional PlugIn initialization.
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		// Handle this event to perform additional PlugIn finalization.
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Runs when the RunExpressionLab action is executed; the only work it does is open the
		/// ExpressionLabWindow tool window.
		/// </summary>
		private void actRunExprLab_Execute(ExecuteEventArgs ea) {
			ExpressionLabWindow.ShowWindow();
		}

	}
}
