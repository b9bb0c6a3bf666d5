/*
 * Options page under Editor\Navigation named Markers that edits a Settings object for beacons,
 * markers and bookmarks. PreparePage and HandleOptionsChanged both run Reload, which loads
 * Settings from storage and pushes its values into the controls. CommitChanges copies control
 * values back into Settings and stores them, while RestoreDefaults resets Settings and refreshes
 * the controls. The test label lets the user preview a beacon with the current choices.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DX_MarkerEngine {
	public partial class OptMarkers : OptionsPage {
		public OptMarkers() : base() {
			InitializeComponent();
		}
		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return "Editor\\Navigation";
		}
		public static string GetPageName() {
			return "Markers";
		}
		/// <summary>
		/// Storage for the same category and page name that the page itself reports.
		/// </summary>
		public static DecoupledStorage Storage {
			get {
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}
		public override string Category {
			get {
				return GetCategory();
			}
		}
		public override string PageName {
			get {
				return GetPageName();
			}
		}
		private void OptMarkers_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			Settings.BeaconsEnabled = chkBeaconsEnabled.Checked;
			Settings.BeaconColorMatchesMarker = rbnBeaconColorMatchesMarker.Checked;
			Settings.BeaconDuration = trkBeaconDuration.Value;
			Settings.MarkersEnabled = cbMarkersEnabled.Checked;
			Settings.BookmarksEnabled = cbBookmarksEnabled.Checked;
			Settings.UseActiveViewForMarkerCollect = chkUseActiveViewForMarkerCollect.Checked;
			Settings.Store(ea.Storage);
		}
		private void OptMarkers_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}
		private void OptMarkers_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
			Settings.ResetToDefaults();
			RefreshFromSettings();
		}
		void Reload(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			 this.Settings.Load(ea.Storage);
			// The test label takes the editor's background and text colors so the beacon preview
			// looks as it would in the editor.
			lblTest.BackColor = CodeRush.VSSettings.BackgroundColor;
			lblTest.ForeColor = CodeRush.VSSettings.PlainText.ForegroundColor;
			// Setting Checked can raise the CheckedChanged handlers, so EnableControls runs again
			// afterward to cover values that did not change.
			RefreshFromSettings();
			EnableControls();
			UpdateDurationLabel();
		}
		protected override void HandleOptionsChanged(DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}
		void RefreshFromSettings() {
			chkBeaconsEnabled.Checked = Settings.BeaconsEnabled;
			rbnBeaconColorMatchesMarker.Checked = Settings.BeaconColorMatchesMarker;
			// Only one flag is stored, so the custom-color option is always set to its opposite.
			rbnUseCustomBeaconColor.Checked = !rbnBeaconColorMatchesMarker.Checked;
			trkBeaconDuration.Value = Settings.BeaconDuration;
			cbMarkersEnabled.Checked = Settings.MarkersEnabled;
			cbBookmarksEnabled.Checked = Settings.BookmarksEnabled;
			chkUseActiveViewForMarkerCollect.Checked = Settings.UseActiveViewForMarkerCollect;
		}
		public Settings Settings {
			get {
				// Created on first access, so Reload, Commit and RestoreDefaults all share one
				// instance.
				if (_Settings == null )
					_Settings = new Settings();
				return _Settings;
			}
		}
		Settings _Settings;
		private void chkBeaconsEnabled_CheckedChanged(object sender, EventArgs e) {
			EnableControls();
		}
		/// <summary>
		/// Each check box enables its own group of controls: beacons, then markers, then bookmarks.
		/// </summary>
		public void EnableControls() {
			bool flag = chkBeaconsEnabled.Checked;
			rbnBeaconColorMatchesMarker.Enabled = flag;
			clrCustomColor.Enabled = flag;
			rbnUseCustomBeaconColor.Enabled = flag;
			trkBeaconDuration.Enabled = flag;
			lblDuration.Enabled = flag;
			lblBeaconColor.Enabled = flag;
			lblSelectedDuration.Enabled = flag;
			flag = cbMarkersEnabled.Checked;
			lblMarkerStandard.Enabled = flag;
			lblMarkerTransient.Enabled = flag;
			lblMarkerSystem.Enabled = flag;
			colorMarkerStandard.Enabled = flag;
			colorMarkerTransient.Enabled = flag;
			colorMarkerSystem.Enabled = flag;
			chkUseActiveViewForMarkerCollect.Enabled = flag;
			flag = cbBookmarksEnabled.Checked;
			lblBookmark.Enabled = flag;
			colorBookmark.Enabled = flag;
		}
		public void UpdateDurationLabel() {
			lblSelectedDuration.Text = String.Format("({0} ms)", trkBeaconDuration.Value);
		}
		void trkBeaconDuration_ValueChanged(object sender, EventArgs e) {
			UpdateDurationLabel();
		}
		void lblTest_Click(object sender, EventArgs e) {
			if (rbnBeaconColorMatchesMarker.Checked) {
				// Red is used as the preview color for the "Match marker color" choice.
				beacon.Color = Color.Red;
			} else {
				beacon.Color = clrCustomColor.Color;
			}
			beacon.Duration = trkBeaconDuration.Value;
			// A beacon still running is stopped so the preview can restart.
			if (beacon.PercentRemaining > 0)
				beacon.Stop();
			int size = 150;
			int x = lblTest.Width / 2;
			int y = lblTest.Height / 2;
			// Centers a 150-pixel square on the label; for a 514x63 label, x=257 and y=31 give a
			// rectangle from (182,-44), which extends past the label's top.
			Rectangle location = new Rectangle(x-(size/2), y-(size/2), size, size);
			beacon.Start((DevExpress.CodeRush.Win32.HWND)lblTest.Handle, location);
		}
	}
}
