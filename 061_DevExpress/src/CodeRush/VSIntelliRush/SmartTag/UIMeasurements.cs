/*
 * Supplies size measurements and remembers the size the user last chose. Text and screen metrics
 * go to a ScreenHelperBase that is created on first use, and the chosen size lives in the imported
 * options container. SetLastUserDefinedSize writes the size into the options at once but delays
 * saving it. Each call restarts a 500 ms timer, so a burst of resizes leads to a single save. When
 * the timer fires it removes itself under a lock, and it saves only if both stored dimensions are
 * positive.
 */
using System;
using System.ComponentModel.Composition;
using System.Timers;
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Intellisense.SmartTag.Options;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.CodeRush.VSIntelliRush.SmartTag {
	[Export(typeof(IUIMeasurements))]
	class UIMeasurements : IUIMeasurements {
		[Import]
		public IOptionsContainer OptionsContainer { get; set; }

		private Timer saveUserDefinedSizeTimer = null;
		private readonly object saveUserDefinedSizeTimerLock = new object();
		/// <summary>
		/// System.Timers raises Elapsed on a thread-pool thread. The timer is detached and cleared
		/// under the lock first, so the next StartTimer builds a fresh one. Any exception is
		/// logged, not rethrown.
		/// </summary>
		private void ehTimerElapsed(object sender, ElapsedEventArgs e) {
			try {
				lock (saveUserDefinedSizeTimerLock) {
					saveUserDefinedSizeTimer.Elapsed -= new ElapsedEventHandler(ehTimerElapsed);
					saveUserDefinedSizeTimer.Stop();
					saveUserDefinedSizeTimer = null;
				}
				if (OptionsContainer == null || OptionsContainer.Options == null)
					return;
				// Skips the save when either dimension is zero or negative.
				if (OptionsContainer.Options.UserDefinedWidth <= 0 || OptionsContainer.Options.UserDefinedHeight <= 0)
					return;
				OptionsContainer.SaveOptions();
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// Stop followed by Start restarts the countdown, so the save runs 500 ms after the last
		/// call. For example, calls at 0, 300 and 600 ms give one save at about 1100 ms.
		/// </summary>
		private void StartTimer() {
			lock (saveUserDefinedSizeTimerLock) {
				if (saveUserDefinedSizeTimer == null) {
					saveUserDefinedSizeTimer = new Timer(500);
					saveUserDefinedSizeTimer.Elapsed += new ElapsedEventHandler(ehTimerElapsed);
				}
				saveUserDefinedSizeTimer.Stop();
				saveUserDefinedSizeTimer.Start();
			}
		}
		ScreenHelperBase screenHelper = null;
		/// <summary>
		/// Creates a default helper on the first get if none was assigned; the setter lets a
		/// different helper be used instead.
		/// </summary>
		internal ScreenHelperBase ScreenHelper {
			get {
				if (screenHelper == null)
					screenHelper = new ScreenHelperBase();
				return screenHelper;
			}
			set { screenHelper = value; }
		}
		public double GetItemHeight(System.Windows.Media.TextFormatting.TextRunProperties textProps) {
			return ScreenHelper.GetItemHeight(textProps);
		}
		public double GetMinHeight(System.Windows.Media.TextFormatting.TextRunProperties textProps) {
			// The minimum height is three item heights, so 16-unit items give 48.
			return ScreenHelper.GetItemHeight(textProps) * 3;
		}
		public double GetScreenHeight(System.Windows.Media.Visual visualParent) {
			return ScreenHelper.GetScreenRect(visualParent).Height;
		}
		public double GetScreenWidth(System.Windows.Media.Visual visualParent) {
			return ScreenHelper.GetScreenRect(visualParent).Width;
		}
		public double GuessMaxWidth(System.Collections.Generic.IList<string> items, System.Windows.Media.TextFormatting.TextRunProperties textProps) {
			return ScreenHelper.GuessMaxWidth(items, textProps);
		}
		/// <summary>
		/// Does nothing when no options are available. Otherwise the size is stored at once and
		/// written to disk later by the timer.
		/// </summary>
		public void SetLastUserDefinedSize(double width, double height) {
			if (OptionsContainer == null || OptionsContainer.Options == null)
				return;
			OptionsContainer.Options.UserDefinedWidth = width;
			OptionsContainer.Options.UserDefinedHeight = height;
			StartTimer();
		}
		/// <summary>
		/// Returns -1 when no options are available, which tells the caller there is no stored
		/// height.
		/// </summary>
		public double GetUserDefinedHeight() {
			if (OptionsContainer == null || OptionsContainer.Options == null)
				return -1;
			return OptionsContainer.Options.UserDefinedHeight;
		}
		public double GetUserDefinedWidth() {
			if (OptionsContainer == null || OptionsContainer.Options == null)
				return -1;
			return OptionsContainer.Options.UserDefinedWidth;
		}
	}
}
