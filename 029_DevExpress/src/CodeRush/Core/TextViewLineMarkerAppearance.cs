/*
 * Holds the colors and opacities used to paint code-difference line markers for the add, delete,
 * modify and default kinds. The colors are settings registered with the base color group, while
 * the four opacities are plain integers read from and written to decoupled storage under the
 * options path. Instance demands the options page from the loader and creates and loads its own
 * instance only if that demand did not already set one. When the options page is edited, the
 * opacities are snapshotted on prepare, restored on cancel and written to storage on commit.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	public class TextViewLineMarkerAppearance : ColorSettingGroup {
		/// <summary>
		/// Storage path shared by Load, CommitChanges and the collection of default colors.
		/// Changing it detaches any values saved earlier.
		/// </summary>
		private const string STR_Options = @"Editor\Painting\Code Difference";
		/// <summary>
		/// Group name passed to the base class, and also used in the options page path that
		/// Instance demands.
		/// </summary>
		private const string STR_Name = "Code Difference";
		private const string STR_Appearance = "Appearance";
		/// <summary>
		/// Keys for the color settings. The same key registers a setting and sets its default
		/// color, so both uses must match.
		/// </summary>
		private const string STR_AddMarkerColor = "AddMarkerColor";
		private const string STR_DeleteMarkerColor = "DeleteMarkerColor";
		private const string STR_ModifyMarkerColor = "ModifyMarkerColor";
		private const string STR_DefaultMarkerColor = "DefaultMarkerColor";
		
		private const string STR_AddMarkerColorDisplayName = "Add Marker Color";
		private const string STR_DeleteMarkerColorDisplayName = "Delete Marker Color";
		private const string STR_ModifyMarkerColorDisplayName = "Modify Marker Color";
		private const string STR_DefaultMarkerColorDisplayName = "Default Marker Color";
				
		/// <summary>
		/// Storage keys for the opacity values, all read and written under the Appearance section.
		/// </summary>
		private const string STR_AddMarkerOpacity = "AddMarkerOpacity";
		private const string STR_DeleteMarkerOpacity = "DeleteMarkerOpacity";
		private const string STR_ModifyMarkerOpacity = "ModifyMarkerOpacity";
		private const string STR_DefaultMarkerOpacity = "DefaultMarkerOpacity";
		
		/// <summary>
		/// Fallback colors, used both when the settings are registered and when storage holds no
		/// saved color.
		/// </summary>
		private static Color COLOR_AddMarkerColor = Color.FromArgb(167, 255, 175);
		private static Color COLOR_DeleteMarkerColor = Color.Red;
		private static Color COLOR_ModifyMarkerColor = Color.Blue;
		private static Color COLOR_DefaultMarkerColor = Color.Transparent;
		
		/// <summary>
		/// Fallback opacities: add starts at 200, and the other three start at 100.
		/// </summary>
		private static int INT_AddMarkerOpacity = 200;
		private static int INT_DeleteMarkerOpacity = 100;
		private static int INT_ModifyMarkerOpacity = 100;
		private static int INT_DefaultMarkerOpacity = 100;

		private ColorSetting _AddMarkerColor;
		private ColorSetting _DeleteMarkerColor;
		private ColorSetting _ModifyMarkerColor;
		private ColorSetting _DefaultMarkerColor;

		/// <summary>
		/// Working opacity values, edited through the properties.
		/// </summary>
		private int _AddMarkerOpacity;
		private int _DeleteMarkerOpacity;
		private int _ModifyMarkerOpacity;
		private int _DefaultMarkerOpacity;
		
		/// <summary>
		/// Snapshot taken when the options page is prepared and used to undo edits on cancel.
		/// _Cached tells whether a snapshot is held.
		/// </summary>
		private int _AddMarkerOpacityCached;
		private int _DeleteMarkerOpacityCached;
		private int _ModifyMarkerOpacityCached;
		private int _DefaultMarkerOpacityCached;
		private bool _Cached;
		private static TextViewLineMarkerAppearance _Instance;
		/// <summary>
		/// Checks again after the demand because the demand may have assigned _Instance. Only if it
		/// is still null is a new instance created and its opacities loaded from storage.
		/// </summary>
		public static TextViewLineMarkerAppearance Instance {
			get {
				if (_Instance != null)
					return _Instance;
				CodeRush.LoaderEngine.Demand(DemandType.OptionsPage, System.IO.Path.Combine("Color", STR_Name));
				if (_Instance != null)
					return _Instance;
				_Instance = new TextViewLineMarkerAppearance();
				_Instance.Load();
				return _Instance;
			}
			set { _Instance = value; }
		}
		/// <summary>
		/// Registers the four color settings and sets the opacities to their fallbacks. Stored
		/// opacities are read only by Load.
		/// </summary>
		public TextViewLineMarkerAppearance() : base(STR_Name) {
			InitializeColorSettings();
		}
		private void InitializeColorSettings() {
			_AddMarkerColor = AddSetting(STR_AddMarkerColor, STR_AddMarkerColorDisplayName, COLOR_AddMarkerColor);
			_DeleteMarkerColor = AddSetting(STR_DeleteMarkerColor, STR_DeleteMarkerColorDisplayName, COLOR_DeleteMarkerColor);
			_ModifyMarkerColor = AddSetting(STR_ModifyMarkerColor, STR_ModifyMarkerColorDisplayName, COLOR_ModifyMarkerColor);
			_DefaultMarkerColor = AddSetting(STR_DefaultMarkerColor, STR_DefaultMarkerColorDisplayName, COLOR_DefaultMarkerColor);
			_AddMarkerOpacity = INT_AddMarkerOpacity;
			_DeleteMarkerOpacity = INT_DeleteMarkerOpacity;
			_ModifyMarkerOpacity = INT_ModifyMarkerOpacity;
			_DefaultMarkerOpacity = INT_DefaultMarkerOpacity;
		}
		/// <summary>
		/// Stored colors are read and offered as defaults only for the default scheme; other
		/// schemes are left untouched here.
		/// </summary>
		protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea) {
			if (ea == null)
				return;
			if (ea.IsDefaultScheme) {
				using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
					CollectDefaultSettings(storage, ea);
			}
		}

		/// <summary>
		/// Reads each default color from storage, falling back to the built-in color when none is
		/// saved. It then sets the color under the same key the setting was registered with.
		/// </summary>
		private void CollectDefaultSettings(DecoupledStorage storage, CollectDefaultColorSettingsEventArgs e) {
			if (storage == null)
				return;
			Color addMarkerColor = storage.ReadColor(STR_Appearance, STR_AddMarkerColor, COLOR_AddMarkerColor);
			Color deleteMarkerColor = storage.ReadColor(STR_Appearance, STR_DeleteMarkerColor, COLOR_DeleteMarkerColor);
			Color modifyMarkerColor = storage.ReadColor(STR_Appearance, STR_ModifyMarkerColor, COLOR_ModifyMarkerColor);
			Color defaultMarkerColor = storage.ReadColor(STR_Appearance, STR_DefaultMarkerColor, COLOR_DefaultMarkerColor);
			e.SetDefaultColor(STR_AddMarkerColor, addMarkerColor);
			e.SetDefaultColor(STR_DeleteMarkerColor, deleteMarkerColor);
			e.SetDefaultColor(STR_ModifyMarkerColor, modifyMarkerColor);
			e.SetDefaultColor(STR_DefaultMarkerColor, defaultMarkerColor);			
		}

		/// <summary>
		/// The color properties pass straight through to the registered settings.
		/// </summary>
		public Color AddMarkerColor {
			get { return _AddMarkerColor.Color; }
			set { _AddMarkerColor.Color = value; }
		}
		public Color DeleteMarkerColor {
			get { return _DeleteMarkerColor.Color; }
			set { _DeleteMarkerColor.Color = value; }
		}
		public Color ModifyMarkerColor {
			get { return _ModifyMarkerColor.Color; }
			set { _ModifyMarkerColor.Color = value; }
		}
		public Color DefaultMarkerColor {
			get { return _DefaultMarkerColor.Color; }
			set { _DefaultMarkerColor.Color = value; }
		}
		/// <summary>
		/// The opacity setters only store the value, with no range check, and it stays as given
		/// until SaveTo writes it.
		/// </summary>
		public int AddMarkerOpacity {
			get { return _AddMarkerOpacity; }
			set {
				if (_AddMarkerOpacity == value)
					return;
				_AddMarkerOpacity = value;
			}
		}
		public int DeleteMarkerOpacity {
			get { return _DeleteMarkerOpacity; }
			set {
				if (_DeleteMarkerOpacity == value)
					return;
				_DeleteMarkerOpacity = value;
			}
		}
		public int ModifyMarkerOpacity {
			get { return _ModifyMarkerOpacity; }
			set {
				if (_ModifyMarkerOpacity == value)
					return;
				_ModifyMarkerOpacity = value;
			}
		}
		public int DefaultMarkerOpacity {
			get { return _DefaultMarkerOpacity; }
			set {
				if (_DefaultMarkerOpacity == value)
					return;
				_DefaultMarkerOpacity = value;
			}
		}
		
		
		public void Load() {
			using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
				LoadFrom(storage);
		}
		/// <summary>
		/// A null storage leaves the opacities unchanged, and missing keys fall back to the
		/// built-in values.
		/// </summary>
		public void LoadFrom(DecoupledStorage storage) {
			if (storage == null)
				return;
			_AddMarkerOpacity = storage.ReadInt32(STR_Appearance, STR_AddMarkerOpacity, INT_AddMarkerOpacity);
			_DeleteMarkerOpacity = storage.ReadInt32(STR_Appearance, STR_DeleteMarkerOpacity, INT_DeleteMarkerOpacity);
			_ModifyMarkerOpacity = storage.ReadInt32(STR_Appearance, STR_ModifyMarkerOpacity, INT_ModifyMarkerOpacity);
			_DefaultMarkerOpacity = storage.ReadInt32(STR_Appearance, STR_DefaultMarkerOpacity, INT_DefaultMarkerOpacity);
		}
		/// <summary>
		/// Colors are saved through the color service when one exists, and the opacities are
		/// written to the given storage.
		/// </summary>
		public void SaveTo(DecoupledStorage storage) {
			if (storage == null)
				return;
			if (CodeRush.Color != null)
				CodeRush.Color.Save(this);
			storage.WriteInt32(STR_Appearance, STR_AddMarkerOpacity, _AddMarkerOpacity);
			storage.WriteInt32(STR_Appearance, STR_DeleteMarkerOpacity, _DeleteMarkerOpacity);
			storage.WriteInt32(STR_Appearance, STR_ModifyMarkerOpacity, _ModifyMarkerOpacity);
			storage.WriteInt32(STR_Appearance, STR_DefaultMarkerOpacity, _DefaultMarkerOpacity);
		}

		/// <summary>
		/// The snapshot is taken once per editing session: repeated prepares keep the first
		/// snapshot until cancel or commit clears _Cached. The finally block sets the flag even if
		/// copying fails.
		/// </summary>
		public override void OnPrepareOptionsPage() {
			base.OnPrepareOptionsPage();
			if (_Cached)
				return;
			try {
				_AddMarkerOpacityCached = _AddMarkerOpacity;
				_DeleteMarkerOpacityCached = _DeleteMarkerOpacity;
				_ModifyMarkerOpacityCached = _ModifyMarkerOpacity;
				_DefaultMarkerOpacityCached = _DefaultMarkerOpacity;
			}
			finally {
				_Cached = true;
			}
		}

		/// <summary>
		/// Without a snapshot, only the base class's cancel runs. With one, the opacities return to
		/// their prepared values, and the snapshot is discarded. For example, an add opacity set to
		/// 150 after preparing at 200 goes back to 200.
		/// </summary>
		public override void CancelChanges() {
			base.CancelChanges();
			if (!_Cached)
				return;
			try {
				_AddMarkerOpacity = _AddMarkerOpacityCached;
				_DeleteMarkerOpacity = _DeleteMarkerOpacityCached;
				_ModifyMarkerOpacity = _ModifyMarkerOpacityCached;
				_DefaultMarkerOpacity = _DefaultMarkerOpacityCached;
			}
			finally {
				_Cached = false;
			}
		}
		
		/// <summary>
		/// Resets only the working opacities and keeps the snapshot, so a later cancel still
		/// returns to the values held when the page was prepared.
		/// </summary>
		public override void RestoreDefaults() {
			base.RestoreDefaults();
			_AddMarkerOpacity = INT_AddMarkerOpacity;
			_DeleteMarkerOpacity = INT_DeleteMarkerOpacity;
			_ModifyMarkerOpacity = INT_ModifyMarkerOpacity;
			_DefaultMarkerOpacity = INT_DefaultMarkerOpacity;
		}

		/// <summary>
		/// Drops the snapshot, then saves the colors and the opacities through SaveTo.
		/// </summary>
		public override void CommitChanges() {
			base.CommitChanges();
			_Cached = false;
			using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
				SaveTo(storage);
		}
	}
}
