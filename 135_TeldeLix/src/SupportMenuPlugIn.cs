/*
 * Registers an action under the Support menu; running it opens the feedback form modally, owned by
 * the IDE window, and disposes the form once it closes. Plug-in initialization and finalization
 * just call the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Menus;

namespace TeldeLix {
	public class SupportMenuPlugIn : StandardPlugIn {
		private IContainer components;
		private DevExpress.CodeRush.Core.Action actProvideFeedback;
		public SupportMenuPlugIn() {
			InitializeComponent();
		}
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		/// <summary>
		/// A new form is built on each run, so text and attachment never carry over from an earlier
		/// run.
		/// </summary>
		void actProvideFeedback_Execute(ExecuteEventArgs ea) {
			using(SubmitFeedbackForm form = new SubmitFeedbackForm())
				form.ShowDialog(CodeRush.IDE);
		}
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		private void InitializeComponent() {
			this.actProvideFeedback = new DevExpress.CodeRush.Core.Action();
			((ISupportInitialize)(this.actProvideFeedback)).BeginInit();
			((ISupportInitialize)(this)).BeginInit();
			// 
			// actProvideFeedback
			// 
			this.actProvideFeedback.ActionName = "Submit Feedback...";
			this.actProvideFeedback.ButtonText = "Submit Feedback...";
			this.actProvideFeedback.CommonMenu = VsCommonBar.None;
			this.actProvideFeedback.Description = "Submit your feedback to Northwind and win a T-shirt.";
			this.actProvideFeedback.ImageBackColor = Color.Empty;
			this.actProvideFeedback.ParentMenu = "Support";
			this.actProvideFeedback.ToolbarItem.ButtonIsPressed = false;
			this.actProvideFeedback.ToolbarItem.Caption = null;
			this.actProvideFeedback.ToolbarItem.Image = null;
			this.actProvideFeedback.Execute += new CommandExecuteEventHandler(this.actProvideFeedback_Execute);
			((ISupportInitialize)(this.actProvideFeedback)).EndInit();
			((ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
