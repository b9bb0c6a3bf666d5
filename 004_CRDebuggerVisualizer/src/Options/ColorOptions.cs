/*
 * Supplies the debugger visualizer's colors, opacities and expression-value font settings. Most
 * values are read from a color settings group through Colors, and four values are persisted to
 * storage. LoadOptions builds a default-filled instance and overwrites the four values from
 * storage. SaveOptions writes the same keys and makes the saved object the shared Current. Each
 * Color property looks up a named entry and converts it, and each Opacity is that color's alpha
 * divided by 255. Setting the relative font size clamps it, clears the cached font and formatted
 * strings, and re-measures the line transformation level height, so it is assigned after the font
 * name and flag.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Drawing;

namespace CR_DebuggerVisualizer.Options
{
	internal class ColorOptions : IColorOptions, IColorOptionsPageModel
	{
		/// <summary>
		/// Section and key names used by storage. LoadOptions and SaveOptions must use the same
		/// pairs, or saved values are not read back. The images opacity lives under the
		/// DebuggerVisualizer section and the three font settings under ExpressionValue.
		/// </summary>
		private const string STR_DebuggerVisualizer = "DebuggerVisualizer";
		private const string STR_ExpressionValue = "ExpressionValue";
		private const string STR_FontName = "FontName";
		private const string STR_FontNameUseVS = "FontNameUseVS";
		private const string STR_FontSize = "FontSize";
		private const string STR_ImagesOpacity = "ImagesOpacity";

		#region Static

		/// <summary>
		/// Both shared instances are created on first read. SaveOptions replaces _Current with the
		/// object it saved.
		/// </summary>
		private static IColorOptions _Current = null;
		private static IColorOptionsPageModel _Default = null;

		// Properties

		public static IColorOptionsPageModel Default
		{
			// Built from SetDefaults alone, without reading storage, and reused on every later
			// read.
			get
			{
				if (_Default == null)
					_Default = new ColorOptions();
				return _Default;
			}
		}

		public static IColorOptions Current
		{
			get
			{
				// The cast is needed because LoadOptions returns the page-model interface; the
				// object is a ColorOptions, which implements both interfaces.
				if (_Current == null)
					_Current = (IColorOptions)LoadOptions(OptDebuggerVisualizerPainting.Storage);
				return _Current;
			}
		}

		#endregion

		#region Private fields

		/// <summary>
		/// Lazily built caches. A null value means the matching property rebuilds it on its next
		/// read.
		/// </summary>
		private FormattedStringFont _ExpressionValueFont = null;
		private FormattedString     _ArrowFormattedString = null;
		private FormattedString     _QuestionMarkFormattedString = null;

		/// <summary>
		/// Percent of the Visual Studio editor font size, kept within 50 to 200 by its setter. It
		/// is 0 only until the constructor's SetDefaults runs.
		/// </summary>
		private int    _ExpressionValueValueFontSizeRelative = 0;
		/// <summary>
		/// Starts at 13 and is recomputed by the font size setter each time a measurement succeeds.
		/// </summary>
		private int    _LineTransformationLevelHeight = 13;
		/// <summary>
		/// Stored name, returned by ExpressionValueValueFontName only while the use-VS-font flag is
		/// false.
		/// </summary>
		private string _ExpressionValueValueFontName = null;

		private DebugVisualizerColorSettings _ColorSettings = null;

		#endregion

		#region Construction + Destruction

		/// <summary>
		/// Construction reads the IDE's font name and, through the size setter, measures text with
		/// a temporary WinForms control.
		/// </summary>
		public ColorOptions()
		{
			SetDefaults();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Resolves the color settings group at most once per instance. Every color property below
		/// indexes into this object.
		/// </summary>
		public  DebugVisualizerColorSettings Colors
		{
			get
			{
				// Once resolved, the cached group is returned without asking CodeRush again.
				if (_ColorSettings != null)
					return _ColorSettings;
				if (_ColorSettings == null)
				{
					// CodeRush is only asked when it is initialized and exposes Color. The result
					// is cast with as, so a group of a different type yields null.
					if (CodeRush.Initialized)
						if (CodeRush.Color != null)
							_ColorSettings = CodeRush.Color.GetColorSettingGroup(OptDebuggerVisualizerPainting.GetPageName()) as DebugVisualizerColorSettings;
				}
				// Falls back to a freshly constructed settings object, so Colors never returns
				// null. This fallback is cached as well, so this instance keeps it even if
				// CodeRush becomes available later.
				if (_ColorSettings == null)
					_ColorSettings = new DebugVisualizerColorSettings();

				return _ColorSettings;
			}
		}

		private void SetDefaults()
		{
			// The order matters: the name and flag are assigned before the size, because the size
			// setter reads the effective font name to measure text.
			this.DebuggerVisualizerImagesOpacity          = 1.0;
			this.ExpressionValueValueFontName             = CodeRush.VSSettings.FontName;
			this.ExpressionValueValueFontNameUseVSFont    = true;
			// 80 means 80 percent of the editor font; with a 10 pt editor font the values are
			// drawn at 8 pt.
			this.ExpressionValueValueFontSizeRelative     = 80;
		}

		/// <summary>
		/// Starts from a default-filled instance and passes each current value as the read
		/// fallback, so a missing key keeps its default. Reads follow the SetDefaults order, so the
		/// size setter measures with the loaded name and flag. A stored size outside 50 to 200 is
		/// clamped by the setter.
		/// </summary>
		public static IColorOptionsPageModel LoadOptions(DecoupledStorage storage)
		{
			IColorOptionsPageModel options = new ColorOptions();

			options.DebuggerVisualizerImagesOpacity       = storage.ReadDouble(STR_DebuggerVisualizer, STR_ImagesOpacity, options.DebuggerVisualizerImagesOpacity);
			options.ExpressionValueValueFontName          = storage.ReadString(STR_ExpressionValue, STR_FontName, options.ExpressionValueValueFontName);
			options.ExpressionValueValueFontNameUseVSFont = storage.ReadBoolean(STR_ExpressionValue, STR_FontNameUseVS, options.ExpressionValueValueFontNameUseVSFont);
			options.ExpressionValueValueFontSizeRelative  = storage.ReadInt32(STR_ExpressionValue, STR_FontSize, options.ExpressionValueValueFontSizeRelative);

			return options;
		}

		/// <summary>
		/// Writes the same four keys LoadOptions reads, then installs the passed object as Current
		/// so later reads return it without reloading. The cast throws InvalidCastException if the
		/// object does not also implement IColorOptions.
		/// </summary>
		public static void SaveOptions(DecoupledStorage storage, IColorOptionsPageModel options)
		{
			storage.WriteDouble(STR_DebuggerVisualizer, STR_ImagesOpacity, options.DebuggerVisualizerImagesOpacity);
			storage.WriteString(STR_ExpressionValue, STR_FontName, options.ExpressionValueValueFontName);
			storage.WriteBoolean(STR_ExpressionValue, STR_FontNameUseVS, options.ExpressionValueValueFontNameUseVSFont);
			storage.WriteInt32(STR_ExpressionValue, STR_FontSize, options.ExpressionValueValueFontSizeRelative);

			_Current = (IColorOptions)options;
		}

		#endregion

		#region Properties

		// Debugger visualizer

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExceptionThrownBackgroundColor
		{
			// Looks up a named entry in Colors and converts its System.Drawing color to the
			// platform color type. The key strings must match entries in the color settings group.
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Exception Thrown.Background"].Color); }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExceptionThrownGlyphColor
		{ 
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Exception Thrown.Glyph"].Color); }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExceptionThrownLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Exception Thrown.Line"].Color); }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			DebuggerVisualizerLoopCounterColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Debug Visualizer.Loop Counter"].Color); }
		}

		// Images (Taken from debugger visualizer settings)

		public double
			DebuggerVisualizerImagesOpacity { get; set; }

		// Expression Visualizer (Taken from expression visualizer settings)

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionVisualizerCodeColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Visualizer.Code"].Color); }
		}
		public double
			ExpressionVisualizerCodeOpacity
		{
			// Each opacity is alpha over 255: an alpha of 255 gives 1.0 and an alpha of 128 gives
			// about 0.502.
			get { return (double)ExpressionVisualizerCodeColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionVisualizerCodeBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Visualizer.Code Background"].Color); }
		}
		public double
			ExpressionVisualizerCodeBackgroundOpacity
		{
			get { return (double)ExpressionVisualizerCodeBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionVisualizerRepeatedCodeColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Visualizer.Repeated Code"].Color); }
		}
		public double
			ExpressionVisualizerRepeatedCodeOpacity
		{
			get { return (double)ExpressionVisualizerRepeatedCodeColor.A / 255.0; }
		}

		// Expression values

		public string
			ExpressionValueValueFontName
		{
			get
			{
				// While the flag is set, the editor font name wins over the stored one. The stored
				// name is kept for when the flag is cleared.
				if (ExpressionValueValueFontNameUseVSFont)
					return CodeRush.VSSettings.FontName;
				return _ExpressionValueValueFontName;
			}
			set
			{
				_ExpressionValueValueFontName = value;
				// Resets the cached font so ExpressionValueFont is rebuilt with the new name on
				// its next read.
				_ExpressionValueFont = null;
			}
		}
		public bool   ExpressionValueValueFontNameUseVSFont { get; set; }
		public int    ExpressionValueValueFontSizeRelative
		{
			get { return _ExpressionValueValueFontSizeRelative; }
			set
			{
				// Clamp to the 50 to 200 range: 30 is stored as 50 and 250 as 200.
				if (value < 50)
					value = 50;
				if (value > 200)
					value = 200;

				_ExpressionValueValueFontSizeRelative = value;

				string fontName = this.ExpressionValueValueFontName;
				float fontSize = this.ExpressionValueValueFontSize;
				// With no font name or a non-positive size, the setter returns after storing the
				// value, leaving the caches and the level height as they were.
				if (String.IsNullOrEmpty(fontName))
					return;
				if (fontSize < Single.Epsilon)
					return;

				// Erase intermediate cached values				
				_ExpressionValueFont = null;
				// The formatted strings hold the old font, so clearing them forces a rebuild with
				// the new one.
				_ArrowFormattedString = null;
				_QuestionMarkFormattedString = null;

				// Recalculate line transformation level height to avoid overlaps
				using (System.Windows.Forms.Control control = new System.Windows.Forms.Control())
				{
					using (Graphics gfx = control.CreateGraphics())
					{
						SizeF sizef;
						using (System.Drawing.Font measureFont = new System.Drawing.Font(fontName, fontSize))
							sizef = gfx.MeasureString(("J"), measureFont);
						// The height is floored, raised to at least 13, then divided by the DPI
						// scale. For example, 19.6 px at 120 DPI gives 19 / 1.25 = 15.2, which
						// Convert.ToInt32 rounds to 15.
						this._LineTransformationLevelHeight = Convert.ToInt32(Math.Max(13.0, Math.Floor(sizef.Height)) / (gfx.DpiY / 96.0));
					}
				}
			}
		}

		public float ExpressionValueValueFontSize
		{
			// Percent times editor font size: 80 with a 10 pt editor font gives 8.0.
			get { return (float)this.ExpressionValueValueFontSizeRelative / 100F * CodeRush.VSSettings.FontSize; }
		}
		public FormattedStringFont ExpressionValueFont
		{
			get
			{
				// When the name is empty or the size is near zero, the getter returns null without
				// caching, so the next read tries again.
				if (_ExpressionValueFont == null)
				{
					string fontName = this.ExpressionValueValueFontName;
					float fontSize = this.ExpressionValueValueFontSize;
					if (String.IsNullOrEmpty(fontName))
						return null;
					if (fontSize < Single.Epsilon)
						return null;
					_ExpressionValueFont = new FormattedStringFont(fontName, fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle.Regular);
				}
				return _ExpressionValueFont;
			}
		}
		public FormattedString ArrowFormattedString
		{
			get
			{ 
				// The arrow string captures the value text color when it is first built and keeps
				// it until the size setter clears the cache. It is null whenever no font can be
				// built.
				if (_ArrowFormattedString == null)
				{
					var font = this.ExpressionValueFont;
					if (font == null)
						return null;

					var color = this.ExpressionValueValueTextColor;
					_ArrowFormattedString = new FormattedString(" → ", font, color);
				}
				return _ArrowFormattedString;
			}
		}
		public FormattedString QuestionMarkFormattedString
		{
			get
			{
				if (_QuestionMarkFormattedString == null)
				{
					var font = this.ExpressionValueFont;
					if (font == null)
						return null;

					var color = this.ExpressionValueValueTextColor;
					// Uses the value text color at half alpha with integer division: an alpha of
					// 255 becomes 127.
					_QuestionMarkFormattedString = new FormattedString("?", font, DevExpress.ZenmeRix.Platform.Drawing.Color.FromArgb((int)((color.A) / 2), color));
				}
				return _QuestionMarkFormattedString;
			}
		}

		/// <summary>
		/// Read-only; only the font size setter changes this value.
		/// </summary>
		public int LineTransformationLevelHeight
		{
			get { return _LineTransformationLevelHeight; }
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueValueTextColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Value"].Color); }
		}
		public double
			ExpressionValueValueTextOpacity
		{
			get { return (double)ExpressionValueValueTextColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueChangedValueTextColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Changed Value"].Color); }
		}
		public double
			ExpressionValueChangedValueTextOpacity
		{
			get { return (double)ExpressionValueChangedValueTextColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueConclusiveValueTextColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Conclusive Value"].Color); }
		}
		public double
			ExpressionValueConclusiveValueTextOpacity
		{
			get { return (double)ExpressionValueConclusiveValueTextColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Border"].Color); }
		}
		public double
			ExpressionValueBorderOpacity
		{
			get { return (double)ExpressionValueBorderColor.A / 255.0; }
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Expression Line"].Color); }
		}
		public double
			ExpressionValueExpressionLineOpacity
		{
			get { return (double)ExpressionValueExpressionLineColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueActiveBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Active Border"].Color); }
		}
		public double
			ExpressionValueActiveBorderOpacity
		{
			get { return (double)ExpressionValueActiveBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueActiveExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Active Expression Line"].Color); }
		}
		public double
			ExpressionValueActiveExpressionLineOpacity
		{
			get { return (double)ExpressionValueActiveExpressionLineColor.A / 255.0; }
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Background"].Color); }
		}
		public double
			ExpressionValueBackgroundOpacity
		{
			get { return (double)ExpressionValueBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueActiveBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Active Background"].Color); }
		}
		public double
			ExpressionValueActiveBackgroundOpacity
		{
			get { return (double)ExpressionValueActiveBackgroundColor.A / 255.0; }
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueParentBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Parent Border"].Color); }
		}
		public double
			ExpressionValueParentBorderOpacity
		{
			get { return (double)ExpressionValueParentBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueParentBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Parent Background"].Color); }
		}
		public double
			ExpressionValueParentBackgroundOpacity
		{
			get { return (double)ExpressionValueParentBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			ExpressionValueParentExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Parent Expression Line"].Color); }
		}
		public double
			ExpressionValueParentExpressionLineOpacity
		{
			get { return (double)ExpressionValueParentExpressionLineColor.A / 255.0; }
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			EvaluatedCodeBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Code Border"].Color); }
		}
		public double
			EvaluatedCodeBorderOpacity
		{
			get { return (double)EvaluatedCodeBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			EvaluatedCodeBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Expression Value.Code Background"].Color); }
		}
		public double
			EvaluatedCodeBackgroundOpacity
		{
			get { return (double)EvaluatedCodeBackgroundColor.A / 255.0; }
		}

		// Refresh button

		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonArrowColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Arrow"].Color); }
		}
		public double
			RefreshButtonArrowOpacity
		{
			get { return (double)RefreshButtonArrowColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Border"].Color); }
		}
		public double
			RefreshButtonBorderOpacity
		{
			get { return (double)RefreshButtonBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Expression Line"].Color); }
		}
		public double
			RefreshButtonExpressionLineOpacity
		{
			get { return (double)RefreshButtonExpressionLineColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonActiveBorderColor 
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Active Border"].Color); }
		}
		public double
			RefreshButtonActiveBorderOpacity
		{
			get { return (double)RefreshButtonActiveBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonActiveExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Active Expression Line"].Color); }
		}
		public double
			RefreshButtonActiveExpressionLineOpacity
		{
			get { return (double)RefreshButtonActiveExpressionLineColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Background"].Color); }
		}
		public double
			RefreshButtonBackgroundOpacity
		{
			get { return (double)RefreshButtonBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonActiveBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Active Background"].Color); }
		}
		public double
			RefreshButtonActiveBackgroundOpacity
		{
			get { return (double)RefreshButtonActiveBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonParentBorderColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Parent Border"].Color); }
		}
		public double
			RefreshButtonParentBorderOpacity
		{
			get { return (double)RefreshButtonParentBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonParentBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Parent Background"].Color); }
		}
		public double
			RefreshButtonParentBackgroundOpacity
		{
			get { return (double)RefreshButtonParentBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			RefreshButtonParentExpressionLineColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Parent Expression Line"].Color); }
		}
		public double
			RefreshButtonParentExpressionLineOpacity
		{
			get { return (double)RefreshButtonParentExpressionLineColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			NotEvaluatedCodeBorderColor
		{
			// The not-evaluated code border and background are read from entries under the Refresh
			// Button group, not the Expression Value group.
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Code Border"].Color); }
		}
		public double
			NotEvaluatedCodeBorderOpacity
		{
			get { return (double)NotEvaluatedCodeBorderColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			NotEvaluatedCodeBackgroundColor
		{
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Code Background"].Color); }
		}
		public double
			NotEvaluatedCodeBackgroundOpacity
		{
			get { return (double)NotEvaluatedCodeBackgroundColor.A / 255.0; }
		}
		public DevExpress.ZenmeRix.Platform.Drawing.Color
			EpseCallBorderColor
		{
			// Read from the Refresh Button side effect line entry.
			get { return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(Colors["Refresh Button.Side Effect Line"].Color); }
		}
		public double
			EpseCallBorderOpacity
		{
			get { return (double)EpseCallBorderColor.A / 255.0; }
		}

		// Node map

		public System.Drawing.Color
			NodeMapBorder
		{
			// The node map colors are returned as System.Drawing colors, unlike the other
			// properties, which convert to the ZenmeRix platform color type.
			get { return Colors["Node Map.Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapBackground
		{
			get { return Colors["Node Map.Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapNodeBorder
		{
			get { return Colors["Node Map.Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapNodeBackground
		{
			get { return Colors["Node Map.Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapActiveNodeBorder
		{
			get { return Colors["Node Map.Active Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapActiveNodeBackground
		{
			get { return Colors["Node Map.Active Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapParentNodeBorder
		{
			get { return Colors["Node Map.Parent Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapParentNodeBackground
		{
			get { return Colors["Node Map.Parent Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapConclusiveNodeBorder
		{
			get { return Colors["Node Map.Conclusive Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapConclusiveNodeBackground
		{
			get { return Colors["Node Map.Conclusive Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapActiveConclusiveNodeBorder
		{
			get { return Colors["Node Map.Active Conclusive Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapActiveConclusiveNodeBackground
		{
			get { return Colors["Node Map.Active Conclusive Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapParentConclusiveNodeBorder
		{
			get { return Colors["Node Map.Parent Conclusive Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapParentConclusiveNodeBackground
		{
			get { return Colors["Node Map.Parent Conclusive Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapHiddenNodeBorder
		{
			get { return Colors["Node Map.Hidden Node Border"].Color; }
		}
		public System.Drawing.Color
			NodeMapHiddenNodeBackground
		{
			get { return Colors["Node Map.Hidden Node Background"].Color; }
		}
		public System.Drawing.Color
			NodeMapLine
		{
			get { return Colors["Node Map.Line"].Color; }
		}
		public System.Drawing.Color
			NodeMapParentLine
		{
			// Node map colors have no opacity counterparts; callers read alpha directly from the
			// returned System.Drawing.Color.
			get { return Colors["Node Map.Parent Line"].Color; }
		}

		#endregion
	}
}
