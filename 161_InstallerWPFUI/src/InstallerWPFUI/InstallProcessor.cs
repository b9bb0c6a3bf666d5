using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using InstallerUIEngine;
using Res = InstallerUIEngine.Properties.Resources;

namespace InstallerWPFUI
{
    /// <summary>
    /// The installer's window. It shows the page for what is installed, hands the user's choices
    /// to the host (ITransferToCore), and shows the host's progress, errors and end. Registration
    /// goes through the host's login check; closing the window tells the host to finish.
    /// </summary>
    public class InstallProcessor
    {
        readonly ITransferToCore core;
        Window window;
        ContentControl host;
        System.Windows.Controls.Image banner;
        StackPanel progressPanel;
        TextBlock progressText;
        ProgressBar progress;
        InstallType installType = InstallType.Install;
        bool isTrial;
        PageDestination pageDestination;
        PageActiveProcesses pageActiveProcesses;

        public InstallProcessor(ITransferToCore core)
        {
            this.core = core;
        }

        public IntPtr Show()
        {
            banner = new System.Windows.Controls.Image();
            banner.Stretch = System.Windows.Media.Stretch.None;
            banner.Visibility = Visibility.Collapsed;
            progressText = new TextBlock();
            progress = new ProgressBar();
            progress.Height = 12;
            progressPanel = new StackPanel();
            progressPanel.Children.Add(progressText);
            progressPanel.Children.Add(progress);
            progressPanel.Visibility = Visibility.Collapsed;
            host = new ContentControl();
            DockPanel root = new DockPanel();
            DockPanel.SetDock(banner, Dock.Top);
            DockPanel.SetDock(progressPanel, Dock.Bottom);
            root.Children.Add(banner);
            root.Children.Add(progressPanel);
            root.Children.Add(host);

            window = new Window();
            window.Title = core.GetInstallationCaption();
            window.Width = 640;
            window.Height = 480;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Content = root;
            window.Closed += (s, e) => core.Finish();
            ShowStartPage();
            window.Show();
            return new WindowInteropHelper(window).Handle;
        }

        void ShowPage(UserControl page)
        {
            host.Content = page;
        }

        void ShowStartPage()
        {
            string caption = core.GetInstallationCaption();
            string version = core.GetVersion();
            if (core.IsRemoveInstallator())
            {
                PageModify page = new PageModify();
                page.InitRemoveOnly(caption, version, Res.message_AscRemoveInstallation);
                page.onNextClick += pageModify_onNextClick;
                ShowPage(page);
                return;
            }
            switch (core.GetInstallState())
            {
                case InstallState.InstalledCurrent:
                    {
                        PageModify page = new PageModify();
                        page.Init(caption, version);
                        page.InitButtons(core.IsRegistered(), core.IsCanInstallRegistered(), !core.IsRegistrationOnly());
                        page.onNextClick += pageModify_onNextClick;
                        ShowPage(page);
                        break;
                    }
                case InstallState.InstalledOld:
                    {
                        PageUpdate page = new PageUpdate();
                        page.Init(caption, version, core.GetWhatsNewLink());
                        page.onUpdateClick += (s, e) => SelectInstallType(InstallType.Update);
                        ShowPage(page);
                        break;
                    }
                default:
                    {
                        PageInstall page = new PageInstall();
                        page.Init(caption, version, core.GetInstallationAnnotation());
                        if (!core.IsCanInstallRegistered())
                            page.SetRegisteredDisabled();
                        page.onInstallTrialClick += (s, e) =>
                        {
                            isTrial = true;
                            SelectInstallType(InstallType.Install);
                        };
                        page.onInstallRegisterClick += (s, e) =>
                        {
                            isTrial = false;
                            installType = InstallType.Install;
                            core.SetInstallType(installType);
                            core.ValidateLogin();
                        };
                        ShowPage(page);
                        break;
                    }
            }
        }

        void pageModify_onNextClick(object sender, RoutedEventArgs e)
        {
            InstallType type = (InstallType)e.Source;
            if (type == InstallType.Register)
            {
                installType = type;
                core.SetInstallType(type);
                core.ValidateLogin();
                return;
            }
            SelectInstallType(type);
        }

        void SelectInstallType(InstallType type)
        {
            installType = type;
            core.SetInstallType(type);
            if (type == InstallType.Install || type == InstallType.Modify)
                ShowDestinationOrValidate();
            else
                core.ValidateBeforeInstall();
        }

        void ShowDestinationOrValidate()
        {
            if (!core.IsNeedDestination())
            {
                core.ValidateBeforeInstall();
                return;
            }
            pageDestination = new PageDestination();
            pageDestination.Destination = core.GetDestination();
            bool demos, sources;
            core.GetGetDemosSourcesSelected(out demos, out sources);
            Dictionary<string, string> eulas = new Dictionary<string, string>();
            foreach (string name in core.GetEulasNames(isTrial, core.GetProductNames(), demos, sources))
                eulas[name] = core.GetEula(name);
            pageDestination.SetEula(eulas, core.IsSendInstallInfoChecked());
            pageDestination.onIinstallClick += (s, e) =>
            {
                core.SetDestination(pageDestination.Destination);
                core.SetSendInstallInfo(pageDestination.IsSendInfo == true);
                pageDestination.SetValidateState();
                core.ValidateBeforeInstall();
            };
            ShowPage(pageDestination);
        }

        /// <summary>
        /// The host's answer to ValidateBeforeInstall: running processes that block the
        /// installation are listed until the user closes them, then the installation starts.
        /// </summary>
        public void ValidateBeforeInstallFinish()
        {
            if (pageDestination != null)
                pageDestination.FinishValidateState();
            string[] processes;
            if (core.GetInstallAvailability(out processes) == InstallAvailability.PreventProcesses)
            {
                if (pageActiveProcesses == null)
                {
                    pageActiveProcesses = new PageActiveProcesses();
                    pageActiveProcesses.onContinueClick += (s, e) => core.ValidateBeforeInstall();
                }
                pageActiveProcesses.SetActiveProcesses(processes);
                ShowPage(pageActiveProcesses);
                return;
            }
            ShowProcess();
            core.Install();
        }

        string ProcessText
        {
            get
            {
                switch (installType)
                {
                    case InstallType.Modify: return Res.pageProcess_ModifyProcessText;
                    case InstallType.Remove: return Res.pageProcess_RemoveProcessText;
                    case InstallType.Repair: return Res.pageProcess_RepairProcessText;
                    case InstallType.Update: return Res.pageProcess_UpdateProcessText;
                    default: return Res.pageProcess_InstallProcessText;
                }
            }
        }

        void ShowProcess()
        {
            TextBlock text = new TextBlock();
            text.Text = ProcessText;
            host.Content = text;
            progressText.Text = ProcessText;
            progress.Value = 0;
            progressPanel.Visibility = Visibility.Visible;
        }

        public void SetProgress(ProgressAction action, int value, int maxValue)
        {
            progressPanel.Visibility = Visibility.Visible;
            progressText.Text = action == ProgressAction.Download ? Res.pageProcess_DownloadProcessText : ProcessText;
            progress.Maximum = maxValue;
            progress.Value = value;
        }

        /// <summary>
        /// The host has done its work: the page tells what was done.
        /// </summary>
        public void Finish()
        {
            switch (installType)
            {
                case InstallType.Remove:
                    ShowFinalMessage(Res.pageComplete_RemoveCompleteText, false);
                    break;
                case InstallType.Register:
                    ShowFinalMessage(Res.pageComplete_RegisterCompleteText, false);
                    break;
                case InstallType.Update:
                    ShowFinalMessage(Res.pageComplete_UpdateCompleteText, false);
                    break;
                default:
                    ShowFinalMessage(Res.pageComplete_InstallationCompleteText, false);
                    break;
            }
        }

        public void ShowFinalMessage(string text, bool isError)
        {
            progressPanel.Visibility = Visibility.Collapsed;
            PageMessage page = new PageMessage();
            page.Init(text, PageMessage.ButtonType.Exit, isError);
            page.onExitClick += (s, e) => window.Close();
            ShowPage(page);
        }

        /// <summary>
        /// Registration goes on only when the host accepted the login; otherwise the reason is
        /// shown and Next goes back to the start page.
        /// </summary>
        public void ValidateLoginResult(LoginResult result)
        {
            if (result == LoginResult.Ok)
            {
                if (installType == InstallType.Register)
                    core.ValidateBeforeInstall();
                else
                    ShowDestinationOrValidate();
                return;
            }
            string text;
            switch (result)
            {
                case LoginResult.AccountDisabled: text = Res.loginErrorAccauntDisabled; break;
                case LoginResult.InvalidCredentials: text = Res.loginErrorInvalidCredentials; break;
                case LoginResult.NoLicenses: text = Res.loginErrorNoLicenses; break;
                case LoginResult.ServerNotResponse: text = Res.pageLogin_ConnectionErrorTryAgainText; break;
                default: text = Res.loginErrorGeneral; break;
            }
            PageMessage page = new PageMessage();
            page.Init(text, PageMessage.ButtonType.Next, true);
            page.onExitClick += (s, e) => ShowStartPage();
            ShowPage(page);
        }

        /// <summary>
        /// The host asks whether to retry a failed download or file access, or to stop.
        /// </summary>
        public void RiseProcessError(ProcessErrorType error)
        {
            string text = error == ProcessErrorType.LocalFile ? Res.processErrorLocalFileAccessError : Res.pageLogin_ConnectionErrorTryAgainText;
            PageMessage page = new PageMessage();
            page.InitWithActionButton(text, Res.yesTryAgainButtonContent, PageMessage.ButtonType.Exit, true);
            page.onActionClick += (s, e) =>
            {
                ShowProcess();
                core.RiseProcessErrorResult(ProcessErrorResult.Continue);
            };
            page.onExitClick += (s, e) => core.RiseProcessErrorResult(ProcessErrorResult.Abort);
            ShowPage(page);
        }

        public void SetProcessBanner(Bitmap bmp)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                bmp.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                banner.Source = image;
            }
            banner.Visibility = Visibility.Visible;
        }
    }
}
