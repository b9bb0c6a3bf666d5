using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;

namespace Code_Declare
{
    partial class DeclareMvcPlugIn
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareMvcAction;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareMvcController;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareMvcView;
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpMvcAction;
        private DevExpress.CodeRush.Core.CodeProvider cpVsDeclareMvcController;

        #region On Demand

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            this.cpDeclareMvcAction = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareMvcController = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareMvcView = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.tpMvcAction = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.cpVsDeclareMvcController = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpMvcAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVsDeclareMvcController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpDeclareMvcAction
            // 
            this.cpDeclareMvcAction.ActionHintText = "";
            this.cpDeclareMvcAction.ApplicationSphere.CodeMoving = false;
            this.cpDeclareMvcAction.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareMvcAction.ApplicationSphere.MemberSignature = false;
            this.cpDeclareMvcAction.AutoActivate = true;
            this.cpDeclareMvcAction.AutoUndo = false;
            this.cpDeclareMvcAction.CodeIssueMessage = null;
            this.cpDeclareMvcAction.Description = "Declares an MVC action.";
            this.cpDeclareMvcAction.Image = null;
            this.cpDeclareMvcAction.NeedsSelection = false;
            this.cpDeclareMvcAction.ParentMenu = null;
            this.cpDeclareMvcAction.ProviderName = "Declare Action";
            this.cpDeclareMvcAction.Register = true;
            this.cpDeclareMvcAction.RequiresSubMenuChoice = false;
            this.cpDeclareMvcAction.SupportsAsyncMode = false;
            this.cpDeclareMvcAction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareMvcAction_CheckAvailability);
            this.cpDeclareMvcAction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareMvcAction_Apply);
            // 
            // cpDeclareMvcController
            // 
            this.cpDeclareMvcController.ActionHintText = "";
            this.cpDeclareMvcController.ApplicationSphere.CodeMoving = false;
            this.cpDeclareMvcController.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareMvcController.ApplicationSphere.MemberSignature = false;
            this.cpDeclareMvcController.AutoActivate = true;
            this.cpDeclareMvcController.AutoUndo = false;
            this.cpDeclareMvcController.CodeIssueMessage = null;
            this.cpDeclareMvcController.Description = "Declares an MVC controller.";
            this.cpDeclareMvcController.Image = null;
            this.cpDeclareMvcController.NeedsSelection = false;
            this.cpDeclareMvcController.ParentMenu = null;
            this.cpDeclareMvcController.ProviderName = "Declare Controller";
            this.cpDeclareMvcController.Register = true;
            this.cpDeclareMvcController.RequiresSubMenuChoice = false;
            this.cpDeclareMvcController.SupportsAsyncMode = false;
            this.cpDeclareMvcController.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareMvcController_CheckAvailability);
            this.cpDeclareMvcController.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareMvcController_Apply);
            this.cpDeclareMvcController.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.cpDeclareMvcController_Cancelled);
            // 
            // cpDeclareMvcView
            // 
            this.cpDeclareMvcView.ActionHintText = "";
            this.cpDeclareMvcView.ApplicationSphere.CodeMoving = false;
            this.cpDeclareMvcView.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareMvcView.ApplicationSphere.MemberSignature = false;
            this.cpDeclareMvcView.AutoActivate = true;
            this.cpDeclareMvcView.AutoUndo = false;
            this.cpDeclareMvcView.CodeIssueMessage = null;
            this.cpDeclareMvcView.Description = "Declares an MVC view.";
            this.cpDeclareMvcView.Image = null;
            this.cpDeclareMvcView.NeedsSelection = false;
            this.cpDeclareMvcView.ParentMenu = null;
            this.cpDeclareMvcView.ProviderName = "Declare View";
            this.cpDeclareMvcView.Register = true;
            this.cpDeclareMvcView.RequiresSubMenuChoice = false;
            this.cpDeclareMvcView.SupportsAsyncMode = false;
            this.cpDeclareMvcView.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareMvcView_CheckAvailability);
            this.cpDeclareMvcView.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareMvcView_Apply);
            // 
            // tpMvcAction
            // 
            this.tpMvcAction.BigHint = null;
            this.tpMvcAction.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.tpMvcAction.InsertionPoint = insertionPoint1;
            this.tpMvcAction.IsModalMode = false;
            this.tpMvcAction.ShortcutsHint = null;
            this.tpMvcAction.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpMvcAction_TargetSelected);
            // 
            // cpVsDeclareMvcController
            // 
            this.cpVsDeclareMvcController.ActionHintText = "";
            this.cpVsDeclareMvcController.ApplicationSphere.CodeMoving = false;
            this.cpVsDeclareMvcController.ApplicationSphere.CodeSimplification = false;
            this.cpVsDeclareMvcController.ApplicationSphere.MemberSignature = false;
            this.cpVsDeclareMvcController.AutoActivate = true;
            this.cpVsDeclareMvcController.AutoUndo = false;
            this.cpVsDeclareMvcController.CodeIssueMessage = null;
            this.cpVsDeclareMvcController.Description = "Calls Visual Studio command to declare MVC controller.";
            this.cpVsDeclareMvcController.DisplayName = "Declare Controller";
            this.cpVsDeclareMvcController.Image = null;
            this.cpVsDeclareMvcController.NeedsSelection = false;
            this.cpVsDeclareMvcController.ParentMenu = null;
            this.cpVsDeclareMvcController.ProviderName = "Declare Controller (VS)";
            this.cpVsDeclareMvcController.Register = true;
            this.cpVsDeclareMvcController.RequiresSubMenuChoice = false;
            this.cpVsDeclareMvcController.SupportsAsyncMode = false;
            this.cpVsDeclareMvcController.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVsDeclareMvcController_CheckAvailability);
            this.cpVsDeclareMvcController.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVsDeclareMvcController_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareMvcView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpMvcAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVsDeclareMvcController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion
    }
}
