/*
 * Adapts the installer core's ITransferToUI calls onto an InstallProcessor. Show must come first:
 * it stores the core callback, hooks dispatcher exception logging, creates the processor and
 * returns its handle. Every later call forwards to that processor. CheckConsistency throws
 * InvalidOperationException when SetProgress or Finish is called before Show. SetBanner turns raw
 * image bytes into a Bitmap for the processor.
 */
using System;
using InstallerUIEngine;
using System.Windows.Threading;
using System.Drawing;

namespace InstallerWPFUI
{
    public class TransferToUI : ITransferToUI
    {
        private ITransferToCore transferToCore;
        private InstallProcessor installProcessor;

        public void SetProgressInstall(int value, int maxValue)
        {
            (this as ITransferToUI).SetProgress(ProgressAction.Install, value, maxValue);
        }

        public void SetProgressDownload(int value, int maxValue)
        {
            (this as ITransferToUI).SetProgress(ProgressAction.Download, value, maxValue);
        }

        public void SetProgress(ProgressAction action, int value, int maxValue)
        {
            CheckConsistency();
            installProcessor.SetProgress(action, value, maxValue);
        }

        public IntPtr Show(ITransferToCore transferToCore)
        {
            this.transferToCore = transferToCore;
            // Logs the failure to the core, then rethrows with the original stack, so the caller
            // still sees the exception.
            try
            {
                return CreateProcessor();
            }
            catch (Exception ex)
            {
                this.transferToCore.LogError(ex.ToString());
                throw;
            }
        }

        private IntPtr CreateProcessor()
        {
            // Hooks the dispatcher of the thread calling Show. The handler logs the exception but
            // leaves Handled unset, so WPF's default handling still runs.
            Dispatcher.CurrentDispatcher.UnhandledException += new DispatcherUnhandledExceptionEventHandler(CurrentDispatcher_UnhandledException);
            installProcessor = new InstallProcessor(transferToCore);
            return installProcessor.Show();
        }

        void CurrentDispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            transferToCore.LogError(e.Exception.ToString());
        }

        public void Finish()
        {
            CheckConsistency();
            installProcessor.Finish();
        }

        public void ValidateLoginResult(LoginResult result)
        {
            Log.Write("ValidateLoginResult: " + result);
            installProcessor.ValidateLoginResult(result);
        }

        public void ValidateBeforeInstallFinish()
        {
            installProcessor.ValidateBeforeInstallFinish();
        }

        private void CheckConsistency()
        {
            if (transferToCore == null)
            {
                throw new InvalidOperationException("Need call Show method");
            }
        }

        public void RiseCriticalError(string text)
        {
            installProcessor.ShowFinalMessage(text, true);
        }

        public void RiseProcessError(ProcessErrorType error)
        {
            installProcessor.RiseProcessError(error);
        }

        public void SetBanner(byte[] banner)
        {
            // ImageConverter decodes the byte array into an Image. Copying it into a new Bitmap
            // lets the decoded Image be disposed right away, while the copy goes to the processor.
            ImageConverter imgConv = new ImageConverter();
            Image img = (Image)imgConv.ConvertFrom(banner);
            Bitmap bmp = new Bitmap(img);
            img.Dispose();
            installProcessor.SetProcessBanner(bmp);
        }
    }
}
