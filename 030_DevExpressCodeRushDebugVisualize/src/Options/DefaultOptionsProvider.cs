/*
 * Exports the Debug Visualizer options provider, which caches the general options from the options
 * storage service and keeps them current. Start subscribes to options, editor-font and theme
 * changes, then loads the options; Stop removes those subscriptions. Font and theme changes
 * rebuild the color options' formatted strings. An options change that includes GeneralOptions
 * replaces the cache and is passed on through GeneralOptionsChanged.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;
using System.Windows;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.DebugVisualizer.Options {
	[Export(typeof(IOptionsProvider))]
	[Export(typeof(IStartable))]
	public class DefaultOptionsProvider : IOptionsProvider, IStartable {
		private GeneralOptions generalOptions;
		[Import]
		public IFontAndColorServices HostOptions { get; set; }
		[Import]
		public IColorOptions ColorOptions { get; set; }
		[Import]
		internal IOptionsStorageService OptionsService { get; set; }
		/// <summary>
		/// Loads lazily if read before Start; Start then replaces the cached instance with a fresh
		/// load.
		/// </summary>
		public IGeneralOptions GeneralOptions {
			get {
				if (generalOptions == null)
					generalOptions = OptionsService.GetOptions<GeneralOptions>();
				return generalOptions;
			}
		}
		/// <summary>
		/// Writes back the cached instance, so GeneralOptions or Start must have loaded it first.
		/// </summary>
		public void SaveGeneralOptions() {
			OptionsService.SaveOptions(generalOptions);
		}
		#region IStartable Members
		void IStartable.Start() {
			OptionsService.OptionsChanged += ehOptionsChanged;
			HostOptions.EditorFontChanged += HostOptions_EditorFontChanged;
			UIThemeHolder.Instance.ThemeChanged += UIThemeHolder_ThemeChanged;
			generalOptions = OptionsService.GetOptions<GeneralOptions>();
			UpdateFormattedStrings();
		}
		private void UIThemeHolder_ThemeChanged(object sender, EventArgs ea) {
			// Each handler logs its exception instead of letting it escape into the code that
			// raised the event.
			try {
				UpdateFormattedStrings();
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private void HostOptions_EditorFontChanged(object sender, EventArgs e) {
			try {
				UpdateFormattedStrings();
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private void UpdateFormattedStrings() {
			// Uses 80% of the editor font size: a 10-point editor font gives 8-point strings.
			ColorOptions.ResetFormattedStrings(this.HostOptions.EditorFontSize * 0.8, this.HostOptions.EditorFontFamily);
		}
		void IStartable.Stop() {
			OptionsService.OptionsChanged -= ehOptionsChanged;
			HostOptions.EditorFontChanged -= HostOptions_EditorFontChanged;
			UIThemeHolder.Instance.ThemeChanged -= UIThemeHolder_ThemeChanged;
		}
		#endregion
		public event EventHandler<OptionsChangedEventArgs> GeneralOptionsChanged;
		private void ehOptionsChanged(object sender, OptionsChangedEventArgs args) {
			try {
				// Changes that don't include GeneralOptions leave the cache as it is and raise no
				// event.
				if(args.Contains<GeneralOptions>() == false)
					return;
				generalOptions = args.Get<GeneralOptions>();
				GeneralOptionsChanged?.Invoke(sender, args);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		/// <summary>
		/// The fixed start-up order value reported to the host.
		/// </summary>
		int IStartable.Order {
			get { return 802; }
		}
	}
}
