/*
 * Event handlers for a CodeRush plug-in, covering disposal, clearing of wrappers, a language check
 * for one code issue, and two content providers that add missing case statements or a default case
 * branch to a switch. Each content provider event builds a new DeclareMissingCaseStatementsHelper
 * and hands it the event's element, so no helper state carries from one event to the next.
 * CheckAvailability decides whether the action is offered for that element. PreparePreview asks
 * the helper for the insertion and shows it as a code preview. Apply makes the edit in the event's
 * text document.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools.StandAlone;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
    public partial class CodeIssueProviders : StandardPlugIn
    {
        public CodeIssueProviders()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // The disposing flag is true only on an explicit Dispose call, and the container is
            // disposed only when one exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base class always gets the call, whichever branch ran above.
            base.Dispose(disposing);
        }

        private void ClearCodeIssueWrappers()
        {
            // Each wrapper is cleared before the list itself is emptied, so no wrapper keeps its
            // contents once it leaves the list.
            foreach (CodeIssueWrapperBase codeIssueWrapper in _Wrappers)
            {
                codeIssueWrapper.Clear();
            }
            _Wrappers.Clear();
        }

        public IEnumerable<DevExpress.CodeRush.Core.CodeIssueProvider> GetCodeIssueProviders()
        {
            #region CodeRush Generated Code

            #endregion CodeRush Generated Code
            // As written, the iterator ends at once, so callers get an empty sequence of
            // providers.
            yield break;
        }
        #region CodeRush Provider Code

        #endregion end of CodeRush Provider Code

        private void cipImplicitVariableCanBeUsed_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            #region CodeRush Generated Code

            // The issue counts as supported only when both tests pass: the Visual Studio version
            // must be at least Orcas, and the language must be C# or Visual Basic.
            ea.Handled = DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(DevExpress.CodeRush.Core.VisualStudioVersion.Orcas) && (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
            #endregion CodeRush Generated Code            
        }

        private void cpDeclareMissingCaseStatements_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            // Availability is whatever the helper reports for the current element, so the menu
            // entry follows the helper's own check.
            ea.Available = helper.CanDeclareMissingCaseStatements(ea.Element);
            #endregion CodeRush Generated Code
        }

        private void cpDeclareMissingCaseStatements_Apply(object sender, ApplyContentEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            // The helper receives the provider name, the target document, the element and a fresh
            // element builder for generating the new case code.
            helper.DeclareMissingCaseStatements(cpDeclareMissingCaseStatements.ProviderName, ea.TextDocument, ea.Element, ea.NewElementBuilder());
            #endregion CodeRush Generated Code
        }

        private void cpDeclareMissingCaseStatements_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            SourceRange range;
            SimpleCodeInsertion simpleCodeInsertion = helper.GetDeclareMissingCaseStatementsChange(cpDeclareMissingCaseStatements.ProviderName, ea.TextDocument, ea.Element, ea.NewElementBuilder(), out range);
            // The preview shows the helper's code at the helper's location, which is the same
            // change that Apply makes.
            ea.AddCodePreview(simpleCodeInsertion.Location, simpleCodeInsertion.Code);
            #endregion CodeRush Generated Code
        }

        private void cpDeclareMissingCaseStatements_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            #region CodeRush Generated Code

            #endregion CodeRush Generated Code
        }

        private void cpDeclareDefaultCaseBranch_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            // This provider uses the helper's default-branch check, so it can be offered
            // independently of the missing-case provider.
            ea.Available = helper.CanDeclareMissingDefaultCaseStatement(ea.Element);
            #endregion CodeRush Generated Code
        }

        private void cpDeclareDefaultCaseBranch_Apply(object sender, ApplyContentEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            // The default-branch edit goes through its own helper method with this provider's
            // name.
            helper.DeclareMissingDefaultCaseStatement(cpDeclareDefaultCaseBranch.ProviderName, ea.TextDocument, ea.Element, ea.NewElementBuilder());
            #endregion CodeRush Generated Code
        }

        private void cpDeclareDefaultCaseBranch_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            #region CodeRush Generated Code

            DeclareMissingCaseStatementsHelper helper = new DeclareMissingCaseStatementsHelper();
            SimpleCodeInsertion defaultCaseResult = helper.GetDeclareMissingDefaultCaseStatementChange(cpDeclareMissingCaseStatements.ProviderName, ea.TextDocument, ea.Element, ea.NewElementBuilder());
            // The preview places the generated default branch at the location the helper computed.
            ea.AddCodePreview(defaultCaseResult.Location, defaultCaseResult.Code);
            #endregion CodeRush Generated Code
        }

        private void cpDeclareDefaultCaseBranch_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            #region CodeRush Generated Code

            #endregion CodeRush Generated Code
        }


    }
}
