/*
 * Each container construction makes sure one shared watcher exists. The watcher clears the Visual
 * Studio weak image cache whenever the theme changes. On the unloading event it unsubscribes from
 * both events and clears the shared instance, so the next construction creates and subscribes a
 * fresh watcher.
 */
using System;
using System.Windows.Controls;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.PlatformUI;

namespace DevExpress.CodeRush.VSCore14.IntelliRush {
	public class CrispImageContainer : ContentControl {
		public CrispImageContainer() {
			CrispImageContainer.VSThemeWatcher.ValidateInstance();
		}
		private class VSThemeWatcher {
			static VSThemeWatcher instance;
			public static void ValidateInstance() {
				// Later constructions stop here, so each watcher subscribes to the events only
				// once.
				if (instance != null)
					return;
				instance = new VSThemeWatcher();
			}
			VSThemeWatcher() {
				DevExpress.CodeRush.Core.EventNexus.VSThemeChanged += ehVSThemeChanged;
				DevExpress.CodeRush.Core.EventNexus.ZenmeRixUnloading += ehZenmeRixUnloading;
			}
			void ehZenmeRixUnloading(DevExpress.CodeRush.Core.ZenmeRixUnloadingEventArgs ea) {
				DevExpress.CodeRush.Core.EventNexus.VSThemeChanged -= ehVSThemeChanged;
				DevExpress.CodeRush.Core.EventNexus.ZenmeRixUnloading -= ehZenmeRixUnloading;
				instance = null;
			}
			void ehVSThemeChanged(EventArgs e) {
				ImageThemingUtilities.ClearWeakImageCache();
			}
		}
	}
}
