/*
 * Shows the list of running processes and a Continue button, with a short loading phase before the
 * list appears. SetActiveProcesses joins the names, disables the controls and starts a 700 ms
 * timer. When it elapses, the timer stops itself and restores the controls with the new text,
 * which gives a one-shot delay.
 */
using System.Windows;
using System.Windows.Controls;
using InstallerUIEngine;
using System;
using System.Timers;
using InstallerWPFUI.Helpers;

namespace InstallerWPFUI
{
    public partial class PageActiveProcesses : UserControl, IPageWithCustomCloseButton
    {
        public event RoutedEventHandler onContinueClick = null;
        private string newProcesses = null;
        private Timer refreshTimer = null;

        public PageActiveProcesses()
        {
            InitializeComponent();

            // Clears the designer text so nothing shows before the first SetActiveProcesses call.
            tbProcesses.Text = String.Empty;

            refreshTimer = new Timer();
            refreshTimer.Interval = 700;
            refreshTimer.Elapsed += new ElapsedEventHandler(refreshTimer_Elapsed);
            this.wbLoading.Fill = MainHelper.GetBrush("#e0e0e0");
        }

        /// <summary>
        /// Runs on a System.Timers thread pool thread, not the UI thread.
        /// </summary>
        void refreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            refreshTimer.Stop();
            this.FinishRefresh();
        }

        /// <summary>
        /// Touches controls through StartRefresh, so it must be called on the UI thread. An empty
        /// array yields an empty list, one name per line otherwise.
        /// </summary>
        public void SetActiveProcesses(string[] processes)
        {
            this.newProcesses = String.Join(Environment.NewLine, processes);
            this.StartRefresh();
        }

        public CloseButtonStyle GetCloseButtonStyle()
        {
            return CloseButtonStyle.Silver;
        }

        private void StartRefresh()
        {
            refreshTimer.Start();
            this.btnContinue.IsEnabled = false;
            this.wbLoading.SetAnimationEnabled(true);
            this.tbProcesses.IsEnabled = false;
        }

        private void FinishRefresh()
        {
            // Marshals to the UI thread, because the caller is the timer thread and WPF controls
            // throw when touched from another thread.
            Dispatcher.Invoke((Action)(() =>
            {
                this.btnContinue.IsEnabled = true;
                this.wbLoading.SetAnimationEnabled(false);
                this.tbProcesses.IsEnabled = true;
                this.tbProcesses.Text = newProcesses;
            }));
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            if (onContinueClick != null)
            {
                onContinueClick(this, null);
            }
        }
    }
}
