/*
 * Names its output PreviewTemplate.html and hands the construction arguments to SetReportArgs.
 */
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    class PreviewTemplateReport : TemplateReport {
        public PreviewTemplateReport(FilesManager filesManager, ReportArgs args) : base(filesManager) {
            SetReportArgs(args);
        }
        public override string Name { get { return "PreviewTemplate.html"; } }
    }
}
