/*
 * Delegates that carry a page or a numeric question ID, plus the kinds of question a page may
 * raise.
 */
using System.Windows.Controls;

namespace InstallerUIEngine {
    public delegate void ShowPageEventHandler(object sender, UserControl page);
    public delegate void QuestionMessageEventHandler(object sender, int questionID);
    public enum PageQuestionType {
        Removing,
        Repairing,
        Closing,
        ProcessError
    }
}
