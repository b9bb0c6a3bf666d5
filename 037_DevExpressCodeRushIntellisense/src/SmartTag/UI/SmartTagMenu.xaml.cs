/*
 * WPF control for the smart tag menu; its behaviour lives in a view model read from DataContext.
 * Event hooks follow visibility, unloading reports closure, and handler exceptions are logged, not
 * rethrown.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
	public partial class SmartTagMenu : System.Windows.Controls.UserControl, IMinimumResizePropertiesOwner, IHasFilterText {
		public SmartTagMenu() {
			InitializeComponent();
			ViewModel.UIElement = this;
			Unloaded += ehUnloaded;
			IsVisibleChanged += ehIsVisibleChanged;
		}
		void ehIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
			try {
				if (ViewModel == null)
					return;
				// Hooking only while shown keeps a hidden menu from reacting to view model events.
				if (IsVisible)
					ViewModel.HookEvents();
				else
					ViewModel.UnHookEvents();
			} catch (Exception exception) {
				Log.SendException(exception);
			}
		}
		void ehUnloaded(object sender, RoutedEventArgs e) {
			try {
				if (ViewModel == null)
					return;
				ViewModel.UIClosed();
			} catch (Exception exception) {
				Log.SendException(exception);
			}
		}
		/// <summary>
		/// Null when DataContext is unset or holds another type.
		/// </summary>
		public SmartTagMenuViewModel ViewModel { get { return this.DataContext as SmartTagMenuViewModel; } }
		/// <summary>
		/// These explicit members store values separate from the control's own MaxHeight and
		/// MinWidth properties.
		/// </summary>
		double IMinimumResizePropertiesOwner.MaximumHeight { get; set; }
		double IMinimumResizePropertiesOwner.MaximumWidth { get; set; }
		double IMinimumResizePropertiesOwner.MinimumHeight { get; set; }
		double IMinimumResizePropertiesOwner.MinimumWidth { get; set; }
		/// <summary>
		/// Null when there is no view model.
		/// </summary>
		public string FilterText { get { return ViewModel?.FilterText; } }
	}
}
