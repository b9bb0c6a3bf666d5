/*
 * Computes sizes for the completion popup from screen limits, the user's last resized size and the
 * line-count options. Pixel measurements go to a lazily created ScreenHelper.
 * SetLastUserDefinedSize writes the new size into the options immediately and restarts a 500 ms
 * timer, so a burst of resizes leads to a single save once they stop. The elapsed handler runs on
 * a thread-pool thread, discards the timer under the same lock that StartTimer uses, and then
 * persists the options. Options are read fresh from CodeRush.IntelliRush on every call, and a
 * missing options object means there is no user preference.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.UserInterface;
using DevExpress.IntelliRush.Core;
using Microsoft.VisualStudio.Language.Intellisense;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace DevExpress.ZenmeRix.MefComponents.IntelliRush {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    class UIMeasurements : IUIMeasurements {
        /// <summary>
        /// Null while no save is pending. StartTimer creates it and the elapsed handler drops it,
        /// both while holding timerLock.
        /// </summary>
        System.Timers.Timer saveUserDefinedSizeTimer;
        ScreenHelper screenHelper;
        readonly object timerLock = new object();

        /// <summary>
        /// Calling Stop and then Start restarts the countdown. For example, resizes at 0, 300 and
        /// 600 ms produce one save at about 1100 ms.
        /// </summary>
        void StartTimer() {
            lock(timerLock) {
                if(saveUserDefinedSizeTimer == null) {
                    saveUserDefinedSizeTimer = new System.Timers.Timer(500);
                    saveUserDefinedSizeTimer.Elapsed += ehTimerElapsed;
                }
                saveUserDefinedSizeTimer.Stop();
                saveUserDefinedSizeTimer.Start();
            }
        }

        IntelliRushOptions Options => CodeRush.IntelliRush?.Options;

        /// <summary>
        /// Unsubscribes and clears the timer before saving, so the next StartTimer creates a new
        /// one. Exceptions are logged rather than propagated from the timer thread.
        /// </summary>
        void ehTimerElapsed(object sender, ElapsedEventArgs e) {
            try {
                lock(timerLock) {
                    saveUserDefinedSizeTimer.Elapsed -= ehTimerElapsed;
                    saveUserDefinedSizeTimer.Stop();
                    saveUserDefinedSizeTimer = null;
                }
                IntelliRushOptions options = Options;
                if(options == null)
                    return;
                // A size of zero or less is not written to storage, even though
                // SetLastUserDefinedSize has already placed it in the in-memory options.
                if(options.UserDefinedWidth <= 0 || options.UserDefinedHeight <= 0)
                    return;
                SaveOptions(options);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// The storage object is disposed by the using statement once Save returns.
        /// </summary>
        void SaveOptions(IntelliRushOptions options) {
            using(var storage = CodeRush.Options.GetStorage(IntelliRushOptions.PageCategory, IntelliRushOptions.PageName))
                options.Save(storage);
        }

        /// <summary>
        /// Starts from the width ScreenHelper computes for the session. The stored user width
        /// replaces it only when it is at least that wide and still fits the recommended screen
        /// width. For example, if the items need 300 and the screen allows 800, a user width of 450
        /// gives 450, while 250 or 900 gives 300.
        /// </summary>
        double IUIMeasurements.GetOptimalWidth(Visual visualElement, ICompletionSession session, TextRunProperties textRunProperties) {
            double userDefinedWidth = GetUserDefinedWidth();
            double screenWidth = ScreenHelper.GetMaxWidth(visualElement, session, textRunProperties);
            if(userDefinedWidth > 0 && userDefinedWidth >= screenWidth) {
                double screenWidthFromCurrrent = GetElementMaxWidthFromScreen(visualElement);
                if(screenWidthFromCurrrent > 0 && userDefinedWidth <= screenWidthFromCurrrent)
                    screenWidth = userDefinedWidth;
            }
            return screenWidth;
        }

        double IUIMeasurements.GetMaxWidth(Visual visualElement, IList<string> completions, TextRunProperties textRunProperties) {
            return ScreenHelper.GetMaxWidth(visualElement, completions, textRunProperties);
        }

        /// <summary>
        /// Returns -1 when there are no options, which the size calculations treat as no
        /// preference.
        /// </summary>
        internal double GetUserDefinedHeight() {
            IntelliRushOptions options = Options;
            return options == null ? -1 : options.UserDefinedHeight;
        }

        internal double GetUserDefinedWidth() {
            IntelliRushOptions options = Options;
            return options == null ? -1 : options.UserDefinedWidth;
        }

        /// <summary>
        /// Creates a default helper on first read. The setter can supply a different helper, and
        /// assigning null makes the next read create a new default.
        /// </summary>
        internal ScreenHelper ScreenHelper {
            get {
                if(screenHelper == null)
                    screenHelper = new ScreenHelper();
                return screenHelper;
            }
            set {
                screenHelper = value;
            }
        }

        public double GetElementMaxWidthFromScreen(Visual visualElement) {
            return ScreenHelper.GetRecomendedWidthFromScreen(visualElement);
        }
        public double GetElementMaxHeightFromScreen(Visual visualElement) {
            return ScreenHelper.GetOptimalHeightFromScreen(visualElement);
        }
        /// <summary>
        /// With a positive line limit, the height is (MaxLineCount + 1) item heights plus 8, so 10
        /// lines of 16 px give 184. Otherwise the stored user height is used. In both cases that
        /// height applies only when it is positive and smaller than the screen height; otherwise
        /// the screen height is returned.
        /// </summary>
        public double GetOptimalHeight(Visual visualElement, TextRunProperties textProperties) {
            double screenHeight = ScreenHelper.GetOptimalHeightFromScreen(visualElement);
            double userDefinedHeight = 0.0;
            IntelliRushOptions options = Options;
            if(options != null && options.LimitLineCount && options.MaxLineCount > 0) {
                double itemHeight = ScreenHelper.GetItemHeight(textProperties);
                userDefinedHeight = (options.MaxLineCount + 1) * itemHeight + 8;
            } else
                userDefinedHeight = GetUserDefinedHeight();

            if(userDefinedHeight > 0 && userDefinedHeight < screenHeight)
                return userDefinedHeight;

            return screenHeight;
        }

        /// <summary>
        /// The minimum height is three item heights.
        /// </summary>
        public double GetMinHeight(TextRunProperties  textProps) { return ScreenHelper.GetItemHeight(textProps) * 3; }
        /// <summary>
        /// Updates the in-memory options at once and leaves writing them to storage to the debounce
        /// timer.
        /// </summary>
        public void SetLastUserDefinedSize(double width, double height) {
            IntelliRushOptions options = Options;
            if(options == null)
                return;
            options.UserDefinedWidth = width;
            options.UserDefinedHeight = height;
            StartTimer();
        }

        public double GuessMaxWidth(IList<string> items, TextRunProperties textProps) {
            return ScreenHelper.GuessMaxWidth(items, textProps);
        }

        public double GetItemHeight(TextRunProperties textProps) {
            return ScreenHelper.GetItemHeight(textProps);
        }

        /// <summary>
        /// Returns 0 for a null visual; otherwise returns the width of the screen rectangle that
        /// ScreenHelper reports for it.
        /// </summary>
        public double GetScreenWidth(Visual visualParent) {
            if(visualParent == null)
                return 0;
            return ScreenHelper.GetScreenRect(visualParent).Width;
        }

        public double GetScreenHeight(Visual visualParent) {
            if(visualParent == null)
                return 0;
            return ScreenHelper.GetScreenRect(visualParent).Height;
        }
    }
}
