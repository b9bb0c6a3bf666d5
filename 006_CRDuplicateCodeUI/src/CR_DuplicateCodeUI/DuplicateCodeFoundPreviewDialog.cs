/*
 * Hint panel, built by InitializeComponent, reporting that duplicate code was found. Its Options
 * link closes the current editor hint and then opens the OptDuplicateCode options page.
 */
using System.Windows.Forms;

namespace CR_DuplicateCodeUI
{
    public partial class DuplicateCodeFoundPreviewDialog : DevExpress.CodeRush.Core.MessageHintBase
    {
        public DuplicateCodeFoundPreviewDialog()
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
    }
}
