/*
 * A CodeRush refactoring that breaks one method parameter into several parameters. The
 * availability check, the preview and the apply handler all go through VerifyAnalyzer.
 * VerifyAnalyzer stores its ParameterAnalyzeInstruction in a field, finding the parameter from a
 * member access on it, from a call argument, or from its declaration. The availability check
 * clears that field before it runs, so it always analyzes afresh. Preview and apply reuse the
 * stored analysis unless a parse, a document deactivation or an earlier apply has cleared it. Both
 * then build a ParameterDecomposeInstruction from it and pass it to the cascade replacement
 * manager.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core.Replacement;

namespace Refactor_DecomposeParameters
{
    public class Refactor_DecomposeParametersPlugIn : StandardPlugIn
    {
        //  This plugIn's main class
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
        private RefactoringProvider rpDecomposeParameters;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes to
        /// rpDecomposeParameters, which is still null until InitializeComponent creates it.
        /// </summary>
        public Refactor_DecomposeParametersPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// The Description set here is overwritten by LoadUserInterfaceText, which the constructor
        /// calls straight after this method.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpDecomposeParameters = new RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpDecomposeParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpDecomposeParameter
            // 
            rpDecomposeParameters.ActionHintText = "";
            rpDecomposeParameters.ApplicationSphere.CodeMoving = false;
            rpDecomposeParameters.ApplicationSphere.CodeSimplification = true;
            rpDecomposeParameters.ApplicationSphere.MemberSignature = true;
            rpDecomposeParameters.AutoActivate = true;
            rpDecomposeParameters.AutoUndo = false;
            rpDecomposeParameters.CodeIssueMessage = null;
            rpDecomposeParameters.Description = "$Break a single parameter into multiples";
            rpDecomposeParameters.Image = null;
            rpDecomposeParameters.NeedsSelection = false;
            rpDecomposeParameters.ParentMenu = null;
            rpDecomposeParameters.ProviderName = "Decompose Parameter";
            rpDecomposeParameters.Register = true;
            rpDecomposeParameters.RequiresSubMenuChoice = false;
            rpDecomposeParameters.SupportsAsyncMode = true;
            rpDecomposeParameters.CheckAvailability += new
                 CheckAvailabilityEventHandler(rpDecomposeParameters_CheckAvailability);


            rpDecomposeParameters.LanguageSupported += new
                LanguageSupportedEventHandler(rpDecomposeParameters_LanguageSupported);
            rpDecomposeParameters.Apply += new
                ApplyRefactoringEventHandler(rpDecomposeParameters_Apply);
            rpDecomposeParameters.PreparePreview += new
                PrepareRefactoringPreviewEventHandler(rpDecomposeParameters_PreparePreview);


            // 
            // this
            // 
            this.TextDocumentDeactivated += new DevExpress.CodeRush.Core.TextDocumentEventHandler(this.ehTextDocumentDeactivated);

            this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.ehAfterParse);



            ((System.ComponentModel.ISupportInitialize)(rpDecomposeParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// VB QualifiedExpression required: object.field, object.method
        /// </summary>
        private LanguageElement GetElementToReplace(LanguageElement languageElement, SourceRange selectionRange)
        {
            // With a real selection rather than a caret, the start of a qualified chain is swapped
            // for its end. For example, with "p.Name" selected and p as the element, the Name
            // reference is returned.
            if (!selectionRange.IsEmpty && !selectionRange.IsPoint)
                // Is selected quelifiedname
                if (languageElement is ReferenceExpressionBase && QualifiedExpressionHelper.GetStartElement(languageElement) == languageElement)
                    return QualifiedExpressionHelper.GetEndElement(languageElement);
            return languageElement;
        }

        public void LoadUserInterfaceText()
        {
            rpDecomposeParameters.DisplayName = DevExpress.Refactor.Core.UI.DecomposeParameter.Name;
            rpDecomposeParameters.Description = DevExpress.Refactor.Core.UI.DecomposeParameter.Description;
            rpDecomposeParameters.ActionHintText = DevExpress.Refactor.Core.UI.DecomposeParameter.ActionHintText;
        }

        private IElement GetDeclaration(ReferenceExpressionBase expression)
        {
            // For a method reference whose parent is a call, the declaration is looked up from the
            // whole call expression instead of the bare name.
            if (expression == null)
                return null;

            Expression expr = expression;
            if (expression is MethodReferenceExpression && expression.Parent is MethodCallExpression)
                expr = expression.Parent as Expression;

            return CodeRush.Source.GetDeclaration(expr);
        }

        /// <summary>
        /// For tuning method call (argument)
        /// </summary>
        /// <param name="paramIndex">param index for reference</param>
        private bool AnalyzeParamDeclaration(CascadeReplacementManager manager, Method method, int paramIndex)
        {
            // The field is cleared before the guard, so invalid input leaves no stale instruction
            // from an earlier analysis behind.
            _AnalyzeInstruction = null;
            if (method == null || paramIndex < 0 || manager == null)
                return false;

            _AnalyzeInstruction = new ParameterAnalyzeInstruction(method, paramIndex);
            // This result becomes _CanDecompose in VerifyAnalyzer; the instruction stays stored
            // even when the analysis fails.
            return manager.ApplyAnalyzeInstruction(method, _AnalyzeInstruction);
        }
        private bool AnalyzeArgument(CascadeReplacementManager manager, LanguageElement element, SourceRange selectionRange)
        {
            // If the selection covers the method reference found at the element, the search starts
            // again from that reference's parent, so the enclosing call is used instead.
            LanguageElement functionReference = CascadeReplacementManager.GetActiveMethodReference(element);
            if (functionReference != null && !selectionRange.IsPoint && selectionRange.Contains(functionReference.Range))
                functionReference = CascadeReplacementManager.GetActiveMethodReference(functionReference.Parent);
            if (functionReference == null)
                return false;

            Method method;
            // Maps the argument under the element to the index of its matching parameter in the
            // called method; a negative index means there is no match.
            int pos = CascadeReplacementManager.GetParameterIndexForActiveArgument(element, out method);
            if (method == null || pos < 0)
                return false;

            return AnalyzeParamDeclaration(manager, method, pos);
        }

        private bool AnalyzeParamDeclaration(CascadeReplacementManager manager, LanguageElement element, SourceRange selectionRange)
        {
            Method method = Utils.GetActiveMethod(element);
            if (method == null)
                return false;
            int pos = Utils.GetActiveParameterPos(element);
            if (pos < 0)
                return false;
            return AnalyzeParamDeclaration(manager, method, pos);
        }

        /// <summary>
        /// For tuning method or expression reference
        /// </summary>
        private bool AnalyzeParamReference(CascadeReplacementManager manager, Method method, ReferenceExpressionBase expresson)
        {
            _AnalyzeInstruction = null;
            if (manager == null || method == null || expresson == null)
                return false;

            // The expression must be the end of a qualified chain that starts elsewhere. In
            // "p.Name", p is the start and Name the expression; a bare "p" fails because its start
            // is the expression itself.
            Expression startExpression = QualifiedExpressionHelper.GetStartElement(expresson) as Expression;
            if (startExpression == null || startExpression == expresson)
                return false;
            // The start of the chain must resolve to a parameter, and the accessed member must
            // also resolve to a declaration.
            IParameterElement parameter = CodeRush.Source.GetDeclaration(startExpression) as IParameterElement;
            if (parameter == null)
                return false;
            if (CodeRush.Source.GetDeclaration(expresson) == null)
                return false;
            // The parameter's index comes from its declaration, not from the reference inside the
            // method body.
            int parameterPos = Utils.GetActiveParameterPos(parameter.ToLanguageElement());

            _AnalyzeInstruction = new ParameterAnalyzeInstruction(method, parameterPos, expresson);
            return manager.ApplyAnalyzeInstruction(method, _AnalyzeInstruction);
        }

        private bool AnalyzeParamReference(CascadeReplacementManager manager, LanguageElement element, SourceRange selectionRange)
        {
            Method method = Utils.GetActiveMethod(element);
            if (method == null)
                return false;

            ReferenceExpressionBase expression = element as ReferenceExpressionBase;
            if (expression == null)
                return false;

            // A non-point selection picks the last element of the chain. For example, selecting
            // "p.Address.City" from p analyzes City rather than Address.
            if (!selectionRange.IsEmpty && !selectionRange.IsPoint)
                expression = QualifiedExpressionHelper.GetEndElement(expression) as ReferenceExpressionBase;

            return AnalyzeParamReference(manager, method, expression);
        }


        /// <summary>
        /// The three strategies run in order, reference, then argument, then declaration, and the
        /// first that succeeds decides.
        /// </summary>
        private bool AnalyzeParameterOrExpression(CascadeReplacementManager manager, LanguageElement element, SourceRange selectionRange)
        {
            if (element == null)
                return false;

            if (AnalyzeParamReference(manager, element, selectionRange))
                return true;

            if (AnalyzeArgument(manager, element, selectionRange))
                return true;

            if (AnalyzeParamDeclaration(manager, element, selectionRange))
                return true;
            return false;
        }
        #region Fields

        /// <summary>
        /// Shared by the availability, preview and apply handlers. It is null whenever a fresh
        /// analysis is needed.
        /// </summary>
        ParameterAnalyzeInstruction _AnalyzeInstruction = null;
        /// <summary>
        /// Holds the result of the last analysis. It is only recomputed while _AnalyzeInstruction
        /// is null.
        /// </summary>
        bool _CanDecompose = false; // Cannot analyze

        #endregion
        private bool VerifyAnalyzer(CascadeReplacementManager manager, LanguageElement element, SourceRange selectionRange)
        {
            // With an instruction already stored, the earlier _CanDecompose is reused and no new
            // analysis runs.
            if (_AnalyzeInstruction == null)
                _CanDecompose = AnalyzeParameterOrExpression(manager, element, selectionRange);
            if (!_CanDecompose)
                return false;

            // A successful analysis is not enough: the instruction must also name a method
            // declaration and report that the parameter needs decomposing.
            return _AnalyzeInstruction != null && _AnalyzeInstruction.MethodDeclaration != null && _AnalyzeInstruction.NeedDecomposeParameter;
        }
        private void ehTextDocumentDeactivated(TextDocumentEventArgs ea)
        {
            // Leaving a document drops the stored analysis, so the next request analyzes again.
            _AnalyzeInstruction = null;
        }
        private void rpDecomposeParameters_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only these three language IDs are accepted; any other leaves Handled false.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic" || ea.LanguageID == "C/C++";
        }
        private void rpDecomposeParameters_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement element = ea.Element;

            if (!VerifyAnalyzer(ea.GetCascadeManager(), element, ea.SelectionRange))
                return;

            // Built from the same analysis as in apply, except for the extra true argument at the
            // end.
            ParameterDecomposeInstruction parameterInstruction =
                new ParameterDecomposeInstruction(_AnalyzeInstruction.ParamIndex, _AnalyzeInstruction.TypeMemberUsages,
                                                  _AnalyzeInstruction.MemberReference, _AnalyzeInstruction.GetParamIndexesToRemove(), true);

            // Apply to all members
            CascadeReplacementManager manager = ea.GetCascadeManager();
            if (manager == null)
                return;
            // Collects the changes the decomposition produces for the analyzed method declaration
            // and shows them as the preview.
            FileChangeCollection changes = manager.GetChanges(_AnalyzeInstruction.MethodDeclaration, parameterInstruction);
            ea.AddPreviewForChanges(changes);
        }

        private void rpDecomposeParameters_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            // Starts from None and clears the stored analysis, so every availability check
            // reanalyzes the current element.
            ea.Availability = RefactoringAvailability.None;
            _AnalyzeInstruction = null;

            if (ea.Element == null)
                return;

            AvailabilityHelper helper = new AvailabilityHelper();
            LanguageElement element = ea.Element;
            // The analyzer only runs once the caret and selection pass the AvailabilityHelper
            // check.
            if (helper.IsAvailable(ea.Caret, ea.SelectionRange, element) &&
                VerifyAnalyzer(ea.GetCascadeManager(), element, ea.SelectionRange))
                ea.Availability = RefactoringAvailability.Available;
        }

        private void rpDecomposeParameters_Apply(object sender, ApplyContentEventArgs ea)
        {
            try
            {
                // Runs without clearing first, so the analysis stored by the last availability
                // check or preview is used if it is still present.
                if (!VerifyAnalyzer(ea.GetCascadeManager(), ea.Element, ea.SelectionRange))
                    return;

                CascadeReplacementManager manager = ea.GetCascadeManager();
                if (manager == null)
                    return;
                ParameterDecomposeInstruction parameterInstruction =
                    new ParameterDecomposeInstruction(_AnalyzeInstruction.ParamIndex, _AnalyzeInstruction.TypeMemberUsages,
                                                      _AnalyzeInstruction.MemberReference, _AnalyzeInstruction.GetParamIndexesToRemove());


                manager.ApplyProcessInstruction(rpDecomposeParameters, _AnalyzeInstruction.MethodDeclaration, parameterInstruction, rpDecomposeParameters.DisplayName, true, true);
            }
            finally
            {
                // Runs on success, early return or exception, so the next request never reuses an
                // analysis that an apply has consumed.
                _AnalyzeInstruction = null;
            }
        }

        /// <summary>
        /// Any reparse clears the stored analysis, so later handlers analyze against the new parse
        /// tree.
        /// </summary>
        private void ehAfterParse(AfterParseEventArgs ea)
        {
            _AnalyzeInstruction = null;
        }
    }

}
