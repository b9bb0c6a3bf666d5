/*
 * Shows progress and status messages on the Visual Studio status bar. Title, subtitle and message
 * are kept as fields and composed into one line by GetFullText. Each setter or Clear method that
 * changes them pushes the composed text through UpdateText, and the public UpdateProgress reuses
 * the same text as the progress label. The status bar is looked up through the global service
 * provider on every call. The progress cookie the shell returns is kept between calls, so later
 * updates and the final clear address the same progress bar.
 */
using System;
using System.Composition;
using System.Text;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Services {
    [Export(typeof(IFeedbackService))]
    [Shared]
    class VSFeedbackService : IFeedbackService, IFeedback {
        /// <summary>
        /// When false, UpdateText and UpdateProgress return early while the fields keep changing;
        /// turning it back on does not repaint, so the bar only catches up on the next text or
        /// progress change.
        /// </summary>
        bool enabled;
        string message;
        string title;
        string subTitle;
        /// <summary>
        /// Zero means no progress bar is held; the shell fills it in through the ref argument of
        /// Progress, and UpdateProgress sets it back to zero when a bar is released.
        /// </summary>
        uint progressCookie;
        object animationIcon;

        [Import]
        public IServiceProviderFactory ServiceProviderFactory { get; set; }

        public VSFeedbackService() {
            enabled = true;
            message = string.Empty;
            title = string.Empty;
            subTitle = string.Empty;
        }

        /// <summary>
        /// Returns empty when there is no message, whatever the title and subtitle hold. Otherwise
        /// the non-empty parts are joined with ": ". For example, title "Build", empty subtitle and
        /// message "Done" give "Build: Done", and adding subtitle "Step" gives "Build: Step: Done".
        /// </summary>
        string GetFullText() {
            if (string.IsNullOrEmpty(message))
                return string.Empty;

            var sb = new StringBuilder();

            bool appended = false;
            if (!string.IsNullOrEmpty(title)) {
                sb.Append(title);
                appended = true;
            }

            if (!string.IsNullOrEmpty(subTitle)) {
                if (appended) {
                    sb.Append(": ");
                }

                sb.Append(subTitle);
                appended = true;
            }

            if (appended) {
                sb.Append(": ");
            }

            sb.Append(message);

            return sb.ToString();
        }

        void UpdateText() {
            if (!enabled)
                return;

            var vsStatusBar = GetVsStatusBar();
            try {
                if (vsStatusBar == null)
                    return;

                var text = GetFullText();

                var hr = vsStatusBar.SetText(text);

                if (ErrorHandler.Failed(hr))
                    Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.SetText().", hr);
            }
            catch (Exception e) {
                Log.SendException("Exception thrown while setting the text on the status bar.", e);
            }
        }

        void UpdateProgress(bool inUse, string text, int partsComplete, int totalParts) {
            if (!enabled)
                return;

            // Rejects negative counts and partsComplete above totalParts, such as 5 of 3. This
            // check also keeps the later casts to uint from wrapping.
            if (totalParts < 0 || partsComplete < 0 || partsComplete > totalParts) {
                Log.SendErrorWithStackTrace("Feedback.UpdateProgress called with invalid parameters. partsComplete = {0}, totalParts = {1}", partsComplete, totalParts);
                return;
            }

            if (text == null) {
                Log.SendWarningWithStackTrace("Feedback.UpdateProgress called with null 'text' parameter.");
                text = string.Empty;
            }

            var statusBar = GetVsStatusBar();

            if (statusBar == null)
                return;

            int inUseInt = inUse ? 1 : 0;
            try {
                var hr = statusBar.Progress(ref progressCookie, inUseInt, text, (uint)partsComplete, (uint)totalParts);

                if (ErrorHandler.Failed(hr))
                    Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.Progress().", hr);

                // Releasing the bar ends that cookie, so it is zeroed; ClearProgress then does
                // nothing until a new bar is started.
                if (!inUse)
                    progressCookie = 0;
            }
            catch (Exception e) {
                Log.SendException("Exception thrown while updating the progress area on the status bar.", e);
            }
        }

        public IVsStatusbar GetVsStatusBar() {
            var provider = ServiceProviderFactory?.GetGlobalServiceProvider();
            return provider?.GetService(typeof(SVsStatusbar)) as IVsStatusbar;
        }

        public void Clear() {
            message = string.Empty;
            title = string.Empty;
            subTitle = string.Empty;
            UpdateText();
            ClearProgress();
        }

        public void ClearMessage() {
            message = string.Empty;
            UpdateText();
        }

        public void ClearSubTitle() {
            subTitle = string.Empty;
            UpdateText();
        }

        public void ClearTitle() {
            title = string.Empty;
            UpdateText();
        }

        /// <summary>
        /// Only releases a bar when a cookie is held; the 0-of-0 call passes the range check in
        /// UpdateProgress.
        /// </summary>
        public void ClearProgress() {
            if (progressCookie == 0)
                return;

            UpdateProgress(false, string.Empty, 0, 0);
        }

        public void UpdateProgress(int partsComplete, int totalParts) {
            UpdateProgress(true, GetFullText(), partsComplete, totalParts);
        }

        public void StartAnimation(FeedbackAnimation animation) {
            try {
                var statusbar = GetVsStatusBar();

                if (statusbar == null)
                    return;

                // The boxed value is kept in a field so StopAnimation can pass the same icon back.
                // Until a start reaches the status bar, the field stays null and StopAnimation
                // does nothing.
                animationIcon = (short)animation;
                statusbar.Animation(1, ref animationIcon);
            }
            catch { }
        }

        public void StopAnimation() {
            try {
                var statusbar = GetVsStatusBar();

                if (statusbar == null)
                    return;

                if (animationIcon == null)
                    return;

                statusbar.Animation(0, ref animationIcon);
            }
            catch { }
        }

        /// <summary>
        /// Returns an empty string when no status bar is available. A failing HRESULT or an
        /// exception is logged, and whatever result then holds is returned.
        /// </summary>
        public string GetStatusBarText() {
            string result = "";
            var vsStatusBar = GetVsStatusBar();
            try {
                if (vsStatusBar == null)
                    return string.Empty;

                var hr = vsStatusBar.GetText(out result);

                if (ErrorHandler.Failed(hr))
                    Log.SendWarningWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsStatusbar.GetText().", hr);
            }
            catch (Exception e) {
                Log.SendException("Exception thrown while setting the text on the status bar.", e);
            }

            return result;
        }

        public bool Enabled {
            get {
                return enabled;
            }
            set {
                enabled = value;
            }
        }

        public string Message {
            get { return message; }
            set {
                if (value == null)
                    value = string.Empty;

                if (message == value)
                    return;

                message = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Null is stored as empty. The bar is refreshed only while a message is set, because
        /// without a message GetFullText yields an empty line whatever the title is; SubTitle
        /// follows the same rule.
        /// </summary>
        public string Title {
            get { return title; }
            set {
                if (value == null)
                    value = string.Empty;

                if (title == value)
                    return;

                title = value;

                if (!string.IsNullOrEmpty(message))
                    UpdateText();
            }
        }

        public string SubTitle {
            get { return subTitle; }
            set {
                if (value == null)
                    value = string.Empty;

                if (subTitle == value)
                    return;

                subTitle = value;

                if (!string.IsNullOrEmpty(message))
                    UpdateText();
            }
        }
    }
}
