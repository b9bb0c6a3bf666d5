/*
 * Holds tunable values for hint display: tooltip timing, size, angle, opacity, duration and colors
 * of the large feedback display, font choices for several text roles, and a color set for shortcut
 * hints seeded from ShortcutHintAppearance.LightColorSet. Most values are public fields with no
 * validation. Only the four tooltip delays and the animation speed sit behind properties. Setting
 * ToolTipAutomaticDelay rewrites the other three delays from it. The feedback color defaults are
 * repeated as static DEFAULT_ values.
 */
using DevExpress.CodeRush.PlugInCore;

using System.Drawing;

namespace DevExpress.CodeRush.Core {
	public class HintSettings {
		#region Fields
		#region Tooltips
		/// <summary>
		/// The defaults already keep the ratios ToolTipAutomaticDelay derives: initial 500,
		/// auto-pop 10 × 500 = 5000, reshow 500 / 5 = 100.
		/// </summary>
		private int _ToolTipAutomaticDelay = 500;
		private int _ToolTipAutoPopDelay = 5000;
		private int _ToolTipInitialDelay = 500;
		private int _ToolTipReshowDelay = 100;
		#endregion
		#region Feedback
		public int FeedbackMaxHeight = 400;
		public int FeedbackMaxWidth = 600;
		public int FeedbackRotationAngle = -10;
		public double FeedbackOpacity = 40;
		public int FeedbackDisplayTime = 3800;

		public Color FeedbackFillColor = Color.FromArgb(182, 252, 182);
		public Color FeedbackBorderColor = Color.FromArgb(0, 100, 0);
		#endregion
		#region Fonts
		public string ToolTipFontName = "Arial";
		public int ToolTipFontSize = 9;
		/// <summary>
		/// No initializer, so this and FeedbackFontStyle start at FontStyle.Regular, the enum's
		/// zero value.
		/// </summary>
		public FontStyle ToolTipFontStyle;
		/// <summary>
		/// No size field goes with this font name.
		/// </summary>
		public string FeedbackFontName = "Impact";
		public FontStyle FeedbackFontStyle;
		public string TitleFontName = "Arial";
		public int TitleFontSize = 10;
		public FontStyle TitleFontStyle = FontStyle.Bold;
		public string LegendFontName = "Arial";
		public int LegendFontSize = 10;
		public FontStyle LegendFontStyle = FontStyle.Bold;
		public string KeyFontName = "Arial";
		public int KeyFontSize = 10;
		public FontStyle KeyFontStyle = FontStyle.Bold;

		public string BehaviorFontName = "Times New Roman";
		public int BehaviorFontSize = 12;
		public string BehaviorEmphasisFontName = "Times New Roman";
		public int BehaviorEmphasisFontSize = 12;
		public FontStyle BehaviorFontStyle = FontStyle.Regular;
		public FontStyle BehaviorEmphasisFontStyle = FontStyle.Bold;
		#endregion
		#region Feature Colors
		/// <summary>
		/// Each instance copies the light set's colors when it is constructed; Color is a struct,
		/// so changing these fields later leaves LightColorSet untouched.
		/// </summary>
		public Color TitleBackgroundColor = ShortcutHintAppearance.LightColorSet.TitleBackgroundColor;
		public Color LegendBackgroundColor = ShortcutHintAppearance.LightColorSet.LegendBackgroundColor;
		public Color DataBackgroundColor = ShortcutHintAppearance.LightColorSet.DataBackgroundColor;
		public Color TitleColor = ShortcutHintAppearance.LightColorSet.TitleColor;
		public Color KeyTextColor = ShortcutHintAppearance.LightColorSet.KeyTextColor;
		public Color LegendTextColor = ShortcutHintAppearance.LightColorSet.LegendTextColor;
		public Color BehaviorTextColor = ShortcutHintAppearance.LightColorSet.BehaviorTextColor;
		public Color HorizontalLineColor = ShortcutHintAppearance.LightColorSet.HorizontalLineColor;
		public Color VerticalLineColor = ShortcutHintAppearance.LightColorSet.VerticalLineColor;
		public Color KeyVerticalHighlightColor = ShortcutHintAppearance.LightColorSet.KeyVerticalHighlightColor;
		public Color KeyVerticalShadowColor = ShortcutHintAppearance.LightColorSet.KeyVerticalShadowColor;
		public Color BehaviorVerticalHighlightColor = ShortcutHintAppearance.LightColorSet.BehaviorVerticalHighlightColor;
		public Color LegendHorizontalHighlightColor = ShortcutHintAppearance.LightColorSet.LegendHorizontalHighlightColor;
		public Color LegendHorizontalShadowColor = ShortcutHintAppearance.LightColorSet.LegendHorizontalShadowColor;
		public Color TitleOutlineColor = ShortcutHintAppearance.LightColorSet.TitleOutlineColor;
		public Color TitleHighlightColor = ShortcutHintAppearance.LightColorSet.TitleHighlightColor;
		public Color TitleDiagonalHighlightColor = ShortcutHintAppearance.LightColorSet.TitleDiagonalHighlightColor;
		public Color FormOutlineColor = ShortcutHintAppearance.LightColorSet.FormOutlineColor;
		public Color FormTopLineColor = ShortcutHintAppearance.LightColorSet.FormTopLineColor;
		public Color FormInsideLowerRightShadowColor = ShortcutHintAppearance.LightColorSet.FormInsideLowerRightShadowColor;
		public Color GroupSeparatorColor = ShortcutHintAppearance.LightColorSet.GroupSeparatorColor;
		#endregion

		#endregion

		/// <summary>
		/// These repeat the initial FeedbackFillColor and FeedbackBorderColor values, so changing
		/// one pair without the other makes them disagree.
		/// </summary>
		public static readonly Color DEFAULT_FeedbackFillColor = Color.FromArgb(182, 252, 182);
		public static readonly Color DEFAULT_FeedbackBorderColor = Color.FromArgb(0, 100, 0);
		public static readonly AnimationSpeed DEFAULT_ShortcutsHintAnimationSpeed = AnimationSpeed.None;
		/// <summary>
		/// Not initialized from DEFAULT_ShortcutsHintAnimationSpeed; it starts at the
		/// AnimationSpeed zero value.
		/// </summary>
		AnimationSpeed _ShortcustHintAnimationSpeed;

		#region Public Properties
		public int ToolTipAutomaticDelay {
			get {
				return _ToolTipAutomaticDelay;
			}
			set {
				// Assigning the current value returns early, so delays set individually afterwards
				// are not overwritten by reassigning the same automatic delay.
				if(_ToolTipAutomaticDelay == value)
					return;
				_ToolTipAutomaticDelay = value;
				_ToolTipInitialDelay = _ToolTipAutomaticDelay;
				// Setting 800 gives initial 800, auto-pop 8000 and reshow 160; integer division
				// means values under 5, such as 4, give a reshow of 0.
				_ToolTipAutoPopDelay = 10 * _ToolTipAutomaticDelay;
				_ToolTipReshowDelay = _ToolTipAutomaticDelay / 5;
			}
		}
		public int ToolTipAutoPopDelay {
			get {
				return _ToolTipAutoPopDelay;
			}
			set {
				// Setting this or the next two delays directly overrides the derived value until
				// ToolTipAutomaticDelay changes again.
				if(_ToolTipAutoPopDelay == value)
					return;
				_ToolTipAutoPopDelay = value;
			}
		}
		public int ToolTipInitialDelay {
			get {
				return _ToolTipInitialDelay;
			}
			set {
				if(_ToolTipInitialDelay == value)
					return;
				_ToolTipInitialDelay = value;
			}
		}
		public int ToolTipReshowDelay {
			get {
				return _ToolTipReshowDelay;
			}
			set {
				if(_ToolTipReshowDelay == value)
					return;
				_ToolTipReshowDelay = value;
			}
		}
		public AnimationSpeed ShortcustHintAnimationSpeed {
			get { return _ShortcustHintAnimationSpeed; }
			set { _ShortcustHintAnimationSpeed = value; }
		}
		/// <summary>
		/// Public fields, read and written directly with no change check.
		/// </summary>
		public bool BigFeedbackEnabled = true;
		public bool ShortcutsHintsEnabled = true;
		#endregion
	}

}
