/*
 * Offers a CodeRush refactoring that turns one initialized variable or field into a constant with
 * the same name, type and initializer. The designer setup wires three provider events.
 * CheckAvailability decides whether the refactoring is offered, PreparePreview strikes out the old
 * declaration and shows its replacement, and Apply rewrites the file. PreparePreview and Apply
 * both use GetActiveVariable to find the declaration and GetNewVariableCode to build the const
 * text, so the preview shows exactly what Apply writes.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;

namespace Refactor_Declarations
{
    /// <summary>
    /// Plug-in whose only provider is rpConvertToConstant; all behaviour runs through that
    /// provider's event handlers.
    /// </summary>
    public class ConvertToConstantPlugIn : StandardPlugIn
    {
        #region Designer generated code
        /// <summary>
        /// Container that owns rpConvertToConstant, which is created with it in
        /// InitializeComponent, so disposing it in Dispose also disposes the provider.
        /// </summary>
        private IContainer components = null;
        private RefactoringProvider rpConvertToConstant;
        #region InitializePlugIn/FinalizePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        InitializedVariable GetActiveVariable(LanguageElement element)
        {
            if (element == null)
                return null;

            InitializedVariable variable = element as InitializedVariable;
            if (variable == null)
                variable = element.GetParent(LanguageElementType.Variable) as InitializedVariable;
            return variable;
        }

        bool IsValidSelection(Variable variable, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (variable == null)
                return false;
            SourceRange nameRange = variable.NameRange;
            // With a selection, it must cover exactly the name range. Without one, the caret only
            // has to lie within the name.
            return selectionExists ? (nameRange == selectionRange) : nameRange.Contains(caret);
        }

        string GetNewVariableCode(InitializedVariable variable)
        {
            //create a const of this variable
            Const csharpConst = new Const(variable.Name);
            TypeReferenceExpression variableType = variable.MemberTypeReference;
            if (variableType != null)
                csharpConst.MemberTypeReference = variableType.Clone() as TypeReferenceExpression;
            csharpConst.MemberType = variable.MemberType;
            // Clone is called on the initializer without a null check, so this relies on the
            // variable being an InitializedVariable that has an expression.
            csharpConst.Expression = variable.Expression.Clone() as Expression;
            //copy the visibility of fields that declare it explicitly
            if (variable.IsField && !variable.IsDefaultVisibility)
                csharpConst.Visibility = variable.Visibility;
            //generate
            string newCodeText = CodeRush.Language.GenerateElement(csharpConst); //Element->language-specific conversion
            // Dropping the trailing line break keeps the replacement from adding an extra line
            // when it is substituted for the variable's range.
            newCodeText = CodeRush.StrUtil.RemoveLastLineTerminator(newCodeText); //remove special symbols
            return newCodeText;
        }
        #endregion

        private void rpConvertToConstant_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (ea.TextView == null || ea.TextView.FileNode == null)
                return;
            //there must be an active variable
            InitializedVariable variable = GetActiveVariable(ea.Element);
            if (variable == null)
                return;
            //it must not be part of a declaration list
            if (variable.IsInDeclarationList)
                return;
            //the selection or the caret must be on the variable name
            bool isValidSelection = IsValidSelection(variable, ea.SelectionExists, ea.SelectionRange, ea.Caret);
            if (!isValidSelection)
                return;
            //the variable must exist in the snapshot structure
            IElement realVariable = LiteModelUtils.FindElementInSnapshotStructure(variable);
            if (realVariable == null)
                return;
            // Once the local checks pass, the final decision goes to CodeRush.Content.IsAvailable,
            // which is given the snapshot element rather than the parsed one.
            ea.Available = CodeRush.Content.IsAvailable(this.rpConvertToConstant, realVariable);
        }

        private void rpConvertToConstant_Apply(object sender, ApplyContentEventArgs ea)
        {
            InitializedVariable variable = GetActiveVariable(ea.Element);
            if (variable == null)
                return;                         

            // The compound action groups the edits under the provider's display name. The finally
            // block closes it whether or not the edits throw.
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(this.rpConvertToConstant.DisplayName, true);
            try
            {
                string newCodeText = GetNewVariableCode(variable);
                //move the caret before closing compound action
                SourcePoint oldVariableStart = variable.NameRange.Start;

                //apply changes
                SourceFile file = ea.TextView.FileNode as SourceFile;
                FileChangeCollection changes = new FileChangeCollection();
                // The whole declaration range, not just the name, is replaced by the generated
                // const text.
                changes.Add(new FileChange(file.Name, variable.Range, newCodeText));
                CodeRush.File.ApplyChanges(changes, true, new DefaultFileChangeProcessor());

                //the name is now preceded by the const keyword
                SourcePoint newVariableStart = new SourcePoint(oldVariableStart.Line, oldVariableStart.Offset + "const ".Length);
                CodeRush.Caret.MoveTo(newVariableStart, false);
            }
            catch (Exception exception)
            {
                // Exceptions are logged and swallowed here, so a failed apply does not propagate
                // to the host.
                DevExpress.Refactor.Diagnostics.Log.SendException(exception);
            }
            finally
            {
                compoundAction.Close();
            }
        }

        private void rpConvertToConstant_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            InitializedVariable variable = GetActiveVariable(ea.Element);
            if (variable == null)
                return;
            SourceRange variableOldPosition = variable.Range;
            string newCodeText = GetNewVariableCode(variable);
            // Tags are stripped only for the preview text; Apply writes the text as
            // GetNewVariableCode returns it.
            CodeRush.StrUtil.RemoveTagsForPreview(ref newCodeText);
            ea.AddStrikethrough(variableOldPosition);
            ea.AddCodePreview(variableOldPosition.Start, newCodeText);
        }
        #endregion

        public ConvertToConstantPlugIn()
        {
            InitializeComponent();

            // Set after InitializeComponent, because that method assigns null to CodeIssueMessage
            // and would otherwise overwrite this message.
            rpConvertToConstant.CodeIssueMessage = "Declaration can be a constant";
        }

        #region Component Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null)
                components.Dispose();
            base.Dispose( disposing );
        }

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(ConvertToConstantPlugIn));
            this.rpConvertToConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToConstant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToConstant
            // 
            this.rpConvertToConstant.ActionHintText = "";
            this.rpConvertToConstant.AutoActivate = true;
            this.rpConvertToConstant.AutoUndo = true;
            this.rpConvertToConstant.CodeIssueMessage = null;
            this.rpConvertToConstant.Description = "Converts this declaration into a constant.";
            this.rpConvertToConstant.NeedsSelection = false;
            this.rpConvertToConstant.ProviderName = "Convert to Constant";
            this.rpConvertToConstant.Register = true;
            this.rpConvertToConstant.SupportsAsyncMode = false;
            this.rpConvertToConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToConstant_Apply);
            this.rpConvertToConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToConstant_CheckAvailability);
            this.rpConvertToConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToConstant_PreparePreview);

            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToConstant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
