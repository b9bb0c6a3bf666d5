/*
 * Holds the marker, beacon and bookmark navigation options in memory and moves them to and from a
 * DecoupledStorage for the Markers page. Construction loads at once, and each read passes a
 * built-in constant as its fallback value. Store writes the same section and key pairs back.
 * ResetToDefaults changes only the fields, so a later Store is needed to persist it, and setters
 * just assign without notifying anyone.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Markers;
using System.Drawing;

namespace DevExpress.CodeRush.Core.Markers
{
	public class Settings
	{
		/// <summary>
		/// Both parameterless Load and Store open storage with this category and page name, so
		/// changing either points them at a different location.
		/// </summary>
		public const string CATEGORY = @"Editor\Navigation";
		public const string PAGENAME = "Markers";

		private bool _BeaconsEnabled;
		private bool _MarkersEnabled;
		private bool _BookmarksEnabled;
		private bool _BeaconColorMatchesMarker;
		private Color _BeaconColor;
		private Color _MarkerStandardColor;
		private Color _MarkerTransientColor;
		private Color _MarkerSystemColor;
		private Color _BookmarkColor;
		private int    _BeaconDuration;
		private bool _UseActiveViewForMarkerCollect;
		/// <summary>
		/// Section names; every read and write pairs one of these with a KEY constant.
		/// </summary>
		private const string SEC_Beacons = "Beacons";
		private const string SEC_Markers = "Markers";
		private const string SEC_Bookmarks = "Bookmarks";

		private const string KEY_BeaconsEnabled = "Enabled";
		private const string KEY_BeaconColorMatchesMarker = "ColorMatchesMarker";
		private const string KEY_BeaconColor = "Color";
		private const string KEY_BeaconDuration = "Duration"; 
		private const string KEY_MarkerStandardColor = "MarkerStandardColor";
		private const string KEY_MarkerTransientColor = "MarkerTransientColor";
		private const string KEY_MarkerSystemColor = "MarkerSystemColor";
		private const string KEY_MarkersEnabled = "MarkersEnabled";
		private const string KEY_BookmarkColor = "BookmarkColor";
		private const string KEY_BookmarksEnabled = "BookmarksEnabled";
		/// <summary>
		/// Read and written under the Markers section, not a section of its own.
		/// </summary>
		private const string KEY_UseActiveViewForMarkerCollect = "UseActiveViewForMarkerCollect";

		/// <summary>
		/// Color cannot be a const, so the color defaults are static readonly; unlike the bool and
		/// int defaults they are public.
		/// </summary>
		public static readonly Color CLR_BeaconColor = Color.SlateBlue;
		public static readonly Color CLR_MarkerStandardColor = Color.Red;
		public static readonly Color CLR_MarkerTransientColor = Color.Blue;
		public static readonly Color CLR_MarkerSystemColor = Color.LightGray;
		public static readonly Color CLR_BookmarkColor = Color.FromArgb(0xE0, 0x89, 0x00);
		private const bool BOOL_BeaconsEnabled = true;
		private const bool BOOL_MarkersEnabled = true;
		private const bool BOOL_BookmarksEnabled = true;
		private const bool BOOL_BeaconColorMatchesMarker = true;
		private const int  INT_BeaconDuration = 700;
		private const bool BOOL_UseActiveViewForMarkerCollect = false;

		/// <summary>
		/// Reads storage immediately, so every new instance opens storage in its constructor.
		/// </summary>
		public Settings()
		{
			Load();
		}

		/// <summary>
		/// The using block disposes the storage scope even if a read throws.
		/// </summary>
		public void Load()
		{
			using (DecoupledStorage State = new DecoupledStorage(CATEGORY, PAGENAME))
			{
				Load(State);
			}
		}

		/// <summary>
		/// For callers that already hold a storage object, which this overload does not dispose. A
		/// null argument throws before any field changes. Fields are assigned one at a time, so an
		/// exception from a later read leaves the earlier fields already updated.
		/// </summary>
		public void Load(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			_BeaconsEnabled = storage.ReadBoolean(SEC_Beacons, KEY_BeaconsEnabled, BOOL_BeaconsEnabled);
			_BeaconColorMatchesMarker = storage.ReadBoolean(SEC_Beacons, KEY_BeaconColorMatchesMarker,
			BOOL_BeaconColorMatchesMarker);
			_BeaconColor = storage.ReadColor(SEC_Beacons, KEY_BeaconColor, CLR_BeaconColor);
			_BeaconDuration = storage.ReadInt32(SEC_Beacons, KEY_BeaconDuration, INT_BeaconDuration);
			_MarkerStandardColor = storage.ReadColor(SEC_Markers, KEY_MarkerStandardColor, CLR_MarkerStandardColor);
			_MarkerTransientColor = storage.ReadColor(SEC_Markers, KEY_MarkerTransientColor, CLR_MarkerTransientColor);
			_MarkerSystemColor = storage.ReadColor(SEC_Markers, KEY_MarkerSystemColor, CLR_MarkerSystemColor);
			_MarkersEnabled = storage.ReadBoolean(SEC_Markers, KEY_MarkersEnabled, BOOL_MarkersEnabled);
			_BookmarkColor = storage.ReadColor(SEC_Bookmarks, KEY_BookmarkColor, CLR_BookmarkColor);
			_BookmarksEnabled = storage.ReadBoolean(SEC_Bookmarks, KEY_BookmarksEnabled, BOOL_BookmarksEnabled);
			_UseActiveViewForMarkerCollect = storage.ReadBoolean(SEC_Markers, KEY_UseActiveViewForMarkerCollect, BOOL_UseActiveViewForMarkerCollect);
		}

		public void Store()
		{
			// The using block disposes the storage scope after all writes, including when a write
			// throws.
			using (DecoupledStorage State = new DecoupledStorage(CATEGORY, PAGENAME))
			{
				Store(State);
			}
		}

		/// <summary>
		/// Pairs each of the eleven fields with the same section and key that
		/// Load(DecoupledStorage) reads. A null argument throws before anything is written.
		/// </summary>
		public void Store(DecoupledStorage storage)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");

			storage.WriteBoolean(SEC_Beacons, KEY_BeaconsEnabled, _BeaconsEnabled);
			storage.WriteBoolean(SEC_Beacons, KEY_BeaconColorMatchesMarker, _BeaconColorMatchesMarker);
			storage.WriteColor(SEC_Beacons, KEY_BeaconColor, _BeaconColor);
			storage.WriteInt32(SEC_Beacons, KEY_BeaconDuration, _BeaconDuration);
			storage.WriteColor(SEC_Markers, KEY_MarkerStandardColor, _MarkerStandardColor);
			storage.WriteColor(SEC_Markers, KEY_MarkerTransientColor, _MarkerTransientColor);
			storage.WriteColor(SEC_Markers, KEY_MarkerSystemColor, _MarkerSystemColor);
			storage.WriteBoolean(SEC_Markers, KEY_MarkersEnabled, _MarkersEnabled);
			storage.WriteColor(SEC_Bookmarks, KEY_BookmarkColor, _BookmarkColor);
			storage.WriteBoolean(SEC_Bookmarks, KEY_BookmarksEnabled, _BookmarksEnabled);
			storage.WriteBoolean(SEC_Markers, KEY_UseActiveViewForMarkerCollect, _UseActiveViewForMarkerCollect);
		}

		/// <summary>
		/// Restores the same constants Load falls back on, without touching storage.
		/// </summary>
		public void ResetToDefaults()
		{
			_BeaconsEnabled = BOOL_BeaconsEnabled;
			_BeaconColorMatchesMarker = BOOL_BeaconColorMatchesMarker;
			_BeaconColor = CLR_BeaconColor;
			_BeaconDuration = INT_BeaconDuration;
			_MarkerStandardColor = CLR_MarkerStandardColor;
			_MarkerTransientColor = CLR_MarkerTransientColor;
			_MarkerSystemColor = CLR_MarkerSystemColor;
			_MarkersEnabled = BOOL_MarkersEnabled;
			_BookmarkColor = CLR_BookmarkColor;
			_BookmarksEnabled = BOOL_BookmarksEnabled;
			_UseActiveViewForMarkerCollect = BOOL_UseActiveViewForMarkerCollect;
		}

		public bool BeaconsEnabled
		{
			get { return _BeaconsEnabled; }
			set
			{
				// Setters return early on an equal value and otherwise just assign; nothing is
				// raised or persisted until Store.
				if(_BeaconsEnabled == value)
					return;
				_BeaconsEnabled = value;
			}
		}

		public bool BeaconColorMatchesMarker
		{
			get { return _BeaconColorMatchesMarker; }
			set
			{
				if(_BeaconColorMatchesMarker == value)
					return;
				_BeaconColorMatchesMarker = value;
			}
		}

		public Color BeaconColor
		{
			get { return _BeaconColor; }
			set
			{
				// Color equality also compares name and known-color state, so a named color and an
				// equal FromArgb value count as different and the assignment proceeds.
				if(_BeaconColor == value)
					return;
				_BeaconColor = value;
			}
		}

		public int BeaconDuration
		{
			get { return _BeaconDuration; }
			set
			{
				// No range check: any int, including zero or a negative value, is kept and later
				// stored.
				if(_BeaconDuration == value)
					return;
				_BeaconDuration = value;
			}
		}

		public Color MarkerStandardColor
		{
			get { return _MarkerStandardColor; }
			set
			{
				if(_MarkerStandardColor == value)
					return;
				_MarkerStandardColor = value;
			}
		}

		public Color MarkerTransientColor
		{
			get { return _MarkerTransientColor; }
			set
			{
				if(_MarkerTransientColor == value)
					return;
				_MarkerTransientColor = value;
			}
		}

		public Color MarkerSystemColor
		{
			get { return _MarkerSystemColor; }
			set
			{
				if(_MarkerSystemColor == value)
					return;
				_MarkerSystemColor = value;
			}
		}

		public bool MarkersEnabled
		{
			get { return _MarkersEnabled; }
			set
			{
				if (_MarkersEnabled == value)
					return;
				_MarkersEnabled = value;
			}
		}

		public Color BookmarkColor
		{
			get { return _BookmarkColor; }
			set
			{
				if(_BookmarkColor == value)
					return;
				_BookmarkColor = value;
			}
		}

		public bool BookmarksEnabled
		{
			get { return _BookmarksEnabled; }
			set
			{
				if(_BookmarksEnabled == value)
					return;
				_BookmarksEnabled = value;
			}
		}

		public bool UseActiveViewForMarkerCollect
		{
			get { return _UseActiveViewForMarkerCollect; }
			set 
			{ 
				if(_UseActiveViewForMarkerCollect == value)
					return;
				_UseActiveViewForMarkerCollect = value;
			}
		}
	}
}
