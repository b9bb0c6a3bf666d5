/*
 * A CodeRush plug-in exposing a refactoring provider for removing assignments to value parameters
 * in C#, C/C++ and Basic. A RemoveRefactoring instance is created on each text document activation
 * and dropped on deactivation; the provider's handlers use it. CheckAvailability initializes it
 * for the caret, and PreparePreview draws its declaration and strikes out its reference ranges.
 * Apply runs it between the provider's Activate and Deactivate.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

using System.Drawing;

namespace Refactor_Temps.SplitTemporaryVariable
{
	[ Designer("DevExpress.CodeRush.Extensions.Refactor.RefactorDesigner,DevExpress.CodeRush.Extensions") ]
	public class RemoveAssignmentsToParameters : StandardPlugIn
	{
		private DevExpress.Refactor.Core.RefactoringProvider rpRemoveAssignmentsToParameters;
		private DevExpress.CodeRush.PlugInCore.ActionHint ahRemove;
		private System.ComponentModel.IContainer components;

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region InitializeComponent
		/// <summary>
		/// BeginInit and EndInit bracket the property setup; the provider's Apply event is routed
		/// to rpRemoveAssignmentsToParameters_Execute.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            rpRemoveAssignmentsToParameters = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ahRemove = new DevExpress.CodeRush.PlugInCore.ActionHint(components);
            ((System.ComponentModel.ISupportInitialize)(rpRemoveAssignmentsToParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ahRemove)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // rpRemoveAssignmentsToParameters
            // 
            this.rpRemoveAssignmentsToParameters.ActionHintText = "";
            this.rpRemoveAssignmentsToParameters.AutoActivate = true;
            this.rpRemoveAssignmentsToParameters.AutoUndo = true;
            this.rpRemoveAssignmentsToParameters.Description = "$Removes assignments to value parameters, declaring a new local at the first assi" +
                "gnment.";
            this.rpRemoveAssignmentsToParameters.ProviderName = "Remove Assignments to Parameter";
            this.rpRemoveAssignmentsToParameters.Register = true;
            this.rpRemoveAssignmentsToParameters.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveAssignmentsToParameters_CheckAvailability);
            this.rpRemoveAssignmentsToParameters.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveAssignmentsToParameters_PreparePreview);
            this.rpRemoveAssignmentsToParameters.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpRemoveAssignmentsToParameters_LanguageSupported);
            this.rpRemoveAssignmentsToParameters.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveAssignmentsToParameters_Execute);
            // 
            // ahRemove
            // 
            this.ahRemove.Color = System.Drawing.Color.Red;
            this.ahRemove.Feature = null;
            this.ahRemove.OptionsPath = null;
            this.ahRemove.ResetDisplayCountOnStartup = false;
            this.ahRemove.Text = "$Remove Assignments";
            // 
            // RemoveAssignmentsToParameters
            // 
            this.TextDocumentActivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.RemoveAssignmentToParametersPlugIn_TextDocumentActivated);
            this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.RemoveAssignmentToParametersPlugIn_TextDocumentDeactivated);
            ((System.ComponentModel.ISupportInitialize)(rpRemoveAssignmentsToParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ahRemove)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region Constructor, Menus, Components
		/// <summary>
		/// LoadUserInterfaceText must follow InitializeComponent, since it overwrites the
		/// designer's description and action hint text on the provider created there.
		/// </summary>
		public RemoveAssignmentsToParameters()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		private void LoadUserInterfaceText()
		{
			rpRemoveAssignmentsToParameters.Description = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.Description;
			rpRemoveAssignmentsToParameters.DisplayName = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.Name;

			// Refresh menu and shortcut captions.
			rpRemoveAssignmentsToParameters.ActionHintText = DevExpress.Refactor.Core.UI.RemoveAssignmentsToParameters.ActionHintText;
		}
		#endregion

        /// <summary>
        /// Relies on the caller having checked that _Refactoring is not null.
        /// </summary>
        private void ApplyRefactoring()
        {
            _Refactoring.Execute();
        }

        /// <summary>
        /// Handled set to true marks the language as supported; any ID other than the three listed
        /// leaves it false.
        /// </summary>
        private void rpRemoveAssignmentsToParameters_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (ea.LanguageID == "CSharp")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "C/C++")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "Basic")
            {
                ea.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Availability starts as None and is reset to None if any check throws. With a selection
        /// present, it must exactly cover the parameter or assignment. Initialize runs for the view
        /// before IsAvailable is read.
        /// </summary>
        private void rpRemoveAssignmentsToParameters_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.None;
            if( _Refactoring == null || CodeRush.Source == null )
                return;

            try
            {
                if (InformationUtils.GetActiveMember(ea.CodeActive) != null)
                {
                    if (InformationUtils.CaretIsOnAssignmentOrParameter(ea.CodeActive, ea.Caret))
                    {
                        if (ea.SelectionExists && !AssignmentOrParameterIsFullySelected(ea.CodeActive, ea.SelectionRange))
                        {
                            return;
                        }
                        _Refactoring.Initialize(ea.TextView, true);
                        if (_Refactoring.IsAvailable)
                        {
                            ea.Availability = RefactoringAvailability.Available;
                        }
                    }
                }
            }
            catch
            {
                ea.Availability = RefactoringAvailability.None;
            }
        }
        /// <summary>
        /// Takes the first match among the element as Param, the element as Assignment, its nearest
        /// Parameter parent and its nearest Assignment parent. Only an exact range match counts.
        /// </summary>
        private bool AssignmentOrParameterIsFullySelected(LanguageElement element, SourceRange selectionRange)
        {
            if(element == null)
                return false;

            LanguageElement activeVariable = element as Param;
            if( activeVariable == null )
            {
                activeVariable = element as Assignment;
            }
            if( activeVariable == null )
            {
                activeVariable = element.GetParent(LanguageElementType.Parameter) as Param;
            }
            if( activeVariable == null )
            {
                activeVariable = element.GetParent(LanguageElementType.Assignment) as Assignment;
            }
            if( activeVariable == null )
                return false;

            return activeVariable.Range == selectionRange;
        }
        /// <summary>
        /// The finally block makes Deactivate run even when the refactoring throws.
        /// </summary>
        private void rpRemoveAssignmentsToParameters_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            if( _Refactoring != null )
            {
                rpRemoveAssignmentsToParameters.Activate();
                try
                {
                    ApplyRefactoring();
                }
                finally
                {
                    rpRemoveAssignmentsToParameters.Deactivate();
                }
            }
        }
        /// <summary>
        /// A fresh instance replaces it on each document activation, so no state carries over from
        /// another document; it is null after deactivation.
        /// </summary>
        RemoveRefactoring _Refactoring;
        private void RemoveAssignmentToParametersPlugIn_TextDocumentDeactivated(DevExpress.CodeRush.Core.TextDocumentEventArgs e)
        {
            _Refactoring = null;
        }
        private void RemoveAssignmentToParametersPlugIn_TextDocumentActivated(DevExpress.CodeRush.Core.TextDocumentEventArgs e)
        {
            _Refactoring = new RemoveRefactoring();
        }

        /// <summary>
        /// Entries of ReferenceRanges are unboxed as SourceRange. Each range gets an insert symbol
        /// at its top and a strikethrough, after the new declaration code is previewed at
        /// DeclarationRange.Start.
        /// </summary>
        private void rpRemoveAssignmentsToParameters_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
        {
            if( InformationUtils.GetActiveMember(ea.CodeActive) == null )
                return;

            System.Collections.ArrayList references = _Refactoring.ReferenceRanges;
            if( references == null || references.Count == 0 )
                return;

            ea.AddCodePreview(_Refactoring.DeclarationRange.Start, _Refactoring.DeclarationCode, true);
            for( int i = 0; i < references.Count; i++ )
            {
                SourceRange range = (SourceRange)references[i];
                ea.AddInsertSymbol(range.Top);
                ea.AddStrikethrough(range);
            }
        }
	}
}
