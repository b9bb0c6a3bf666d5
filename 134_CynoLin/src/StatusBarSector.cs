/*
 * A named status bar sector as a WPF UserControl: SectorName is a dependency property, Show and
 * Hide switch Visibility, and SetContent replaces the displayed content.
 */
using System.Windows;
using System.Windows.Controls;

namespace CynoLin {
	public partial class StatusBarSector: UserControl, DevExpress.ZenmeRix.StatusBar.IStatusBarSector {
		public static readonly DependencyProperty SectorNameProperty = DependencyProperty.Register("SectorName", typeof(string), typeof(StatusBarSector));

		public StatusBarSector()
			: this(string.Empty) {
		}

		public StatusBarSector(string sectorName) {
			InitializeComponent();
			SectorName = sectorName;
		}

		public void Show() {
			Visibility = Visibility.Visible;
		}

		public void Hide() {
			// Collapsed, unlike Hidden, also gives up the sector's space in the layout.
			Visibility = Visibility.Collapsed;
		}
		public void SetContent(object content) {
			Content = content;
		}

		public string SectorName {
			get { return (string)GetValue(SectorNameProperty); }
			set { SetValue(SectorNameProperty, value); }
		}

		#region IStatusBarSector Members

		bool DevExpress.ZenmeRix.StatusBar.IStatusBarSector.IsVisible {
			// WPF IsVisible is also false when an ancestor is hidden or when the sector is not in
			// a displayed tree.
			get { return IsVisible; }
		}

		#endregion
	}
}
