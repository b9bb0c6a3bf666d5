/*
 * Holds the lid border and back colours plus one ambiguity-check preference, reading and writing
 * them through a DecoupledStorage and passing the defaults below to the reads. The translucent
 * fill used for painting is derived from the back colour on first read and cached until BackColor
 * is assigned again.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace ElmeLix
{
	public sealed class LinkedIdentifierSettings
	{
		private const string SECTION_Colors = "Colors";
		private const string KEY_BorderColor = "GradientBorder";
		private const string KEY_BackColor = "BackLens";

		private Color _BorderColor; // Default: Color.FromArgb(0, 217, 152)
		private Color _BackColor;  // Default: Color.FromArgb(79, 255, 185)

		private const string SECTION_CheckForAmbiguity = "CheckForAmbiguity";
		private const string KEY_Preferences = "Preferences";
		bool _CheckForDeclaredMembers;

		public static readonly Color DEFAULT_BorderColor = Color.FromArgb(0, 217, 152);
		public static readonly Color DEFAULT_BackColor = Color.FromArgb(79, 255, 185);

		#region GetFillColor
		/// <summary>
		/// Keeps the colour's RGB and sets alpha to 37 of 255, about 15% opacity; DEFAULT_BackColor
		/// (79, 255, 185) becomes ARGB (37, 79, 255, 185).
		/// </summary>
		internal static Color GetFillColor(Color color)
		{
			return Color.FromArgb(37, color);
		}
		#endregion

		#region Load
		public void Load(DecoupledStorage storage)
		{
			_BorderColor = storage.ReadColor(SECTION_Colors, KEY_BorderColor, DEFAULT_BorderColor);
			_BackColor = storage.ReadColor(SECTION_Colors, KEY_BackColor, DEFAULT_BackColor);
			// KEY_Preferences is passed as the section and SECTION_CheckForAmbiguity as the key;
			// Store uses the same order, so the value round-trips.
			_CheckForDeclaredMembers = storage.ReadBoolean(KEY_Preferences, SECTION_CheckForAmbiguity, false);
		}
		#endregion

		#region Store
		public void Store(DecoupledStorage storage)
		{
			storage.WriteColor(SECTION_Colors, KEY_BorderColor, _BorderColor);
			storage.WriteColor(SECTION_Colors, KEY_BackColor, _BackColor);
			storage.WriteBoolean(KEY_Preferences, SECTION_CheckForAmbiguity, _CheckForDeclaredMembers);
		}
		#endregion
		#region Properties

		public Color BackColor
		{
			get { return _BackColor; }
			set
			{
				// Clears the cached fill so the next FillColor read derives it from the new back
				// colour.
				_FillColor = Color.Empty;
				_BackColor = value;
			}
		}
		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				if (_BorderColor == value)
					return;
				_BorderColor = value;
			}
		}
		public bool CheckForDeclaredMembers
		{
			get { return _CheckForDeclaredMembers; }
			set { _CheckForDeclaredMembers = value; }
		}
		public Color FillColor
		{
			get
			{
				// Color.Empty marks the cache as unset; a computed fill is built by
				// Color.FromArgb, so it never equals Color.Empty.
				if (_FillColor == Color.Empty)
					_FillColor = GetFillColor(BackColor);
				return _FillColor;
			}
		}

		private Color _FillColor = Color.Empty;
		#endregion
	}
}
