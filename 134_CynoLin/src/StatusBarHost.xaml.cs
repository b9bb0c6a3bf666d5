/*
 * Keeps status bar sectors as children of the sectors panel, where they are added (optionally with
 * icon content), found by name and removed. Lookup and removal only see that panel's children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.ZenmeRix.StatusBar;


namespace CynoLin{
	/// <summary>
	/// Interaction logic for StatusBarHost.xaml
	/// </summary>
	public partial class StatusBarHost : UserControl {

		public StatusBarHost() {
			InitializeComponent();
		}

		public IStatusBarSector AddSector(string name) {
			StatusBarSector result = new StatusBarSector(name);
			sectors.Children.Add(result);
			return result;
		}

		public IStatusBarSector AddSectorWithIcon(string name, object icon, object hintContent, bool useHintSettings) {
			IStatusBarSector result = AddSector(name);
			if(result == null)
				return null;
			FrameworkElement hint = hintContent as FrameworkElement;
			// The sector is added before the hint is checked, so when hintContent is not a
			// FrameworkElement the new sector is taken back out and null is returned.
			if(result == null || hint == null) {
				RemoveSector(result);
				return null;
			}
			var sectorContent = new SectorIconUserControl(useHintSettings) {
				IconContent = icon,
				HintContent = hint
			};
			result.SetContent(sectorContent);
			return result;
		}

		public void RemoveSector(string name) {
			if(string.IsNullOrEmpty(name))
				return;
			IStatusBarSector sector = FindSector(name);
			RemoveSector(sector);
		}

		public void RemoveSector(IStatusBarSector sector) {
			StatusBarSector source = sector as StatusBarSector;
			if(source == null || !sectors.Children.Contains(source))
				return;
			// Only sectors whose content is a SectorIconUserControl have a hint, and it is closed
			// before the sector leaves the panel.
			SectorIconUserControl iconUserControl = source.Content as SectorIconUserControl;
			if(iconUserControl != null)
				iconUserControl.CloseHint();
			sectors.Children.Remove(source);
		}

		public IStatusBarSector FindSector(string name) {
			foreach(object child in sectors.Children) {
				IStatusBarSector sector = child as IStatusBarSector;
				// Names match under invariant-culture comparison, and with duplicate names the
				// first child in panel order is returned.
				if(sector != null && string.Compare(sector.SectorName, name, StringComparison.InvariantCulture) == 0)
					return sector;
			}
			return null;
		}
	}
}
