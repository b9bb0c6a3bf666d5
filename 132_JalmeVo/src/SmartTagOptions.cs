/*
 * Holds the smart-tag settings as plain fields and moves them to and from a DecoupledStorage under
 * the single "SmartTag" section. The constructor calls ResetToDefaults, so a fresh instance,
 * including the shared Default, starts with built-in values. Load then overwrites every field from
 * storage, passing each read a fallback value, and Save writes every field back. Load() without
 * arguments opens OptSmartTagEngine.Storage itself and disposes it afterwards. The properties
 * expose the fields with no validation, so values are kept exactly as they were assigned or read.
 */
using System.Drawing;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
	#region SmartTagOptions
	public class SmartTagOptions
	{
		#region Fields
		/// <summary>
		/// Fallbacks for the two timing settings, used by both ResetToDefaults and Load; no unit is
		/// attached here, and the setters accept any int.
		/// </summary>
		private const int INT_DefaultSmartTagWaitTime = 250;
		private const int INT_DefaultNamespaceReferenceSmartTagDelay = 2000;

		/// <summary>
		/// Every key below is read and written under this one section; renaming a key string leaves
		/// values stored under the old name unread, so Load would return its fallback instead.
		/// </summary>
		const string SECTION_SmartTag = "SmartTag";
		/// <summary>
		/// PictureColor and PictureOpacity are only read, as fallbacks in Load when the Circle keys
		/// are absent; Save never writes them.
		/// </summary>
		const string KEY_PictureColor = "PictureColor";
		const string KEY_CircleColor = "CircleColor";
		const string KEY_BorderColor = "BorderColor";
		const string KEY_PictureOpacity = "PictureOpacity";
		const string KEY_CircleOpacity = "CircleOpacity";

		const string KEY_RecommendedPictureColor = "PictureColorForRecommended";
		const string KEY_RecommendedCircleColor = "CircleColorForRecommended";
		const string KEY_RecommendedBorderColor = "BorderColorForRecommended";
		const string KEY_RecommendedPictureOpacity = "PictureOpacityForRecommended";
		const string KEY_RecommendedCircleOpacity = "CircleOpacityForRecommended";

		const string KEY_UseVs2005SmartTags = "UseVs2005SmartTags";
		const string KEY_EnableSmartTags = "EnableSmartTags";
		const string KEY_EnableSmartTagsWhileDebugging = "EnableSmartTagsWhileDebugging";
		const string KEY_SmartTagWaitTime = "SmartTagWaitTime";
		const string STR_ShowNotification = "ShowNotification";
		const string STR_NamespaceReferenceSmartTagDelay = "NamespaceReferenceSmartTagDelay";
		const string STR_ExecuteWhenSingleRefactoring = "ExecuteWhenSingleRefactoring";
		const string STR_AddToVsContextMenu = "AddToVsContextMenu";
		const string KEY_UseAsyncSmartTagMenu = "UseAsyncSmartTagMenu";

		/// <summary>
		/// Declared static readonly rather than const because Color is a struct, which C# constants
		/// cannot hold; DEFAULT_BorderColor and DEFAULT_CircleColor feed both ResetToDefaults and
		/// Load.
		/// </summary>
		internal static readonly Color DEFAULT_BorderColor = Color.FromArgb(212, 222, 238);
		internal static readonly Color DEFAULT_CircleColor = Color.FromArgb(41, 87, 165);
		internal static readonly Color DEFAULT_DarkBorderColor = Color.FromArgb(210, 220, 250);
		internal static readonly Color DEFAULT_DarkCircleColor = Color.FromArgb(210, 220, 250);
		/// <summary>
		/// Default circle opacity, assigned by ResetToDefaults and used as the fallback when
		/// neither opacity key exists in storage.
		/// </summary>
		private static readonly int DEFAULT_CircleOpacity = 150;

		/// <summary>
		/// Only DEFAULT_UseVs2005SmartTags is replaced at run time: when
		/// ProductManager.RestrictedMode is true, both ResetToDefaults and Load use true instead.
		/// </summary>
		private const bool DEFAULT_UseVs2005SmartTags = false;
		private const bool DEFAULT_EnableSmartTagsWhileDebugging = false;
		private const bool DEFAULT_AddToVsContextMenu = true;
		private const bool DEFAULT_UseAsyncSmartTagMenu = true;
		// Singleton
		public static readonly SmartTagOptions Default = new SmartTagOptions();
		#endregion

		#region Fields
		Color _BorderColor;
		Color _CircleColor;
		int _CircleOpacity;
		bool _UseVs2005SmartTags;
		bool _EnableSmartTags;
		bool _EnableSmartTagsWhileDebugging;
		int _SmartTagWaitTime;
		bool _ShowNotification;
		bool _ExecuteWhenSingleRefactoring;
		int _NamespaceReferenceSmartTagDelay;
		bool _AddToVsContextMenu;
		bool _UseAsyncSmartTagMenu;
		#endregion

		#region Constructor
		/// <summary>
		/// Starting from ResetToDefaults makes an instance usable before any Load, and Default is
		/// built this way when the type is first initialized.
		/// </summary>
		public SmartTagOptions()
		{
			ResetToDefaults();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads every setting from the given storage; the caller keeps ownership of the storage
		/// and its disposal.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			_BorderColor = storage.ReadColor(SECTION_SmartTag, KEY_BorderColor, DEFAULT_BorderColor);

			// "CircleColor", which Save writes, wins when present; the older "PictureColor" key is
			// read only when it is absent.
			if (storage.ValueExists(SECTION_SmartTag, KEY_CircleColor))
				_CircleColor = storage.ReadColor(SECTION_SmartTag, KEY_CircleColor, DEFAULT_CircleColor);
			else
				_CircleColor = storage.ReadColor(SECTION_SmartTag, KEY_PictureColor, DEFAULT_CircleColor);

			// Same precedence as the color: "CircleOpacity" is used if it exists in storage,
			// otherwise "PictureOpacity".
			if (storage.ValueExists(SECTION_SmartTag, KEY_CircleOpacity))
				_CircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_CircleOpacity, DEFAULT_CircleOpacity);
			else
				_CircleOpacity = storage.ReadInt32(SECTION_SmartTag, KEY_PictureOpacity, DEFAULT_CircleOpacity);

			// The fallback is chosen at load time, so in restricted mode true is used only when
			// the key is missing, and a stored value is passed through instead.
			bool defaultValue = ProductManager.RestrictedMode ? true : DEFAULT_UseVs2005SmartTags;
			_UseVs2005SmartTags = storage.ReadBoolean(SECTION_SmartTag, KEY_UseVs2005SmartTags, defaultValue);

			_EnableSmartTags = storage.ReadBoolean(SECTION_SmartTag, KEY_EnableSmartTags, true);
			_EnableSmartTagsWhileDebugging = storage.ReadBoolean(SECTION_SmartTag, KEY_EnableSmartTagsWhileDebugging, true);
			_SmartTagWaitTime = storage.ReadInt32(SECTION_SmartTag, KEY_SmartTagWaitTime, INT_DefaultSmartTagWaitTime);
			_ShowNotification = storage.ReadBoolean(SECTION_SmartTag, STR_ShowNotification, false);
			_NamespaceReferenceSmartTagDelay = storage.ReadInt32(SECTION_SmartTag, STR_NamespaceReferenceSmartTagDelay, INT_DefaultNamespaceReferenceSmartTagDelay);
			_ExecuteWhenSingleRefactoring = storage.ReadBoolean(SECTION_SmartTag, STR_ExecuteWhenSingleRefactoring, true);
			_AddToVsContextMenu = storage.ReadBoolean(SECTION_SmartTag, STR_AddToVsContextMenu, DEFAULT_AddToVsContextMenu);
			_UseAsyncSmartTagMenu = storage.ReadBoolean(SECTION_SmartTag, KEY_UseAsyncSmartTagMenu, DEFAULT_UseAsyncSmartTagMenu); //allow async by default
		}

		/// <summary>
		/// Opens the engine's storage, loads from it and disposes it at the end of the using block,
		/// even if Load throws.
		/// </summary>
		public void Load()
		{
			using (DecoupledStorage storage = OptSmartTagEngine.Storage)
				Load(storage);
		}

		/// <summary>
		/// Writes all twelve settings under the same section and keys Load reads, but for color and
		/// opacity only the Circle keys, so a later Load prefers these over any older Picture
		/// values.
		/// </summary>
		public void Save(DecoupledStorage storage)
		{
			storage.WriteColor(SECTION_SmartTag, KEY_BorderColor, _BorderColor);
			storage.WriteColor(SECTION_SmartTag, KEY_CircleColor, _CircleColor);
			storage.WriteInt32(SECTION_SmartTag, KEY_CircleOpacity, _CircleOpacity);

			storage.WriteBoolean(SECTION_SmartTag, KEY_UseVs2005SmartTags, _UseVs2005SmartTags);

			storage.WriteBoolean(SECTION_SmartTag, KEY_EnableSmartTags, _EnableSmartTags);
			storage.WriteBoolean(SECTION_SmartTag, KEY_EnableSmartTagsWhileDebugging, _EnableSmartTagsWhileDebugging);
			storage.WriteInt32(SECTION_SmartTag, KEY_SmartTagWaitTime, _SmartTagWaitTime);
			storage.WriteBoolean(SECTION_SmartTag, STR_ShowNotification, _ShowNotification);
			storage.WriteInt32(SECTION_SmartTag, STR_NamespaceReferenceSmartTagDelay, _NamespaceReferenceSmartTagDelay);
			storage.WriteBoolean(SECTION_SmartTag, STR_ExecuteWhenSingleRefactoring, _ExecuteWhenSingleRefactoring);
			storage.WriteBoolean(SECTION_SmartTag, STR_AddToVsContextMenu, _AddToVsContextMenu);
			storage.WriteBoolean(SECTION_SmartTag, KEY_UseAsyncSmartTagMenu, _UseAsyncSmartTagMenu);
		}

		/// <summary>
		/// Restores the built-in values in memory only; nothing reaches storage until Save is
		/// called.
		/// </summary>
		public void ResetToDefaults()
		{
			_BorderColor = DEFAULT_BorderColor;
			_CircleColor = DEFAULT_CircleColor;
			_CircleOpacity = DEFAULT_CircleOpacity;

			_UseVs2005SmartTags = ProductManager.RestrictedMode ? true : DEFAULT_UseVs2005SmartTags;

			_EnableSmartTags = true;
			_EnableSmartTagsWhileDebugging = DEFAULT_EnableSmartTagsWhileDebugging;
			_SmartTagWaitTime = INT_DefaultSmartTagWaitTime;
			_ShowNotification = false;
			_NamespaceReferenceSmartTagDelay = INT_DefaultNamespaceReferenceSmartTagDelay;
			_ExecuteWhenSingleRefactoring = true;
			_AddToVsContextMenu = DEFAULT_AddToVsContextMenu;
			_UseAsyncSmartTagMenu = DEFAULT_UseAsyncSmartTagMenu;
		}
		#endregion
		#region Properties
		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				// Assigning an equal value returns early; a different value is stored as is, with
				// no range or validity check and no notification.
				if (_BorderColor == value)
					return;
				_BorderColor = value;
			}
		}

		public Color CircleColor
		{
			get { return _CircleColor; }
			set
			{
				if (_CircleColor == value)
					return;
				_CircleColor = value;
			}
		}

		public int CircleOpacity
		{
			get { return _CircleOpacity; }
			set
			{
				if (_CircleOpacity == value)
					return;
				_CircleOpacity = value;
			}
		}

		/// <summary>
		/// Assigns directly without the equality check the other setters use; the result is the
		/// same, since nothing else happens on change.
		/// </summary>
		public bool UseVs2005SmartTags
		{
			get { return _UseVs2005SmartTags; }
			set { _UseVs2005SmartTags = value; }
		}

		public bool EnableSmartTags
		{
			get { return _EnableSmartTags; }
			set
			{
				if (_EnableSmartTags == value)
					return;
				_EnableSmartTags = value;
			}
		}

		public bool EnableSmartTagsWhileDebugging
		{
			get { return _EnableSmartTagsWhileDebugging; }
			set
			{
				if (_EnableSmartTagsWhileDebugging == value)
					return;
				_EnableSmartTagsWhileDebugging = value;
			}
		}

		/// <summary>
		/// Any int is accepted, including zero or a negative; the default is 250, from
		/// ResetToDefaults or a missing key in Load.
		/// </summary>
		public int SmartTagWaitTime
		{
			get { return _SmartTagWaitTime; }
			set
			{
				if (_SmartTagWaitTime == value)
					return;
				_SmartTagWaitTime = value;
			}
		}

		public bool ShowNotification
		{
			get { return _ShowNotification; }
			set
			{
				if (_ShowNotification == value)
					return;
				_ShowNotification = value;
			}
		}

		/// <summary>
		/// Defaults to 2000 through ResetToDefaults or a missing key in Load, and takes any int
		/// without checks.
		/// </summary>
		public int NamespaceReferenceSmartTagDelay
		{
			get { return _NamespaceReferenceSmartTagDelay; }
			set
			{
				if (_NamespaceReferenceSmartTagDelay == value)
					return;
				_NamespaceReferenceSmartTagDelay = value;
			}
		}

		public bool ExecuteWhenSingleRefactoring
		{
			get { return _ExecuteWhenSingleRefactoring; }
			set { _ExecuteWhenSingleRefactoring = value; }
		}

		public bool AddToVsContextMenu
		{
			get { return _AddToVsContextMenu; }
			set { _AddToVsContextMenu = value; }
		}

		public bool UseAsyncSmartTagMenu
		{
			get { return _UseAsyncSmartTagMenu; }
			set { _UseAsyncSmartTagMenu = value; }
		}
		#endregion
	}
	#endregion
}
