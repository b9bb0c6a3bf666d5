using System.Windows.Forms;

namespace CR_TrainingWindow {
    /// <summary>
    /// The training window's view: the browser that shows the report pages of the files manager.
    /// </summary>
    public class TrainingView : UserControl {
        CRWindowBrowser browser;

        public TrainingView() {
            browser = new CRWindowBrowser();
            browser.Dock = DockStyle.Fill;
            browser.Name = "browser";
            Controls.Add(browser);
        }

        /// <summary>
        /// Starts the files manager (its folder and styles page) and shows its default page.
        /// </summary>
        public void CreateManager() {
            FilesManager.Manager.CreateDefaultReport(browser);
        }

        public CRWindowBrowser Browser {
            get { return browser; }
        }
    }
}
