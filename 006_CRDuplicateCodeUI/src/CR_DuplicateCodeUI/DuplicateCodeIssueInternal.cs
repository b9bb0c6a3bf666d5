/*
 * Extends the library's duplicate code issue so that its report action opens a modal report form.
 * The form's text is collected from this issue at its analysis level.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace CR_DuplicateCodeUI {
    public class DuplicateCodeIssueInternal : DuplicateCodeIssue {
        public DuplicateCodeIssueInternal(CodeIssueProvider provider, SourceRange range, DuplicateCodeItem item,
            DuplicateCodeCluster cluster, DuplicateCodeAnalysisBlockLevel level) : base(provider, range, item, cluster, level) {
        }

        public override void ReportIssue() {
            // This portion of code adds the "Report issue" feature to the library issue
            var infoPackage = new DuplicateCodeIssueReportData();
            var reportIssueForm = new frmReportIssue();
            var Options = new DuplicateCodeOptions();
            Options.Load(OptDuplicateCode.Storage);
            reportIssueForm.InfoText = infoPackage.CollectReport(this, base.AnalysisLevel);
            // ShowDialog blocks until the user closes the form, so Dispose runs only after the
            // report has been viewed.
            reportIssueForm.ShowDialog();
            reportIssueForm.Dispose();
        }

    }

}
