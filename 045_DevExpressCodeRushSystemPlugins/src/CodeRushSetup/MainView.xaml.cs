/*
 * Code-behind for the setup wizard window that reports each Cancel, Next and Back click on the
 * wizard control. Each report goes through the selected page when it is a WizardPageBase, and
 * otherwise through WizardUsageStats.SendWindows. The handlers never set e.Cancel, so they never
 * block navigation.
 */
using DevExpress.Xpf.Controls;
using System.ComponentModel;
using System.Windows;

namespace DevExpress.CodeRush.SystemPlugins.CodeRushSetup
{
    public partial class MainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void wizardControl_Cancel(object sender, CancelEventArgs e)
        {
            // Any exception from reporting is swallowed, so a failed report cannot interrupt the
            // wizard.
            try
            {
                // The cast yields null when no page is selected or the item is not a
                // WizardPageBase, which sends the report to the fallback.
                WizardPageBase selectedPage = wizardControl.SelectedItem as WizardPageBase;
                if (selectedPage != null)
                    selectedPage.SendFinished("Cancel");
                else
                    WizardUsageStats.SendWindows("Cancel");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Public wrapper that passes the point straight to ScreenToLogicalPixels.
        /// </summary>
        public Point ScreenToLogicalPixelsEx(Point point)
        {
            return ScreenToLogicalPixels(point);
        }

        private void wizardControl_Next(object sender, CancelEventArgs e)
        {
            try
            {
                WizardPageBase selectedPage = wizardControl.SelectedItem as WizardPageBase;
                if (selectedPage != null)
                    selectedPage.SendEvent("Next");
                else
                    WizardUsageStats.SendWindows("Next");
            }
            catch (System.Exception)
            {
            }
        }

        private void wizardControl_Back(object sender, CancelEventArgs e)
        {
            try
            {
                WizardPageBase selectedPage = wizardControl.SelectedItem as WizardPageBase;
                if (selectedPage != null)
                    selectedPage.SendEvent("Back");
                else
                    WizardUsageStats.SendWindows("Back");
            }
            catch (System.Exception)
            {
            }
        }
    }
}
