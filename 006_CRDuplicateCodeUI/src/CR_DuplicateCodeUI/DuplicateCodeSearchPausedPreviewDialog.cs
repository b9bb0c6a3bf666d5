/*
 * Hint panel reporting that the background duplicate search is paused. One handler opens the
 * duplicate-code options page. The other closes the hint and forces the analysis engine to run.
 */
using System.Windows.Forms;

namespace CR_DuplicateCodeUI
{
    public partial class DuplicateCodeSearchPausedPreviewDialog : DevExpress.CodeRush.Core.MessageHintBase
    {
        public DuplicateCodeSearchPausedPreviewDialog()
        {
            InitializeComponent();
        }
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // When CodeRush.Options is null the click does nothing, and the hint stays open.
            if (DevExpress.CodeRush.Core.CodeRush.Options != null)
            {
                DevExpress.CodeRush.Core.CodeRush.Hints.CloseEditorHint();
                DevExpress.CodeRush.Core.CodeRush.Options.Show(typeof(OptDuplicateCode));
            }
        }
        private void lnkLabelScanNow_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The hint closes before the engine lookup, so it closes even when GetAnalysisEngine
            // returns null and no analysis is forced.
            DevExpress.CodeRush.Core.CodeRush.Hints.CloseEditorHint();
            var analysisEngine = DuplicateCodeService.GetAnalysisEngine();
            if (analysisEngine != null)
            {
                analysisEngine.ForceAnalysis();
            }
        }
    }
}
