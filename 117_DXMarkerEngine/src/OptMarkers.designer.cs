namespace DX_MarkerEngine {
	public partial class OptMarkers {
		DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panel1;
		DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTest;
		private DevExpress.CodeRush.PlugInCore.GdiLocatorBeacon beacon;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl gbBeacons;
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl gbMarkers;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMarkerStandard;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMarkerTransient;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMarkerSystem;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch colorBookmark;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch colorMarkerSystem;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch colorMarkerTransient;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch colorMarkerStandard;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblBookmark;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbMarkersEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl gbBookmarks;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit cbBookmarksEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseActiveViewForMarkerCollect;
		DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panel2;
		DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkBeaconsEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblSelectedDuration;
		private DevExpress.CodeRush.UserControls.ColorSettingSwatch clrCustomColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnBeaconColorMatchesMarker;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblDuration;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkBeaconDuration;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblBeaconColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseCustomBeaconColor;
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.panel1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.lblTest = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.beacon = new DevExpress.CodeRush.PlugInCore.GdiLocatorBeacon( this.components );
			this.gbBeacons = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.panel2 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
			this.chkBeaconsEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblSelectedDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.clrCustomColor = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.rbnBeaconColorMatchesMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.trkBeaconDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lblBeaconColor = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.rbnUseCustomBeaconColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.gbMarkers = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.chkUseActiveViewForMarkerCollect = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.cbMarkersEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.colorMarkerSystem = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.colorMarkerTransient = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.colorMarkerStandard = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblMarkerSystem = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblMarkerTransient = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.lblMarkerStandard = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.colorBookmark = new DevExpress.CodeRush.UserControls.ColorSettingSwatch();
			this.lblBookmark = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.gbBookmarks = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
			this.cbBookmarksEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.beacon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gbBeacons)).BeginInit();
			this.gbBeacons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panel2)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gbMarkers)).BeginInit();
			this.gbMarkers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseActiveViewForMarkerCollect.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMarkersEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gbBookmarks)).BeginInit();
			this.gbBookmarks.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbBookmarksEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			//
			// panel1
			//
			this.panel1.Appearance.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Appearance.Options.UseBackColor = true;
			this.panel1.Controls.Add(this.lblTest);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(4, 169);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(522, 72);
			this.panel1.TabIndex = 9;
			//
			// lblTest
			//
			this.lblTest.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.lblTest.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
			this.lblTest.Appearance.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
			this.lblTest.AutoSizeMode = DevExpress.ZenmeRix.Controls.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lblTest.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblTest.Location = new System.Drawing.Point(4, 4);
			this.lblTest.Name = "lblTest";
			this.lblTest.Size = new System.Drawing.Size(514, 63);
			this.lblTest.TabIndex = 0;
			this.lblTest.Text = "(click to test)";
			this.lblTest.Click += new System.EventHandler(this.lblTest_Click);
			//
			// beacon
			//
			this.beacon.Color = System.Drawing.Color.SlateBlue;
			//
			// gbBeacons
			//
			this.gbBeacons.Controls.Add(this.panel1);
			this.gbBeacons.Controls.Add(this.panel2);
			this.gbBeacons.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBeacons.Location = new System.Drawing.Point(0, 234);
			this.gbBeacons.Name = "gbBeacons";
			this.gbBeacons.Size = new System.Drawing.Size(530, 246);
			this.gbBeacons.TabIndex = 10;
			this.gbBeacons.Text = "Locator Beacons";
			//
			// panel2
			//
			this.panel2.Controls.Add(this.chkBeaconsEnabled);
			this.panel2.Controls.Add(this.lblSelectedDuration);
			this.panel2.Controls.Add(this.clrCustomColor);
			this.panel2.Controls.Add(this.rbnBeaconColorMatchesMarker);
			this.panel2.Controls.Add(this.lblDuration);
			this.panel2.Controls.Add(this.trkBeaconDuration);
			this.panel2.Controls.Add(this.lblBeaconColor);
			this.panel2.Controls.Add(this.rbnUseCustomBeaconColor);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(4, 19);
			this.panel2.Margin = new System.Windows.Forms.Padding(0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(522, 150);
			this.panel2.TabIndex = 10;
			//
			// chkBeaconsEnabled
			//
			this.chkBeaconsEnabled.Location = new System.Drawing.Point(6, 6);
			this.chkBeaconsEnabled.Name = "chkBeaconsEnabled";
			this.chkBeaconsEnabled.Properties.Caption = "Enabled";
			this.chkBeaconsEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkBeaconsEnabled.TabIndex = 1;
			this.chkBeaconsEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// lblSelectedDuration
			//
			this.lblSelectedDuration.Location = new System.Drawing.Point(137, 128);
			this.lblSelectedDuration.Name = "lblSelectedDuration";
			this.lblSelectedDuration.Size = new System.Drawing.Size(42, 13);
			this.lblSelectedDuration.TabIndex = 8;
			this.lblSelectedDuration.Text = "(700 ms)";
			//
			// clrCustomColor
			//
			this.clrCustomColor.BindingGroup = "Markers";
			this.clrCustomColor.BindingSetting = "Beacon";
			this.clrCustomColor.InternalCloseOnLostFocus = true;
			this.clrCustomColor.InternalCloseOnOuterMouseClick = true;
			this.clrCustomColor.Color = System.Drawing.Color.SlateBlue;
			this.clrCustomColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrCustomColor.DropDownOnMouseHover = false;
			this.clrCustomColor.EditValue = "colorSwatch2";
			this.clrCustomColor.Location = new System.Drawing.Point(242, 51);
			this.clrCustomColor.Name = "clrCustomColor";
			this.clrCustomColor.Properties.PopupSizeable = false;
			this.clrCustomColor.Properties.ShowPopupCloseButton = false;
			this.clrCustomColor.ShowColorName = false;
			this.clrCustomColor.Size = new System.Drawing.Size(152, 20);
			this.clrCustomColor.TabIndex = 5;
			this.clrCustomColor.ToolTip = null;
			//
			// rbnBeaconColorMatchesMarker
			//
			this.rbnBeaconColorMatchesMarker.Location = new System.Drawing.Point(120, 25);
			this.rbnBeaconColorMatchesMarker.Name = "rbnBeaconColorMatchesMarker";
			this.rbnBeaconColorMatchesMarker.Properties.Caption = "Match marker color";
			this.rbnBeaconColorMatchesMarker.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnBeaconColorMatchesMarker.Properties.RadioGroupIndex = 0;
			this.rbnBeaconColorMatchesMarker.Size = new System.Drawing.Size(222, 18);
			this.rbnBeaconColorMatchesMarker.TabIndex = 3;
			this.rbnBeaconColorMatchesMarker.TabStop = false;
			//
			// lblDuration
			//
			this.lblDuration.Location = new System.Drawing.Point(24, 89);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(45, 13);
			this.lblDuration.TabIndex = 6;
			this.lblDuration.Text = "Duration:";
			//
			// trkBeaconDuration
			//
			this.trkBeaconDuration.EditValue = 700;
			this.trkBeaconDuration.Location = new System.Drawing.Point(122, 80);
			this.trkBeaconDuration.Name = "trkBeaconDuration";
			this.trkBeaconDuration.Properties.AllowFocused = false;
			this.trkBeaconDuration.Properties.LargeChange = 500;
			this.trkBeaconDuration.Properties.Maximum = 3000;
			this.trkBeaconDuration.Properties.Minimum = 100;
			this.trkBeaconDuration.Properties.SmallChange = 100;
			this.trkBeaconDuration.Properties.TickFrequency = 100;
			this.trkBeaconDuration.Size = new System.Drawing.Size(375, 45);
			this.trkBeaconDuration.TabIndex = 7;
			this.trkBeaconDuration.Value = 700;
			this.trkBeaconDuration.ValueChanged += new System.EventHandler(this.trkBeaconDuration_ValueChanged);
			//
			// lblBeaconColor
			//
			this.lblBeaconColor.Location = new System.Drawing.Point(24, 27);
			this.lblBeaconColor.Name = "lblBeaconColor";
			this.lblBeaconColor.Size = new System.Drawing.Size(67, 13);
			this.lblBeaconColor.TabIndex = 2;
			this.lblBeaconColor.Text = "Beacon Color:";
			//
			// rbnUseCustomBeaconColor
			//
			this.rbnUseCustomBeaconColor.Location = new System.Drawing.Point(120, 53);
			this.rbnUseCustomBeaconColor.Name = "rbnUseCustomBeaconColor";
			this.rbnUseCustomBeaconColor.Properties.Caption = "Custom:";
			this.rbnUseCustomBeaconColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseCustomBeaconColor.Properties.RadioGroupIndex = 0;
			this.rbnUseCustomBeaconColor.Size = new System.Drawing.Size(116, 18);
			this.rbnUseCustomBeaconColor.TabIndex = 4;
			this.rbnUseCustomBeaconColor.TabStop = false;
			//
			// gbMarkers
			//
			this.gbMarkers.Controls.Add(this.chkUseActiveViewForMarkerCollect);
			this.gbMarkers.Controls.Add(this.cbMarkersEnabled);
			this.gbMarkers.Controls.Add(this.colorMarkerSystem);
			this.gbMarkers.Controls.Add(this.colorMarkerTransient);
			this.gbMarkers.Controls.Add(this.colorMarkerStandard);
			this.gbMarkers.Controls.Add(this.lblMarkerSystem);
			this.gbMarkers.Controls.Add(this.lblMarkerTransient);
			this.gbMarkers.Controls.Add(this.lblMarkerStandard);
			this.gbMarkers.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbMarkers.Location = new System.Drawing.Point(0, 0);
			this.gbMarkers.Name = "gbMarkers";
			this.gbMarkers.Size = new System.Drawing.Size(530, 154);
			this.gbMarkers.TabIndex = 11;
			this.gbMarkers.Text = "Markers";
			//
			// chkUseActiveViewForMarkerCollect
			//
			this.chkUseActiveViewForMarkerCollect.Location = new System.Drawing.Point(28, 130);
			this.chkUseActiveViewForMarkerCollect.Name = "chkUseActiveViewForMarkerCollect";
			this.chkUseActiveViewForMarkerCollect.Properties.Caption = "Use active text view when collecting markers";
			this.chkUseActiveViewForMarkerCollect.Size = new System.Drawing.Size(496, 18);
			this.chkUseActiveViewForMarkerCollect.TabIndex = 10;
			//
			// cbMarkersEnabled
			//
			this.cbMarkersEnabled.Location = new System.Drawing.Point(9, 19);
			this.cbMarkersEnabled.Name = "cbMarkersEnabled";
			this.cbMarkersEnabled.Properties.Caption = "Enabled";
			this.cbMarkersEnabled.Size = new System.Drawing.Size(75, 18);
			this.cbMarkersEnabled.TabIndex = 9;
			this.cbMarkersEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// colorMarkerSystem
			//
			this.colorMarkerSystem.BindingGroup = "Markers";
			this.colorMarkerSystem.BindingSetting = "System";
			this.colorMarkerSystem.InternalCloseOnLostFocus = true;
			this.colorMarkerSystem.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerSystem.Color = System.Drawing.Color.LightGray;
			this.colorMarkerSystem.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerSystem.DropDownOnMouseHover = false;
			this.colorMarkerSystem.EditValue = "colorSwatch2";
			this.colorMarkerSystem.Location = new System.Drawing.Point(100, 98);
			this.colorMarkerSystem.Name = "colorMarkerSystem";
			this.colorMarkerSystem.Properties.PopupSizeable = false;
			this.colorMarkerSystem.Properties.ShowPopupCloseButton = false;
			this.colorMarkerSystem.ShowColorName = false;
			this.colorMarkerSystem.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerSystem.TabIndex = 8;
			this.colorMarkerSystem.ToolTip = null;
			//
			// colorMarkerTransient
			//
			this.colorMarkerTransient.BindingGroup = "Markers";
			this.colorMarkerTransient.BindingSetting = "Transient";
			this.colorMarkerTransient.InternalCloseOnLostFocus = true;
			this.colorMarkerTransient.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerTransient.Color = System.Drawing.Color.Blue;
			this.colorMarkerTransient.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerTransient.DropDownOnMouseHover = false;
			this.colorMarkerTransient.EditValue = "colorSwatch2";
			this.colorMarkerTransient.Location = new System.Drawing.Point(100, 72);
			this.colorMarkerTransient.Name = "colorMarkerTransient";
			this.colorMarkerTransient.Properties.PopupSizeable = false;
			this.colorMarkerTransient.Properties.ShowPopupCloseButton = false;
			this.colorMarkerTransient.ShowColorName = false;
			this.colorMarkerTransient.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerTransient.TabIndex = 7;
			this.colorMarkerTransient.ToolTip = null;
			//
			// colorMarkerStandard
			//
			this.colorMarkerStandard.BindingGroup = "Markers";
			this.colorMarkerStandard.BindingSetting = "Standard";
			this.colorMarkerStandard.InternalCloseOnLostFocus = true;
			this.colorMarkerStandard.InternalCloseOnOuterMouseClick = true;
			this.colorMarkerStandard.Color = System.Drawing.Color.Red;
			this.colorMarkerStandard.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorMarkerStandard.DropDownOnMouseHover = false;
			this.colorMarkerStandard.EditValue = "colorSwatch2";
			this.colorMarkerStandard.Location = new System.Drawing.Point(100, 46);
			this.colorMarkerStandard.Name = "colorMarkerStandard";
			this.colorMarkerStandard.Properties.PopupSizeable = false;
			this.colorMarkerStandard.Properties.ShowPopupCloseButton = false;
			this.colorMarkerStandard.ShowColorName = false;
			this.colorMarkerStandard.Size = new System.Drawing.Size(152, 20);
			this.colorMarkerStandard.TabIndex = 6;
			this.colorMarkerStandard.ToolTip = null;
			//
			// lblMarkerSystem
			//
			this.lblMarkerSystem.Location = new System.Drawing.Point(27, 101);
			this.lblMarkerSystem.Name = "lblMarkerSystem";
			this.lblMarkerSystem.Size = new System.Drawing.Size(39, 13);
			this.lblMarkerSystem.TabIndex = 2;
			this.lblMarkerSystem.Text = "System:";
			//
			// lblMarkerTransient
			//
			this.lblMarkerTransient.Location = new System.Drawing.Point(27, 75);
			this.lblMarkerTransient.Name = "lblMarkerTransient";
			this.lblMarkerTransient.Size = new System.Drawing.Size(49, 13);
			this.lblMarkerTransient.TabIndex = 1;
			this.lblMarkerTransient.Text = "Transient:";
			//
			// lblMarkerStandard
			//
			this.lblMarkerStandard.Location = new System.Drawing.Point(27, 49);
			this.lblMarkerStandard.Name = "lblMarkerStandard";
			this.lblMarkerStandard.Size = new System.Drawing.Size(48, 13);
			this.lblMarkerStandard.TabIndex = 0;
			this.lblMarkerStandard.Text = "Standard:";
			//
			// colorBookmark
			//
			this.colorBookmark.BindingGroup = "Markers";
			this.colorBookmark.BindingSetting = "Bookmark";
			this.colorBookmark.InternalCloseOnLostFocus = true;
			this.colorBookmark.InternalCloseOnOuterMouseClick = true;
			this.colorBookmark.Color = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 224 ) ) ) ), ( (int)( ( (byte)( 137 ) ) ) ), ( (int)( ( (byte)( 0 ) ) ) ) );
			this.colorBookmark.Cursor = System.Windows.Forms.Cursors.Hand;
			this.colorBookmark.DropDownOnMouseHover = false;
			this.colorBookmark.EditValue = "colorSwatch2";
			this.colorBookmark.Location = new System.Drawing.Point(100, 47);
			this.colorBookmark.Name = "colorBookmark";
			this.colorBookmark.Properties.PopupSizeable = false;
			this.colorBookmark.Properties.ShowPopupCloseButton = false;
			this.colorBookmark.ShowColorName = false;
			this.colorBookmark.Size = new System.Drawing.Size(152, 20);
			this.colorBookmark.TabIndex = 9;
			this.colorBookmark.ToolTip = null;
			//
			// lblBookmark
			//
			this.lblBookmark.Location = new System.Drawing.Point(27, 51);
			this.lblBookmark.Name = "lblBookmark";
			this.lblBookmark.Size = new System.Drawing.Size(50, 13);
			this.lblBookmark.TabIndex = 3;
			this.lblBookmark.Text = "Bookmark:";
			//
			// gbBookmarks
			//
			this.gbBookmarks.Controls.Add(this.cbBookmarksEnabled);
			this.gbBookmarks.Controls.Add(this.colorBookmark);
			this.gbBookmarks.Controls.Add(this.lblBookmark);
			this.gbBookmarks.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbBookmarks.Location = new System.Drawing.Point(0, 154);
			this.gbBookmarks.Name = "gbBookmarks";
			this.gbBookmarks.Size = new System.Drawing.Size(530, 80);
			this.gbBookmarks.TabIndex = 12;
			this.gbBookmarks.Text = "Bookmarks";
			//
			// cbBookmarksEnabled
			//
			this.cbBookmarksEnabled.Location = new System.Drawing.Point(9, 19);
			this.cbBookmarksEnabled.Name = "cbBookmarksEnabled";
			this.cbBookmarksEnabled.Properties.Caption = "Enabled";
			this.cbBookmarksEnabled.Size = new System.Drawing.Size(75, 18);
			this.cbBookmarksEnabled.TabIndex = 10;
			this.cbBookmarksEnabled.CheckedChanged += new System.EventHandler(this.chkBeaconsEnabled_CheckedChanged);
			//
			// OptMarkers
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.gbBeacons);
			this.Controls.Add(this.gbBookmarks);
			this.Controls.Add(this.gbMarkers);
			this.Name = "OptMarkers";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptMarkers_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptMarkers_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptMarkers_RestoreDefaults);
			((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.beacon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gbBeacons)).EndInit();
			this.gbBeacons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panel2)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkBeaconsEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomColor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnBeaconColorMatchesMarker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBeaconDuration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseCustomBeaconColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gbMarkers)).EndInit();
			this.gbMarkers.ResumeLayout(false);
			this.gbMarkers.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkUseActiveViewForMarkerCollect.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbMarkersEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerSystem)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerTransient)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorMarkerStandard)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorBookmark)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gbBookmarks)).EndInit();
			this.gbBookmarks.ResumeLayout(false);
			this.gbBookmarks.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbBookmarksEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		protected override void Dispose(bool aDisposing) {
			if (aDisposing && components != null) {
				components.Dispose();
			}
			base.Dispose(aDisposing);
		}
	}
}
