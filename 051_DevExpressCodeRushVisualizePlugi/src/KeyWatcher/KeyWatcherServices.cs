using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Win32;

namespace DevExpress.CodeRush.VisualizePlugins.KeyWatcher {
	/// <summary>
	/// The key watcher: a window listing the keys pressed in the IDE (as "Ctrl+Shift+A"), the newest first, while it is
	/// open; closing it stops the watching and forgets the keys.
	/// </summary>
	[Export(typeof(KeyWatcherServices))]
	public class KeyWatcherServices {
		readonly ObservableCollection<string> keys = new ObservableCollection<string>();
		Window window;

		[Import]
		public IKeyboardEvents KeyboardEvents { get; set; }

		public void ShowWindow() {
			if (window == null) {
				window = new Window {
					Title = "Key Watcher",
					Width = 240,
					Height = 320,
					Topmost = true,
					ShowInTaskbar = false,
					Content = new ListBox { ItemsSource = keys }
				};
				window.Closed += (s, e) => {
					KeyboardEvents.KeyPressed -= ehKeyPressed;
					keys.Clear();
					window = null;
				};
				KeyboardEvents.KeyPressed += ehKeyPressed;
			}
			window.Show();
			window.Activate();
		}

		void ehKeyPressed(KeyPressedEventArgs ea) {
			window?.Dispatcher.BeginInvoke(new System.Action(() => keys.Insert(0, ea.DisplayName)));
		}
	}
}
