using System;

using DevExpress.CodeRush.Core;

namespace CR_Navigation {
    public partial class NavigationPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
        /// <summary>
        /// Every component is wrapped in BeginInit/EndInit so its settings apply together.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.CodeRush.Core.Parameter navigateProviderNameParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            DevExpress.CodeRush.Core.Parameter navigateLastProviderNameParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
            this.npGotoAncestor = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToDeclaration = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.actNavigate = new DevExpress.CodeRush.Core.Action(this.components);
            this.npGoToBaseTypes = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToDescendants = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToOverrides = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToExits = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToFirstChild = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToParent = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToBaseWithinAncestors = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToOverloads = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToOverloadsWithinAncestors = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToVirtualAncestor = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToImplementors = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToFirstEnumElement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoLastEnumElement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoMemebers = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToFirstMember = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoLastMember = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoEnumElement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoNextEnumElement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToNextMember = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoPrevMember = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoPrevEnumElement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoStatements = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGoToFirstStatement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoLastStatement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoNextStatement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoPrevStatement = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoParentMember = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoParentType = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.actJumpNext = new DevExpress.CodeRush.Core.Action(this.components);
            this.bfCurrentActive = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            this.actJumpPrev = new DevExpress.CodeRush.Core.Action(this.components);
            this.stpNavigations = new DevExpress.CodeRush.Core.SmartTagProvider(this.components);
            this.npGoToAbstractMemberAncestor = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npJumpToImplementations = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoMvcView = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoAction = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoController = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoPartialView = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoEditorTemplate = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoRenderSection = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npGotoRazorSection = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.npInstantiations = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            this.actNavigateLast = new DevExpress.CodeRush.Core.Action(this.components);
            this.npGotoOverridesWithinAncestors = new DevExpress.CodeRush.Library.NavigationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoAncestor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavigate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToBaseTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToDescendants)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverrides)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToExits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstChild)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToParent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToBaseWithinAncestors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverloads)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverloadsWithinAncestors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToVirtualAncestor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToImplementors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoMemebers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoNextEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToNextMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoStatements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoNextStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevStatement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoParentMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoParentType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actJumpNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actJumpPrev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stpNavigations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToAbstractMemberAncestor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npJumpToImplementations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoMvcView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoAction)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPartialView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoEditorTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoRenderSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoRazorSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npInstantiations)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavigateLast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoOverridesWithinAncestors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // npGotoAncestor
            // 
            this.npGotoAncestor.ActionHintText = "";
            this.npGotoAncestor.ApplicationSphere.CodeMoving = false;
            this.npGotoAncestor.ApplicationSphere.CodeSimplification = false;
            this.npGotoAncestor.ApplicationSphere.MemberSignature = false;
            this.npGotoAncestor.AutoActivate = true;
            this.npGotoAncestor.AutoUndo = false;
            this.npGotoAncestor.CodeIssueMessage = null;
            this.npGotoAncestor.Description = "Navigates to ancestor type declaration.";
            this.npGotoAncestor.Image = null;
            this.npGotoAncestor.NeedsSelection = false;
            this.npGotoAncestor.ParentMenu = null;
            this.npGotoAncestor.ProviderName = "Ancestor";
            this.npGotoAncestor.Register = true;
            this.npGotoAncestor.RequiresSubMenuChoice = false;
            this.npGotoAncestor.SupportsAsyncMode = false;
            this.npGotoAncestor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoAncestor_CheckAvailability);
            this.npGotoAncestor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoAncestor_Apply);
            // 
            // npGoToDeclaration
            // 
            this.npGoToDeclaration.ActionHintText = "";
            this.npGoToDeclaration.ApplicationSphere.CodeMoving = false;
            this.npGoToDeclaration.ApplicationSphere.CodeSimplification = false;
            this.npGoToDeclaration.ApplicationSphere.MemberSignature = false;
            this.npGoToDeclaration.AutoActivate = true;
            this.npGoToDeclaration.AutoUndo = false;
            this.npGoToDeclaration.CodeIssueMessage = null;
            this.npGoToDeclaration.Description = "Navigates to declaration for the active language element.";
            this.npGoToDeclaration.Image = null;
            this.npGoToDeclaration.NeedsSelection = false;
            this.npGoToDeclaration.ParentMenu = null;
            this.npGoToDeclaration.ProviderName = "Declaration";
            this.npGoToDeclaration.Register = true;
            this.npGoToDeclaration.RequiresSubMenuChoice = false;
            this.npGoToDeclaration.SupportsAsyncMode = false;
            this.npGoToDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToDeclaration_CheckAvailability);
            this.npGoToDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToDeclaration_Apply);
            // 
            // actNavigate
            // 
            this.actNavigate.ActionName = "Navigate";
            this.actNavigate.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavigate.Description = "Executes navigation provider with the specified name.";
            this.actNavigate.ImageBackColor = System.Drawing.Color.Empty;
            navigateProviderNameParameter.DefaultValue = "";
            navigateProviderNameParameter.Description = "Navigation provider name to execute.";
            navigateProviderNameParameter.Name = "providerName";
            navigateProviderNameParameter.Optional = false;
            this.actNavigate.Parameters.Add(navigateProviderNameParameter);
            this.actNavigate.ToolbarItem.ButtonIsPressed = false;
            this.actNavigate.ToolbarItem.Caption = null;
            this.actNavigate.ToolbarItem.Image = null;
            this.actNavigate.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavigate_Execute);
            // 
            // npGoToBaseTypes
            // 
            this.npGoToBaseTypes.ActionHintText = "";
            this.npGoToBaseTypes.ApplicationSphere.CodeMoving = false;
            this.npGoToBaseTypes.ApplicationSphere.CodeSimplification = false;
            this.npGoToBaseTypes.ApplicationSphere.MemberSignature = false;
            this.npGoToBaseTypes.AutoActivate = true;
            this.npGoToBaseTypes.AutoUndo = false;
            this.npGoToBaseTypes.CodeIssueMessage = null;
            this.npGoToBaseTypes.Description = "Navigates to base types of current type (Ignores ancestors base types).";
            this.npGoToBaseTypes.Image = null;
            this.npGoToBaseTypes.NeedsSelection = false;
            this.npGoToBaseTypes.ParentMenu = null;
            this.npGoToBaseTypes.ProviderName = "Base Types";
            this.npGoToBaseTypes.Register = true;
            this.npGoToBaseTypes.RequiresSubMenuChoice = false;
            this.npGoToBaseTypes.SupportsAsyncMode = false;
            this.npGoToBaseTypes.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToBaseTypes_CheckAvailability);
            this.npGoToBaseTypes.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToBaseTypes_Apply);
            // 
            // npGoToDescendants
            // 
            this.npGoToDescendants.ActionHintText = "";
            this.npGoToDescendants.ApplicationSphere.CodeMoving = false;
            this.npGoToDescendants.ApplicationSphere.CodeSimplification = false;
            this.npGoToDescendants.ApplicationSphere.MemberSignature = false;
            this.npGoToDescendants.AutoActivate = true;
            this.npGoToDescendants.AutoUndo = false;
            this.npGoToDescendants.CodeIssueMessage = null;
            this.npGoToDescendants.Description = "Navigates to type deccendants declarations.";
            this.npGoToDescendants.Image = null;
            this.npGoToDescendants.NeedsSelection = false;
            this.npGoToDescendants.ParentMenu = null;
            this.npGoToDescendants.ProviderName = "Descendants";
            this.npGoToDescendants.Register = true;
            this.npGoToDescendants.RequiresSubMenuChoice = false;
            this.npGoToDescendants.SupportsAsyncMode = false;
            this.npGoToDescendants.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToInheritor_CheckAvailability);
            this.npGoToDescendants.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToInheritor_Apply);
            // 
            // npGoToOverrides
            // 
            this.npGoToOverrides.ActionHintText = "";
            this.npGoToOverrides.ApplicationSphere.CodeMoving = false;
            this.npGoToOverrides.ApplicationSphere.CodeSimplification = false;
            this.npGoToOverrides.ApplicationSphere.MemberSignature = false;
            this.npGoToOverrides.AutoActivate = true;
            this.npGoToOverrides.AutoUndo = false;
            this.npGoToOverrides.CodeIssueMessage = null;
            this.npGoToOverrides.Description = "Navigates to overrides of current member.";
            this.npGoToOverrides.Image = null;
            this.npGoToOverrides.NeedsSelection = false;
            this.npGoToOverrides.ParentMenu = null;
            this.npGoToOverrides.ProviderName = "Overrides";
            this.npGoToOverrides.Register = true;
            this.npGoToOverrides.RequiresSubMenuChoice = false;
            this.npGoToOverrides.SupportsAsyncMode = false;
            this.npGoToOverrides.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToOverrides_CheckAvailability);
            this.npGoToOverrides.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToOverrides_Apply);
            // 
            // npGoToExits
            // 
            this.npGoToExits.ActionHintText = "";
            this.npGoToExits.ApplicationSphere.CodeMoving = false;
            this.npGoToExits.ApplicationSphere.CodeSimplification = false;
            this.npGoToExits.ApplicationSphere.MemberSignature = false;
            this.npGoToExits.AutoActivate = true;
            this.npGoToExits.AutoUndo = false;
            this.npGoToExits.CodeIssueMessage = null;
            this.npGoToExits.Description = "Navigates to flow breaks in current scope.";
            this.npGoToExits.Image = null;
            this.npGoToExits.NeedsSelection = false;
            this.npGoToExits.ParentMenu = null;
            this.npGoToExits.ProviderName = "Flow Breaks";
            this.npGoToExits.Register = true;
            this.npGoToExits.RequiresSubMenuChoice = false;
            this.npGoToExits.SupportsAsyncMode = false;
            this.npGoToExits.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToExits_CheckAvailability);
            this.npGoToExits.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToExits_Apply);
            // 
            // npGoToFirstChild
            // 
            this.npGoToFirstChild.ActionHintText = "";
            this.npGoToFirstChild.ApplicationSphere.CodeMoving = false;
            this.npGoToFirstChild.ApplicationSphere.CodeSimplification = false;
            this.npGoToFirstChild.ApplicationSphere.MemberSignature = false;
            this.npGoToFirstChild.AutoActivate = true;
            this.npGoToFirstChild.AutoUndo = false;
            this.npGoToFirstChild.CodeIssueMessage = null;
            this.npGoToFirstChild.Description = "Navigates to element's first child.";
            this.npGoToFirstChild.Image = null;
            this.npGoToFirstChild.NeedsSelection = false;
            this.npGoToFirstChild.ParentMenu = "Structure";
            this.npGoToFirstChild.ProviderName = "First Child";
            this.npGoToFirstChild.Register = true;
            this.npGoToFirstChild.RequiresSubMenuChoice = false;
            this.npGoToFirstChild.SupportsAsyncMode = false;
            this.npGoToFirstChild.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToFirstChild_CheckAvailability);
            this.npGoToFirstChild.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToFirstChild_Apply);
            // 
            // npGoToParent
            // 
            this.npGoToParent.ActionHintText = "";
            this.npGoToParent.ApplicationSphere.CodeMoving = false;
            this.npGoToParent.ApplicationSphere.CodeSimplification = false;
            this.npGoToParent.ApplicationSphere.MemberSignature = false;
            this.npGoToParent.AutoActivate = true;
            this.npGoToParent.AutoUndo = false;
            this.npGoToParent.CodeIssueMessage = null;
            this.npGoToParent.Description = "Navigates to element's parent.";
            this.npGoToParent.Image = null;
            this.npGoToParent.NeedsSelection = false;
            this.npGoToParent.ParentMenu = "Structure";
            this.npGoToParent.ProviderName = "Parent";
            this.npGoToParent.Register = true;
            this.npGoToParent.RequiresSubMenuChoice = false;
            this.npGoToParent.SupportsAsyncMode = false;
            this.npGoToParent.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToParent_CheckAvailability);
            this.npGoToParent.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToParent_Apply);
            // 
            // npGoToBaseWithinAncestors
            // 
            this.npGoToBaseWithinAncestors.ActionHintText = "";
            this.npGoToBaseWithinAncestors.ApplicationSphere.CodeMoving = false;
            this.npGoToBaseWithinAncestors.ApplicationSphere.CodeSimplification = false;
            this.npGoToBaseWithinAncestors.ApplicationSphere.MemberSignature = false;
            this.npGoToBaseWithinAncestors.AutoActivate = true;
            this.npGoToBaseWithinAncestors.AutoUndo = false;
            this.npGoToBaseWithinAncestors.CodeIssueMessage = null;
            this.npGoToBaseWithinAncestors.Description = "Navigates to base types of current type (Includes ancestors base types).";
            this.npGoToBaseWithinAncestors.Image = null;
            this.npGoToBaseWithinAncestors.NeedsSelection = false;
            this.npGoToBaseWithinAncestors.ParentMenu = null;
            this.npGoToBaseWithinAncestors.ProviderName = "Base Types Within Ancestors";
            this.npGoToBaseWithinAncestors.Register = true;
            this.npGoToBaseWithinAncestors.RequiresSubMenuChoice = false;
            this.npGoToBaseWithinAncestors.SupportsAsyncMode = false;
            this.npGoToBaseWithinAncestors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToBaseWithinAncestors_CheckAvailability);
            this.npGoToBaseWithinAncestors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToBaseWithinAncestors_Apply);
            // 
            // npGoToOverloads
            // 
            this.npGoToOverloads.ActionHintText = "";
            this.npGoToOverloads.ApplicationSphere.CodeMoving = false;
            this.npGoToOverloads.ApplicationSphere.CodeSimplification = false;
            this.npGoToOverloads.ApplicationSphere.MemberSignature = false;
            this.npGoToOverloads.AutoActivate = true;
            this.npGoToOverloads.AutoUndo = false;
            this.npGoToOverloads.CodeIssueMessage = null;
            this.npGoToOverloads.Description = "Navigates to overloads of current member (Ignores overloads in ancestors types).";
            this.npGoToOverloads.Image = null;
            this.npGoToOverloads.NeedsSelection = false;
            this.npGoToOverloads.ParentMenu = null;
            this.npGoToOverloads.ProviderName = "Overloads";
            this.npGoToOverloads.Register = true;
            this.npGoToOverloads.RequiresSubMenuChoice = false;
            this.npGoToOverloads.SupportsAsyncMode = false;
            this.npGoToOverloads.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToOverloads_CheckAvailability);
            this.npGoToOverloads.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToOverloads_Apply);
            // 
            // npGoToOverloadsWithinAncestors
            // 
            this.npGoToOverloadsWithinAncestors.ActionHintText = "";
            this.npGoToOverloadsWithinAncestors.ApplicationSphere.CodeMoving = false;
            this.npGoToOverloadsWithinAncestors.ApplicationSphere.CodeSimplification = false;
            this.npGoToOverloadsWithinAncestors.ApplicationSphere.MemberSignature = false;
            this.npGoToOverloadsWithinAncestors.AutoActivate = true;
            this.npGoToOverloadsWithinAncestors.AutoUndo = false;
            this.npGoToOverloadsWithinAncestors.CodeIssueMessage = null;
            this.npGoToOverloadsWithinAncestors.Description = "Navigates to overloads of current member (Includes overloads in ancestors types).";
            this.npGoToOverloadsWithinAncestors.Image = null;
            this.npGoToOverloadsWithinAncestors.NeedsSelection = false;
            this.npGoToOverloadsWithinAncestors.ParentMenu = null;
            this.npGoToOverloadsWithinAncestors.ProviderName = "Overloads Within Ancestors";
            this.npGoToOverloadsWithinAncestors.Register = true;
            this.npGoToOverloadsWithinAncestors.RequiresSubMenuChoice = false;
            this.npGoToOverloadsWithinAncestors.SupportsAsyncMode = false;
            this.npGoToOverloadsWithinAncestors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToOverloadsWithinAncestors_CheckAvailability);
            this.npGoToOverloadsWithinAncestors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToOverloadsWithinAncestors_Apply);
            // 
            // npGoToVirtualAncestor
            // 
            this.npGoToVirtualAncestor.ActionHintText = "";
            this.npGoToVirtualAncestor.ApplicationSphere.CodeMoving = false;
            this.npGoToVirtualAncestor.ApplicationSphere.CodeSimplification = false;
            this.npGoToVirtualAncestor.ApplicationSphere.MemberSignature = false;
            this.npGoToVirtualAncestor.AutoActivate = true;
            this.npGoToVirtualAncestor.AutoUndo = false;
            this.npGoToVirtualAncestor.CodeIssueMessage = null;
            this.npGoToVirtualAncestor.Description = "Navigates to virtual ancestor of current member.";
            this.npGoToVirtualAncestor.Image = null;
            this.npGoToVirtualAncestor.NeedsSelection = false;
            this.npGoToVirtualAncestor.ParentMenu = null;
            this.npGoToVirtualAncestor.ProviderName = "Virtual Member Ancestor";
            this.npGoToVirtualAncestor.Register = true;
            this.npGoToVirtualAncestor.RequiresSubMenuChoice = false;
            this.npGoToVirtualAncestor.SupportsAsyncMode = false;
            this.npGoToVirtualAncestor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToVirtualAncestor_CheckAvailability);
            this.npGoToVirtualAncestor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToVirtualAncestor_Apply);
            // 
            // npGoToImplementors
            // 
            this.npGoToImplementors.ActionHintText = "";
            this.npGoToImplementors.ApplicationSphere.CodeMoving = false;
            this.npGoToImplementors.ApplicationSphere.CodeSimplification = false;
            this.npGoToImplementors.ApplicationSphere.MemberSignature = false;
            this.npGoToImplementors.AutoActivate = true;
            this.npGoToImplementors.AutoUndo = false;
            this.npGoToImplementors.CodeIssueMessage = null;
            this.npGoToImplementors.Description = "Navigates to implementors of current interface.";
            this.npGoToImplementors.Image = null;
            this.npGoToImplementors.NeedsSelection = false;
            this.npGoToImplementors.ParentMenu = null;
            this.npGoToImplementors.ProviderName = "Implementors";
            this.npGoToImplementors.Register = true;
            this.npGoToImplementors.RequiresSubMenuChoice = false;
            this.npGoToImplementors.SupportsAsyncMode = false;
            this.npGoToImplementors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToImplementors_CheckAvailability);
            this.npGoToImplementors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToImplementors_Apply);
            // 
            // npGoToFirstEnumElement
            // 
            this.npGoToFirstEnumElement.ActionHintText = "";
            this.npGoToFirstEnumElement.ApplicationSphere.CodeMoving = false;
            this.npGoToFirstEnumElement.ApplicationSphere.CodeSimplification = false;
            this.npGoToFirstEnumElement.ApplicationSphere.MemberSignature = false;
            this.npGoToFirstEnumElement.AutoActivate = true;
            this.npGoToFirstEnumElement.AutoUndo = false;
            this.npGoToFirstEnumElement.CodeIssueMessage = null;
            this.npGoToFirstEnumElement.Description = "Navigates to first enum element.";
            this.npGoToFirstEnumElement.Image = null;
            this.npGoToFirstEnumElement.NeedsSelection = false;
            this.npGoToFirstEnumElement.ParentMenu = "Structure";
            this.npGoToFirstEnumElement.ProviderName = "First Enum Element";
            this.npGoToFirstEnumElement.Register = true;
            this.npGoToFirstEnumElement.RequiresSubMenuChoice = false;
            this.npGoToFirstEnumElement.SupportsAsyncMode = false;
            this.npGoToFirstEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToFirstEnumElement_CheckAvailability);
            this.npGoToFirstEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToFirstEnumElement_Apply);
            // 
            // npGotoLastEnumElement
            // 
            this.npGotoLastEnumElement.ActionHintText = "";
            this.npGotoLastEnumElement.ApplicationSphere.CodeMoving = false;
            this.npGotoLastEnumElement.ApplicationSphere.CodeSimplification = false;
            this.npGotoLastEnumElement.ApplicationSphere.MemberSignature = false;
            this.npGotoLastEnumElement.AutoActivate = true;
            this.npGotoLastEnumElement.AutoUndo = false;
            this.npGotoLastEnumElement.CodeIssueMessage = null;
            this.npGotoLastEnumElement.Description = "Navigates to last enum element.";
            this.npGotoLastEnumElement.Image = null;
            this.npGotoLastEnumElement.NeedsSelection = false;
            this.npGotoLastEnumElement.ParentMenu = "Structure";
            this.npGotoLastEnumElement.ProviderName = "Last Enum Element";
            this.npGotoLastEnumElement.Register = true;
            this.npGotoLastEnumElement.RequiresSubMenuChoice = false;
            this.npGotoLastEnumElement.SupportsAsyncMode = false;
            this.npGotoLastEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoLastEnumElement_CheckAvailability);
            this.npGotoLastEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoLastEnumElement_Apply);
            // 
            // npGotoMemebers
            // 
            this.npGotoMemebers.ActionHintText = "";
            this.npGotoMemebers.ApplicationSphere.CodeMoving = false;
            this.npGotoMemebers.ApplicationSphere.CodeSimplification = false;
            this.npGotoMemebers.ApplicationSphere.MemberSignature = false;
            this.npGotoMemebers.AutoActivate = true;
            this.npGotoMemebers.AutoUndo = false;
            this.npGotoMemebers.CodeIssueMessage = null;
            this.npGotoMemebers.Description = "Navigates to members in curent type (Ignores nested types).";
            this.npGotoMemebers.Image = null;
            this.npGotoMemebers.NeedsSelection = false;
            this.npGotoMemebers.ParentMenu = "Structure";
            this.npGotoMemebers.ProviderName = "Members";
            this.npGotoMemebers.Register = true;
            this.npGotoMemebers.RequiresSubMenuChoice = false;
            this.npGotoMemebers.SupportsAsyncMode = false;
            this.npGotoMemebers.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoMembers_CheckAvailability);
            this.npGotoMemebers.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoMembers_Apply);
            // 
            // npGoToFirstMember
            // 
            this.npGoToFirstMember.ActionHintText = "";
            this.npGoToFirstMember.ApplicationSphere.CodeMoving = false;
            this.npGoToFirstMember.ApplicationSphere.CodeSimplification = false;
            this.npGoToFirstMember.ApplicationSphere.MemberSignature = false;
            this.npGoToFirstMember.AutoActivate = true;
            this.npGoToFirstMember.AutoUndo = false;
            this.npGoToFirstMember.CodeIssueMessage = null;
            this.npGoToFirstMember.Description = "Navigates to first member of current type.";
            this.npGoToFirstMember.Image = null;
            this.npGoToFirstMember.NeedsSelection = false;
            this.npGoToFirstMember.ParentMenu = "Structure";
            this.npGoToFirstMember.ProviderName = "First Member";
            this.npGoToFirstMember.Register = true;
            this.npGoToFirstMember.RequiresSubMenuChoice = false;
            this.npGoToFirstMember.SupportsAsyncMode = false;
            this.npGoToFirstMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToFirstMember_CheckAvailability);
            this.npGoToFirstMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToFirstMember_Apply);
            // 
            // npGotoLastMember
            // 
            this.npGotoLastMember.ActionHintText = "";
            this.npGotoLastMember.ApplicationSphere.CodeMoving = false;
            this.npGotoLastMember.ApplicationSphere.CodeSimplification = false;
            this.npGotoLastMember.ApplicationSphere.MemberSignature = false;
            this.npGotoLastMember.AutoActivate = true;
            this.npGotoLastMember.AutoUndo = false;
            this.npGotoLastMember.CodeIssueMessage = null;
            this.npGotoLastMember.Description = "Navigates to last member of current type.";
            this.npGotoLastMember.Image = null;
            this.npGotoLastMember.NeedsSelection = false;
            this.npGotoLastMember.ParentMenu = "Structure";
            this.npGotoLastMember.ProviderName = "Last Member";
            this.npGotoLastMember.Register = true;
            this.npGotoLastMember.RequiresSubMenuChoice = false;
            this.npGotoLastMember.SupportsAsyncMode = false;
            this.npGotoLastMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoLastMember_CheckAvailability);
            this.npGotoLastMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoLastMember_Apply);
            // 
            // npGotoEnumElement
            // 
            this.npGotoEnumElement.ActionHintText = "";
            this.npGotoEnumElement.ApplicationSphere.CodeMoving = false;
            this.npGotoEnumElement.ApplicationSphere.CodeSimplification = false;
            this.npGotoEnumElement.ApplicationSphere.MemberSignature = false;
            this.npGotoEnumElement.AutoActivate = true;
            this.npGotoEnumElement.AutoUndo = false;
            this.npGotoEnumElement.CodeIssueMessage = null;
            this.npGotoEnumElement.Description = "Navigates to enum element of current enumeration.";
            this.npGotoEnumElement.Image = null;
            this.npGotoEnumElement.NeedsSelection = false;
            this.npGotoEnumElement.ParentMenu = "Structure";
            this.npGotoEnumElement.ProviderName = "Enum Element";
            this.npGotoEnumElement.Register = true;
            this.npGotoEnumElement.RequiresSubMenuChoice = false;
            this.npGotoEnumElement.SupportsAsyncMode = false;
            this.npGotoEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoEnumElement_CheckAvailability);
            this.npGotoEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoEnumElement_Apply);
            // 
            // npGotoNextEnumElement
            // 
            this.npGotoNextEnumElement.ActionHintText = "";
            this.npGotoNextEnumElement.ApplicationSphere.CodeMoving = false;
            this.npGotoNextEnumElement.ApplicationSphere.CodeSimplification = false;
            this.npGotoNextEnumElement.ApplicationSphere.MemberSignature = false;
            this.npGotoNextEnumElement.AutoActivate = true;
            this.npGotoNextEnumElement.AutoUndo = false;
            this.npGotoNextEnumElement.CodeIssueMessage = null;
            this.npGotoNextEnumElement.Description = "Navigates to next enum element.";
            this.npGotoNextEnumElement.Image = null;
            this.npGotoNextEnumElement.NeedsSelection = false;
            this.npGotoNextEnumElement.ParentMenu = "Structure";
            this.npGotoNextEnumElement.ProviderName = "Next Enum Element";
            this.npGotoNextEnumElement.Register = true;
            this.npGotoNextEnumElement.RequiresSubMenuChoice = false;
            this.npGotoNextEnumElement.SupportsAsyncMode = false;
            this.npGotoNextEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoNextEnumElement_CheckAvailability);
            this.npGotoNextEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoNextEnumElement_Apply);
            // 
            // npGoToNextMember
            // 
            this.npGoToNextMember.ActionHintText = "";
            this.npGoToNextMember.ApplicationSphere.CodeMoving = false;
            this.npGoToNextMember.ApplicationSphere.CodeSimplification = false;
            this.npGoToNextMember.ApplicationSphere.MemberSignature = false;
            this.npGoToNextMember.AutoActivate = true;
            this.npGoToNextMember.AutoUndo = false;
            this.npGoToNextMember.CodeIssueMessage = null;
            this.npGoToNextMember.Description = "Navigates to next member.";
            this.npGoToNextMember.Image = null;
            this.npGoToNextMember.NeedsSelection = false;
            this.npGoToNextMember.ParentMenu = "Structure";
            this.npGoToNextMember.ProviderName = "Next Member";
            this.npGoToNextMember.Register = true;
            this.npGoToNextMember.RequiresSubMenuChoice = false;
            this.npGoToNextMember.SupportsAsyncMode = false;
            this.npGoToNextMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToNextMember_CheckAvailability);
            this.npGoToNextMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToNextMember_Apply);
            // 
            // npGotoPrevMember
            // 
            this.npGotoPrevMember.ActionHintText = "";
            this.npGotoPrevMember.ApplicationSphere.CodeMoving = false;
            this.npGotoPrevMember.ApplicationSphere.CodeSimplification = false;
            this.npGotoPrevMember.ApplicationSphere.MemberSignature = false;
            this.npGotoPrevMember.AutoActivate = true;
            this.npGotoPrevMember.AutoUndo = false;
            this.npGotoPrevMember.CodeIssueMessage = null;
            this.npGotoPrevMember.Description = "Navigates to previous member.";
            this.npGotoPrevMember.Image = null;
            this.npGotoPrevMember.NeedsSelection = false;
            this.npGotoPrevMember.ParentMenu = "Structure";
            this.npGotoPrevMember.ProviderName = "Previous Member";
            this.npGotoPrevMember.Register = true;
            this.npGotoPrevMember.RequiresSubMenuChoice = false;
            this.npGotoPrevMember.SupportsAsyncMode = false;
            this.npGotoPrevMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoPrevMember_CheckAvailability);
            this.npGotoPrevMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoPrevMember_Apply);
            // 
            // npGotoPrevEnumElement
            // 
            this.npGotoPrevEnumElement.ActionHintText = "";
            this.npGotoPrevEnumElement.ApplicationSphere.CodeMoving = false;
            this.npGotoPrevEnumElement.ApplicationSphere.CodeSimplification = false;
            this.npGotoPrevEnumElement.ApplicationSphere.MemberSignature = false;
            this.npGotoPrevEnumElement.AutoActivate = true;
            this.npGotoPrevEnumElement.AutoUndo = false;
            this.npGotoPrevEnumElement.CodeIssueMessage = null;
            this.npGotoPrevEnumElement.Description = "Navigates to previous enum element.";
            this.npGotoPrevEnumElement.Image = null;
            this.npGotoPrevEnumElement.NeedsSelection = false;
            this.npGotoPrevEnumElement.ParentMenu = "Structure";
            this.npGotoPrevEnumElement.ProviderName = "Previous Enum Element";
            this.npGotoPrevEnumElement.Register = true;
            this.npGotoPrevEnumElement.RequiresSubMenuChoice = false;
            this.npGotoPrevEnumElement.SupportsAsyncMode = false;
            this.npGotoPrevEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoPrevEnumElement_CheckAvailability);
            this.npGotoPrevEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoPrevEnumElement_Apply);
            // 
            // npGotoStatements
            // 
            this.npGotoStatements.ActionHintText = "";
            this.npGotoStatements.ApplicationSphere.CodeMoving = false;
            this.npGotoStatements.ApplicationSphere.CodeSimplification = false;
            this.npGotoStatements.ApplicationSphere.MemberSignature = false;
            this.npGotoStatements.AutoActivate = true;
            this.npGotoStatements.AutoUndo = false;
            this.npGotoStatements.CodeIssueMessage = null;
            this.npGotoStatements.Description = "Navigates to statements in current scope.";
            this.npGotoStatements.Image = null;
            this.npGotoStatements.NeedsSelection = false;
            this.npGotoStatements.ParentMenu = "Structure";
            this.npGotoStatements.ProviderName = "Statements";
            this.npGotoStatements.Register = true;
            this.npGotoStatements.RequiresSubMenuChoice = false;
            this.npGotoStatements.SupportsAsyncMode = false;
            this.npGotoStatements.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoStatements_CheckAvailability);
            this.npGotoStatements.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoStatements_Apply);
            // 
            // npGoToFirstStatement
            // 
            this.npGoToFirstStatement.ActionHintText = "";
            this.npGoToFirstStatement.ApplicationSphere.CodeMoving = false;
            this.npGoToFirstStatement.ApplicationSphere.CodeSimplification = false;
            this.npGoToFirstStatement.ApplicationSphere.MemberSignature = false;
            this.npGoToFirstStatement.AutoActivate = true;
            this.npGoToFirstStatement.AutoUndo = false;
            this.npGoToFirstStatement.CodeIssueMessage = null;
            this.npGoToFirstStatement.Description = "Navigates to first statement.";
            this.npGoToFirstStatement.Image = null;
            this.npGoToFirstStatement.NeedsSelection = false;
            this.npGoToFirstStatement.ParentMenu = "Structure";
            this.npGoToFirstStatement.ProviderName = "First Statement";
            this.npGoToFirstStatement.Register = true;
            this.npGoToFirstStatement.RequiresSubMenuChoice = false;
            this.npGoToFirstStatement.SupportsAsyncMode = false;
            this.npGoToFirstStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToFirstStatement_CheckAvailability);
            this.npGoToFirstStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToFirstStatement_Apply);
            // 
            // npGotoLastStatement
            // 
            this.npGotoLastStatement.ActionHintText = "";
            this.npGotoLastStatement.ApplicationSphere.CodeMoving = false;
            this.npGotoLastStatement.ApplicationSphere.CodeSimplification = false;
            this.npGotoLastStatement.ApplicationSphere.MemberSignature = false;
            this.npGotoLastStatement.AutoActivate = true;
            this.npGotoLastStatement.AutoUndo = false;
            this.npGotoLastStatement.CodeIssueMessage = null;
            this.npGotoLastStatement.Description = "Navigates to last statement.";
            this.npGotoLastStatement.Image = null;
            this.npGotoLastStatement.NeedsSelection = false;
            this.npGotoLastStatement.ParentMenu = "Structure";
            this.npGotoLastStatement.ProviderName = "Last Statement";
            this.npGotoLastStatement.Register = true;
            this.npGotoLastStatement.RequiresSubMenuChoice = false;
            this.npGotoLastStatement.SupportsAsyncMode = false;
            this.npGotoLastStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoLastStatement_CheckAvailability);
            this.npGotoLastStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoLastStatement_Apply);
            // 
            // npGotoNextStatement
            // 
            this.npGotoNextStatement.ActionHintText = "";
            this.npGotoNextStatement.ApplicationSphere.CodeMoving = false;
            this.npGotoNextStatement.ApplicationSphere.CodeSimplification = false;
            this.npGotoNextStatement.ApplicationSphere.MemberSignature = false;
            this.npGotoNextStatement.AutoActivate = true;
            this.npGotoNextStatement.AutoUndo = false;
            this.npGotoNextStatement.CodeIssueMessage = null;
            this.npGotoNextStatement.Description = "Navigates to next statement.";
            this.npGotoNextStatement.Image = null;
            this.npGotoNextStatement.NeedsSelection = false;
            this.npGotoNextStatement.ParentMenu = "Structure";
            this.npGotoNextStatement.ProviderName = "Next Statement";
            this.npGotoNextStatement.Register = true;
            this.npGotoNextStatement.RequiresSubMenuChoice = false;
            this.npGotoNextStatement.SupportsAsyncMode = false;
            this.npGotoNextStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoNextStatement_CheckAvailability);
            this.npGotoNextStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoNextStatement_Apply);
            // 
            // npGotoPrevStatement
            // 
            this.npGotoPrevStatement.ActionHintText = "";
            this.npGotoPrevStatement.ApplicationSphere.CodeMoving = false;
            this.npGotoPrevStatement.ApplicationSphere.CodeSimplification = false;
            this.npGotoPrevStatement.ApplicationSphere.MemberSignature = false;
            this.npGotoPrevStatement.AutoActivate = true;
            this.npGotoPrevStatement.AutoUndo = false;
            this.npGotoPrevStatement.CodeIssueMessage = null;
            this.npGotoPrevStatement.Description = "Navigates to previous statement.";
            this.npGotoPrevStatement.Image = null;
            this.npGotoPrevStatement.NeedsSelection = false;
            this.npGotoPrevStatement.ParentMenu = "Structure";
            this.npGotoPrevStatement.ProviderName = "Previous Statement";
            this.npGotoPrevStatement.Register = true;
            this.npGotoPrevStatement.RequiresSubMenuChoice = false;
            this.npGotoPrevStatement.SupportsAsyncMode = false;
            this.npGotoPrevStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoPrevStatement_CheckAvailability);
            this.npGotoPrevStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoPrevStatement_Apply);
            // 
            // npGotoParentMember
            // 
            this.npGotoParentMember.ActionHintText = "";
            this.npGotoParentMember.ApplicationSphere.CodeMoving = false;
            this.npGotoParentMember.ApplicationSphere.CodeSimplification = false;
            this.npGotoParentMember.ApplicationSphere.MemberSignature = false;
            this.npGotoParentMember.AutoActivate = true;
            this.npGotoParentMember.AutoUndo = false;
            this.npGotoParentMember.CodeIssueMessage = null;
            this.npGotoParentMember.Description = "Navigates to parent member.";
            this.npGotoParentMember.Image = null;
            this.npGotoParentMember.NeedsSelection = false;
            this.npGotoParentMember.ParentMenu = "Structure";
            this.npGotoParentMember.ProviderName = "Parent Member";
            this.npGotoParentMember.Register = true;
            this.npGotoParentMember.RequiresSubMenuChoice = false;
            this.npGotoParentMember.SupportsAsyncMode = false;
            this.npGotoParentMember.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoParentMember_CheckAvailability);
            this.npGotoParentMember.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoParentMember_Apply);
            // 
            // npGotoParentType
            // 
            this.npGotoParentType.ActionHintText = "";
            this.npGotoParentType.ApplicationSphere.CodeMoving = false;
            this.npGotoParentType.ApplicationSphere.CodeSimplification = false;
            this.npGotoParentType.ApplicationSphere.MemberSignature = false;
            this.npGotoParentType.AutoActivate = true;
            this.npGotoParentType.AutoUndo = false;
            this.npGotoParentType.CodeIssueMessage = null;
            this.npGotoParentType.Description = "Navigates to parent type.";
            this.npGotoParentType.Image = null;
            this.npGotoParentType.NeedsSelection = false;
            this.npGotoParentType.ParentMenu = "Structure";
            this.npGotoParentType.ProviderName = "Parent Type";
            this.npGotoParentType.Register = true;
            this.npGotoParentType.RequiresSubMenuChoice = false;
            this.npGotoParentType.SupportsAsyncMode = false;
            this.npGotoParentType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoParentType_CheckAvailability);
            this.npGotoParentType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoParentType_Apply);
            // 
            // actJumpNext
            // 
            this.actJumpNext.ActionName = "JumpNext";
            this.actJumpNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actJumpNext.ImageBackColor = System.Drawing.Color.Empty;
            this.actJumpNext.ToolbarItem.ButtonIsPressed = false;
            this.actJumpNext.ToolbarItem.Caption = null;
            this.actJumpNext.ToolbarItem.Image = null;
            this.actJumpNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actJumpNext_Execute);
            // 
            // bfCurrentActive
            // 
            this.bfCurrentActive.Text = null;
            // 
            // actJumpPrev
            // 
            this.actJumpPrev.ActionName = "JumpPrev";
            this.actJumpPrev.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actJumpPrev.ImageBackColor = System.Drawing.Color.Empty;
            this.actJumpPrev.ToolbarItem.ButtonIsPressed = false;
            this.actJumpPrev.ToolbarItem.Caption = null;
            this.actJumpPrev.ToolbarItem.Image = null;
            this.actJumpPrev.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actJumpPrev_Execute);
            // 
            // stpNavigations
            // 
            this.stpNavigations.Description = "Jump to";
            this.stpNavigations.Image = null;
            this.stpNavigations.ImageBackColor = System.Drawing.Color.Empty;
            this.stpNavigations.ImageIndex = 413;
            this.stpNavigations.MenuOrder = 0;
            this.stpNavigations.ProviderName = "Jump to";
            this.stpNavigations.Register = true;
            this.stpNavigations.ShowInContextMenu = true;
            this.stpNavigations.ShowInPopupMenu = false;
            this.stpNavigations.GetSmartTagItems += new DevExpress.CodeRush.Core.GetSmartTagItemsEventHandler(this.stpNavigations_GetSmartTagItems);
            this.stpNavigations.GetSmartTagItemColors += new DevExpress.CodeRush.Core.GetSmartTagItemColorsEventHandler(this.stpNavigations_GetSmartTagItemColors);
            this.stpNavigations.GetSmartTagContentProviders += new DevExpress.CodeRush.Core.GetSmartTagContentProvidersEventHanldler(this.stpNavigations_GetSmartTagContentProviders);
            this.stpNavigations.CheckSmartTagAvailability += new DevExpress.CodeRush.Core.CheckSmartTagAvailabilityEventHandler(this.stpNavigations_CheckSmartTagAvailability);
            // 
            // npGoToAbstractMemberAncestor
            // 
            this.npGoToAbstractMemberAncestor.ActionHintText = "";
            this.npGoToAbstractMemberAncestor.ApplicationSphere.CodeMoving = false;
            this.npGoToAbstractMemberAncestor.ApplicationSphere.CodeSimplification = false;
            this.npGoToAbstractMemberAncestor.ApplicationSphere.MemberSignature = false;
            this.npGoToAbstractMemberAncestor.AutoActivate = true;
            this.npGoToAbstractMemberAncestor.AutoUndo = false;
            this.npGoToAbstractMemberAncestor.CodeIssueMessage = null;
            this.npGoToAbstractMemberAncestor.Description = "Navigates to abstract ancestor of current member.";
            this.npGoToAbstractMemberAncestor.Image = null;
            this.npGoToAbstractMemberAncestor.NeedsSelection = false;
            this.npGoToAbstractMemberAncestor.ParentMenu = null;
            this.npGoToAbstractMemberAncestor.ProviderName = "Abstract Member Ancestor";
            this.npGoToAbstractMemberAncestor.Register = true;
            this.npGoToAbstractMemberAncestor.RequiresSubMenuChoice = false;
            this.npGoToAbstractMemberAncestor.SupportsAsyncMode = false;
            this.npGoToAbstractMemberAncestor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGoToAbstractMemberAncestor_CheckAvailability);
            this.npGoToAbstractMemberAncestor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGoToAbstractMemberAncestor_Apply);
            // 
            // npJumpToImplementations
            // 
            this.npJumpToImplementations.ActionHintText = "";
            this.npJumpToImplementations.ApplicationSphere.CodeMoving = false;
            this.npJumpToImplementations.ApplicationSphere.CodeSimplification = false;
            this.npJumpToImplementations.ApplicationSphere.MemberSignature = false;
            this.npJumpToImplementations.AutoActivate = true;
            this.npJumpToImplementations.AutoUndo = false;
            this.npJumpToImplementations.CodeIssueMessage = null;
            this.npJumpToImplementations.Description = "Navigates to implementations of this member.";
            this.npJumpToImplementations.Image = null;
            this.npJumpToImplementations.NeedsSelection = false;
            this.npJumpToImplementations.ParentMenu = null;
            this.npJumpToImplementations.ProviderName = "Implementations";
            this.npJumpToImplementations.Register = true;
            this.npJumpToImplementations.RequiresSubMenuChoice = false;
            this.npJumpToImplementations.SupportsAsyncMode = false;
            this.npJumpToImplementations.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npJumpToImplementations_CheckAvailability);
            this.npJumpToImplementations.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npJumpToImplementations_Apply);
            // 
            // npGotoMvcView
            // 
            this.npGotoMvcView.ActionHintText = "";
            this.npGotoMvcView.ApplicationSphere.CodeMoving = false;
            this.npGotoMvcView.ApplicationSphere.CodeSimplification = false;
            this.npGotoMvcView.ApplicationSphere.MemberSignature = false;
            this.npGotoMvcView.AutoActivate = true;
            this.npGotoMvcView.AutoUndo = false;
            this.npGotoMvcView.CodeIssueMessage = null;
            this.npGotoMvcView.Description = "Navigates to the corresponding MVC view.";
            this.npGotoMvcView.Image = null;
            this.npGotoMvcView.NeedsSelection = false;
            this.npGotoMvcView.ParentMenu = null;
            this.npGotoMvcView.ProviderName = "MVC View";
            this.npGotoMvcView.Register = true;
            this.npGotoMvcView.RequiresSubMenuChoice = false;
            this.npGotoMvcView.SupportsAsyncMode = false;
            this.npGotoMvcView.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoMvcView_CheckAvailability);
            this.npGotoMvcView.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoMvcView_Apply);
            // 
            // npGotoAction
            // 
            this.npGotoAction.ActionHintText = "";
            this.npGotoAction.ApplicationSphere.CodeMoving = false;
            this.npGotoAction.ApplicationSphere.CodeSimplification = false;
            this.npGotoAction.ApplicationSphere.MemberSignature = false;
            this.npGotoAction.AutoActivate = true;
            this.npGotoAction.AutoUndo = false;
            this.npGotoAction.CodeIssueMessage = null;
            this.npGotoAction.Description = "Navigates to the corresponding MVC action.";
            this.npGotoAction.Image = null;
            this.npGotoAction.NeedsSelection = false;
            this.npGotoAction.ParentMenu = null;
            this.npGotoAction.ProviderName = "MVC Action";
            this.npGotoAction.Register = true;
            this.npGotoAction.RequiresSubMenuChoice = false;
            this.npGotoAction.SupportsAsyncMode = false;
            this.npGotoAction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoAction_CheckAvailability);
            this.npGotoAction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoAction_Apply);
            // 
            // npGotoController
            // 
            this.npGotoController.ActionHintText = "";
            this.npGotoController.ApplicationSphere.CodeMoving = false;
            this.npGotoController.ApplicationSphere.CodeSimplification = false;
            this.npGotoController.ApplicationSphere.MemberSignature = false;
            this.npGotoController.AutoActivate = true;
            this.npGotoController.AutoUndo = false;
            this.npGotoController.CodeIssueMessage = null;
            this.npGotoController.Description = "Navigates to the corresponding MVC controller.";
            this.npGotoController.Image = null;
            this.npGotoController.NeedsSelection = false;
            this.npGotoController.ParentMenu = null;
            this.npGotoController.ProviderName = "MVC Controller";
            this.npGotoController.Register = true;
            this.npGotoController.RequiresSubMenuChoice = false;
            this.npGotoController.SupportsAsyncMode = false;
            this.npGotoController.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoController_CheckAvailability);
            this.npGotoController.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoController_Apply);
            // 
            // npGotoPartialView
            // 
            this.npGotoPartialView.ActionHintText = "";
            this.npGotoPartialView.ApplicationSphere.CodeMoving = false;
            this.npGotoPartialView.ApplicationSphere.CodeSimplification = false;
            this.npGotoPartialView.ApplicationSphere.MemberSignature = false;
            this.npGotoPartialView.AutoActivate = true;
            this.npGotoPartialView.AutoUndo = false;
            this.npGotoPartialView.CodeIssueMessage = null;
            this.npGotoPartialView.Description = "Navigates to the corresponding MVC partial view.";
            this.npGotoPartialView.Image = null;
            this.npGotoPartialView.NeedsSelection = false;
            this.npGotoPartialView.ParentMenu = null;
            this.npGotoPartialView.ProviderName = "Partial View";
            this.npGotoPartialView.Register = true;
            this.npGotoPartialView.RequiresSubMenuChoice = false;
            this.npGotoPartialView.SupportsAsyncMode = false;
            this.npGotoPartialView.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoPartialView_CheckAvailability);
            this.npGotoPartialView.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoPartialView_Apply);
            // 
            // npGotoEditorTemplate
            // 
            this.npGotoEditorTemplate.ActionHintText = "";
            this.npGotoEditorTemplate.ApplicationSphere.CodeMoving = false;
            this.npGotoEditorTemplate.ApplicationSphere.CodeSimplification = false;
            this.npGotoEditorTemplate.ApplicationSphere.MemberSignature = false;
            this.npGotoEditorTemplate.AutoActivate = true;
            this.npGotoEditorTemplate.AutoUndo = false;
            this.npGotoEditorTemplate.CodeIssueMessage = null;
            this.npGotoEditorTemplate.Description = "Navigates to the corresponding MVC editor template.";
            this.npGotoEditorTemplate.Image = null;
            this.npGotoEditorTemplate.NeedsSelection = false;
            this.npGotoEditorTemplate.ParentMenu = null;
            this.npGotoEditorTemplate.ProviderName = "Editor Template";
            this.npGotoEditorTemplate.Register = true;
            this.npGotoEditorTemplate.RequiresSubMenuChoice = false;
            this.npGotoEditorTemplate.SupportsAsyncMode = false;
            this.npGotoEditorTemplate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoEditorTemplate_CheckAvailability);
            this.npGotoEditorTemplate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoEditorTemplate_Apply);
            // 
            // npGotoRenderSection
            // 
            this.npGotoRenderSection.ActionHintText = "";
            this.npGotoRenderSection.ApplicationSphere.CodeMoving = false;
            this.npGotoRenderSection.ApplicationSphere.CodeSimplification = false;
            this.npGotoRenderSection.ApplicationSphere.MemberSignature = false;
            this.npGotoRenderSection.AutoActivate = true;
            this.npGotoRenderSection.AutoUndo = false;
            this.npGotoRenderSection.CodeIssueMessage = null;
            this.npGotoRenderSection.Description = "Navigates to a layout page that contains a corresponding RenderSection call";
            this.npGotoRenderSection.Image = null;
            this.npGotoRenderSection.NeedsSelection = false;
            this.npGotoRenderSection.ParentMenu = null;
            this.npGotoRenderSection.ProviderName = "Render Section";
            this.npGotoRenderSection.Register = true;
            this.npGotoRenderSection.RequiresSubMenuChoice = false;
            this.npGotoRenderSection.SupportsAsyncMode = false;
            this.npGotoRenderSection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoRenderSection_CheckAvailability);
            this.npGotoRenderSection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoRenderSection_Apply);
            // 
            // npGotoRazorSection
            // 
            this.npGotoRazorSection.ActionHintText = "";
            this.npGotoRazorSection.ApplicationSphere.CodeMoving = false;
            this.npGotoRazorSection.ApplicationSphere.CodeSimplification = false;
            this.npGotoRazorSection.ApplicationSphere.MemberSignature = false;
            this.npGotoRazorSection.AutoActivate = true;
            this.npGotoRazorSection.AutoUndo = false;
            this.npGotoRazorSection.CodeIssueMessage = null;
            this.npGotoRazorSection.Description = "Navigates to the first available View page that contains a corresponding Razor section declaration";
            this.npGotoRazorSection.Image = null;
            this.npGotoRazorSection.NeedsSelection = false;
            this.npGotoRazorSection.ParentMenu = null;
            this.npGotoRazorSection.ProviderName = "Razor Section";
            this.npGotoRazorSection.Register = true;
            this.npGotoRazorSection.RequiresSubMenuChoice = false;
            this.npGotoRazorSection.SupportsAsyncMode = false;
            this.npGotoRazorSection.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoRazorSection_CheckAvailability);
            this.npGotoRazorSection.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoRazorSection_Apply);
            // 
            // npInstantiations
            // 
            this.npInstantiations.ActionHintText = "";
            this.npInstantiations.ApplicationSphere.CodeMoving = false;
            this.npInstantiations.ApplicationSphere.CodeSimplification = false;
            this.npInstantiations.ApplicationSphere.MemberSignature = false;
            this.npInstantiations.AutoActivate = true;
            this.npInstantiations.AutoUndo = false;
            this.npInstantiations.CodeIssueMessage = null;
            this.npInstantiations.Description = "Navigates to type instantiations.";
            this.npInstantiations.Image = null;
            this.npInstantiations.NeedsSelection = false;
            this.npInstantiations.ParentMenu = null;
            this.npInstantiations.ProviderName = "Instantiations";
            this.npInstantiations.Register = true;
            this.npInstantiations.RequiresSubMenuChoice = false;
            this.npInstantiations.SupportsAsyncMode = false;
            this.npInstantiations.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npInstantiations_CheckAvailability);
            this.npInstantiations.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npInstantiations_Apply);
            // 
            // actNavigateLast
            // 
            this.actNavigateLast.ActionName = "NavigateLast";
            this.actNavigateLast.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actNavigateLast.Description = "Executes the last applied navigation provider.";
            this.actNavigateLast.ImageBackColor = System.Drawing.Color.Empty;
            navigateLastProviderNameParameter.DefaultValue = "";
            navigateLastProviderNameParameter.Description = "Navigation provider name to execute.";
            navigateLastProviderNameParameter.Name = "providerName";
            navigateLastProviderNameParameter.Optional = false;
            this.actNavigateLast.Parameters.Add(navigateLastProviderNameParameter);
            this.actNavigateLast.ToolbarItem.ButtonIsPressed = false;
            this.actNavigateLast.ToolbarItem.Caption = null;
            this.actNavigateLast.ToolbarItem.Image = null;
            this.actNavigateLast.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actNavigateLast_Execute);
            this.actNavigateLast.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actNavigateLast_CheckAvailability);
            // 
            // npGotoOverridesWithinAncestors
            // 
            this.npGotoOverridesWithinAncestors.ActionHintText = "";
            this.npGotoOverridesWithinAncestors.ApplicationSphere.CodeMoving = false;
            this.npGotoOverridesWithinAncestors.ApplicationSphere.CodeSimplification = false;
            this.npGotoOverridesWithinAncestors.ApplicationSphere.MemberSignature = false;
            this.npGotoOverridesWithinAncestors.AutoActivate = true;
            this.npGotoOverridesWithinAncestors.AutoUndo = false;
            this.npGotoOverridesWithinAncestors.CodeIssueMessage = null;
            this.npGotoOverridesWithinAncestors.Description = "Navigates to base overrides of current member.";
            this.npGotoOverridesWithinAncestors.Image = null;
            this.npGotoOverridesWithinAncestors.NeedsSelection = false;
            this.npGotoOverridesWithinAncestors.ParentMenu = null;
            this.npGotoOverridesWithinAncestors.ProviderName = "Base Overrides";
            this.npGotoOverridesWithinAncestors.Register = true;
            this.npGotoOverridesWithinAncestors.RequiresSubMenuChoice = false;
            this.npGotoOverridesWithinAncestors.SupportsAsyncMode = false;
            this.npGotoOverridesWithinAncestors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.npGotoOverridesWithinAncestors_CheckAvailability);
            this.npGotoOverridesWithinAncestors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.npGotoOverridesWithinAncestors_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoAncestor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavigate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToBaseTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToDescendants)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverrides)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToExits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstChild)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToParent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToBaseWithinAncestors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverloads)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToOverloadsWithinAncestors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToVirtualAncestor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToImplementors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoMemebers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoNextEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToNextMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoStatements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToFirstStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoLastStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoNextStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPrevStatement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoParentMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoParentType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actJumpNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actJumpPrev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stpNavigations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGoToAbstractMemberAncestor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npJumpToImplementations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoMvcView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoAction)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoPartialView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoEditorTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoRenderSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoRazorSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npInstantiations)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actNavigateLast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.npGotoOverridesWithinAncestors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
