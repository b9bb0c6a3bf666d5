/*
 * Holds the code preview emphasis options. Three colors are registered as ColorSetting entries in
 * the base group, while an emphasis style, two contrast blend percentages and border and shadow
 * flags live in plain fields. The non-color values are read from and written to DecoupledStorage
 * under one options path. The colors are handled by the base class, with defaults supplied per
 * color scheme through OnCollectDefaultSettings. A shared instance is built lazily, and while the
 * options page is open the non-color values are snapshotted on prepare, restored on cancel and
 * saved on commit. Changes that affect drawing call SyntaxPainter.InvalidatePens.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using System.Drawing;
using System.IO;

namespace DevExpress.CodeRush.UserControls
{
    public class CodeEmphasisSettings : ColorSettingGroup
    {
        private const string STR_Options = @"Editor\Painting\Code Previews";
        private const string STR_Name = "Code Previews";
        private const string STR_PlainText = "Plain Text";
        private const string STR_TextEditor = "Text Editor";
        private const string STR_Foreground = "Foreground";

        private const string KEY_Highlighting = @"Highlighting";
        private const string KEY_Contrast = @"Contrast";
        private const string KEY_Emphasis = @"Emphasis";
        private const string KEY_Hint = @"Hint";

        private const string STR_DrawShadows = "DrawShadows";
        private const string STR_Highlight = "Highlight";
        private const string STR_AdjustContrast = "AdjustContrast";
        private const string STR_LowValue = "LowValue";
        private const string STR_EvenLowerValue = "EvenLowerValue";
        private const string STR_Background = "Background";
        private const string STR_Text = "Text";
        private const string STR_Border = "Border";

        private const string STR_UseDefaultBackground = "UseDefaultBackground";
        private const string STR_UseDefaultText = "UseDefaultText";
        private const string STR_DrawBorder = "DrawBorder";

        private const string STR_CodePreviews = "Code Previews";

        /// <summary>
        /// Empty default text color: CollectDefaultSettings then binds text to the editor
        /// foreground, and CodeBrush keeps the brush's own color.
        /// </summary>
        private static Color DefaultForegroundHighlightColor = Color.Empty;
        private static Color DefaultBackgroundHighlightColor = Color.FromArgb(254, 255, 169);
        private static Color DefaultBorderHighlightColor = Color.FromArgb(200, 201, 87);


        private const EmphasisStyle DefaultEmphasisStyle = EmphasisStyle.Highlight;
        /// <summary>
        /// Blend percentages are bytes, and the property setters hold them to at most 100.
        /// </summary>
        private const byte DefaultLowContrastBlendPercent = 84;
        private const byte DefaultEvenLowerContrastBlendPercent = 68;
        private const bool DefaultDrawShadows = true;
        private const bool DefaulDrawBorder = true;

        private ColorSetting _ForegroundHighlightColor;
        private ColorSetting _BackgroundHighlightColor;
        private ColorSetting _BorderHighlightColor;
        private EmphasisStyle _EmphasisStyle;
        private byte _LowContrastBlendPercent;
        private byte _EvenLowerContrastBlendPercent;
        private bool _DrawShadows;
        private bool _DrawBorder;

        /// <summary>
        /// Snapshot of the non-color values. OnPrepareOptionsPage fills it and CancelChanges
        /// restores from it. _IsCached says whether the snapshot is currently valid.
        /// </summary>
        private EmphasisStyle _EmphasisStyleCached;
        private byte _LowContrastBlendPercentCached;
        private byte _EvenLowerContrastBlendPercentCached;
        private bool _DrawShadowsCached;
        private bool _DrawBorderCached;
        private bool _IsCached;

        public CodeEmphasisSettings()
          : base("Code Previews")
        {
            InitializeColorSettings();
        }

        static CodeEmphasisSettings _Instance;
        /// <summary>
        /// Before constructing an instance, the getter asks the loader to demand the options page,
        /// which can assign Instance through the setter. The second null check keeps that assigned
        /// object instead of replacing it. Only if it is still null is a new instance constructed
        /// and loaded from storage.
        /// </summary>
        public static CodeEmphasisSettings Instance
        {
            get
            {
                if (_Instance != null)
                    return _Instance;
                ((ILoaderService)DevExpress.CodeRush.Core.CodeRush.LoaderEngine).Demand(DemandType.OptionsPage, Path.Combine("Color", STR_CodePreviews));
                if (_Instance != null)
                    return _Instance;

                _Instance = new CodeEmphasisSettings();
                _Instance.Load();
                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Registers the three colors. Text and background get a default binding to the Text Editor
        /// foreground and background colors, while border gets no binding.
        /// </summary>
        private void InitializeColorSettings()
        {
            _ForegroundHighlightColor = base.AddSetting(STR_Text, STR_Text, DefaultForegroundHighlightColor);
            SetDefaultBinding(_ForegroundHighlightColor, STR_TextEditor, STR_Foreground);
            _BackgroundHighlightColor = base.AddSetting(STR_Background, STR_Background, DefaultBackgroundHighlightColor);
            SetDefaultBinding(_BackgroundHighlightColor, STR_TextEditor, STR_Background);

            _BorderHighlightColor = base.AddSetting(STR_Border, STR_Border, DefaultBorderHighlightColor);
            // In-memory defaults for the non-color fields. Load or LoadFrom overwrite them with
            // stored values.
            SetDefaults();
        }

        private void SetDefaultBinding(ColorSetting setting, string bindingGroup, string binding)
        {
            // A null setting or an empty group or binding name leaves the setting unchanged.
            if (setting == null || string.IsNullOrEmpty(bindingGroup) || string.IsNullOrEmpty(binding))
                return;
            setting.DefaultBindingGroup = bindingGroup;
            setting.DefaultBindingColorSetting = binding;
        }

        private void SetDefaults()
        {
            _EmphasisStyle = DefaultEmphasisStyle;
            _LowContrastBlendPercent = DefaultLowContrastBlendPercent;
            _EvenLowerContrastBlendPercent = DefaultEvenLowerContrastBlendPercent;
            _DrawShadows = DefaultDrawShadows;
            _DrawBorder = DefaulDrawBorder;
        }

        /// <summary>
        /// Chooses each color's default from stored values. Background and text bind to the editor
        /// colors when their stored use-default flag is set or the stored color is empty, and
        /// otherwise use the stored color. Border always uses its stored color or the built-in
        /// default.
        /// </summary>
        private void CollectDefaultSettings(DecoupledStorage storage, CollectDefaultColorSettingsEventArgs e)
        {
            if (storage == null)
                return;

            // The fallback for each flag is whether the built-in color is empty. With nothing
            // stored, background therefore keeps its built-in color (flag false) and text binds to
            // the editor foreground (flag true).
            bool useDefaultBackground = storage.ReadBoolean(KEY_Highlighting, STR_UseDefaultBackground, DefaultBackgroundHighlightColor == Color.Empty);
            bool useDefaultText = storage.ReadBoolean(KEY_Highlighting, STR_UseDefaultText, DefaultForegroundHighlightColor == Color.Empty);

            Color color = storage.ReadColor(KEY_Highlighting, STR_Background, DefaultBackgroundHighlightColor);
            if (useDefaultBackground || color.IsEmpty)
                e.SetDefaultBinding(STR_Background, STR_TextEditor, STR_Background);
            else
                e.SetDefaultColor(STR_Background, color);

            color = storage.ReadColor(KEY_Highlighting, STR_Text, DefaultForegroundHighlightColor);
            if (useDefaultText || color.IsEmpty)
                e.SetDefaultBinding(STR_Text, STR_TextEditor, STR_Foreground);
            else
                e.SetDefaultColor(STR_Text, color);

            color = storage.ReadColor(KEY_Highlighting, STR_Border, DefaultBorderHighlightColor);
            e.SetDefaultColor(STR_Border, color);
        }

        protected override void OnChanged()
        {
            base.OnChanged();
            // Dropping cached pens makes the next paint use the changed colors.
            SyntaxPainter.InvalidatePens();
        }

        public override void CancelChanges()
        {
            base.CancelChanges();

            // Without a snapshot from OnPrepareOptionsPage there is nothing to restore here,
            // though the base call has already cancelled color changes.
            if (!_IsCached)
                return;

            _EmphasisStyle = _EmphasisStyleCached;
            _LowContrastBlendPercent = _LowContrastBlendPercentCached;
            _EvenLowerContrastBlendPercent = _EvenLowerContrastBlendPercentCached;
            _DrawShadows = _DrawShadowsCached;
            _DrawBorder = _DrawBorderCached;

            // Cleared so the next OnPrepareOptionsPage takes a fresh snapshot.
            _IsCached = false;
            SyntaxPainter.InvalidatePens();
        }

        public override void OnPrepareOptionsPage()
        {
            base.OnPrepareOptionsPage();

            // Repeated prepares keep the first snapshot, so a cancel returns to the values from
            // before the page was first prepared.
            if (_IsCached)
                return;

            _EmphasisStyleCached = _EmphasisStyle;
            _LowContrastBlendPercentCached = _LowContrastBlendPercent;
            _EvenLowerContrastBlendPercentCached = _EvenLowerContrastBlendPercent;
            _DrawShadowsCached = _DrawShadows;
            _DrawBorderCached = _DrawBorder;

            _IsCached = true;
        }

        public override void RestoreDefaults()
        {
            base.RestoreDefaults();

            // Resets the non-color fields in memory only. They reach storage when CommitChanges
            // runs.
            SetDefaults();
            SyntaxPainter.InvalidatePens();
        }

        public override void CommitChanges()
        {
            base.CommitChanges();

            // Dropping the snapshot stops a later cancel from reverting values that were just
            // committed.
            _IsCached = false;

            // Only the non-color values are written here. The colors are committed by the base
            // call.
            using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
                SaveTo(storage);
        }

        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            // For a light scheme nothing is set. The default scheme takes defaults from storage,
            // and the dark scheme binds text and background to the editor colors with the built-in
            // border color. A scheme flagged both default and dark gets the dark values, because
            // they are set last.
            if (ea == null || ea.IsLightScheme)
                return;

            if (ea.IsDefaultScheme)
                using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
                    CollectDefaultSettings(storage, ea);

            if (ea.IsDarkScheme)
            {
                ea.SetDefaultBinding(STR_Background, STR_TextEditor, STR_Background);
                ea.SetDefaultBinding(STR_Text, STR_TextEditor, STR_Foreground);
                ea.SetDefaultColor(STR_Border, DefaultBorderHighlightColor);
            }
        }

        public void LoadFrom(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // The style is stored as two flags. Highlight false with contrast true gives
            // UseContrast. Every other combination, including both true or both false, gives
            // Highlight.
            bool highlighting = storage.ReadBoolean(KEY_Emphasis, STR_Highlight, true);
            bool contrast = storage.ReadBoolean(KEY_Emphasis, STR_AdjustContrast, false);
            if (!contrast && !highlighting)
                highlighting = true;
            if (highlighting)
                _EmphasisStyle = EmphasisStyle.Highlight;
            else
                _EmphasisStyle = EmphasisStyle.UseContrast;

            // Read straight into the field, so the setter's limit of 100 is not applied. The byte
            // cast keeps only the low 8 bits, so a stored 300 becomes 44.
            _LowContrastBlendPercent = (byte)storage.ReadInt32(KEY_Contrast, STR_LowValue, DefaultLowContrastBlendPercent);
            _EvenLowerContrastBlendPercent = (byte)storage.ReadInt32(KEY_Contrast, STR_EvenLowerValue, DefaultEvenLowerContrastBlendPercent);
            _DrawBorder = storage.ReadBoolean(KEY_Highlighting, STR_DrawBorder, DefaulDrawBorder);
            _DrawShadows = storage.ReadBoolean(KEY_Hint, STR_DrawShadows, DefaultDrawShadows);
        }

        public void SaveTo(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            // Both flags are written, so LoadFrom always finds exactly one of them true.
            storage.WriteBoolean(KEY_Emphasis, STR_Highlight, _EmphasisStyle == EmphasisStyle.Highlight);
            storage.WriteBoolean(KEY_Emphasis, STR_AdjustContrast, _EmphasisStyle == EmphasisStyle.UseContrast);
            storage.WriteInt32(KEY_Contrast, STR_LowValue, (int)_LowContrastBlendPercent);
            storage.WriteInt32(KEY_Contrast, STR_EvenLowerValue, (int)_EvenLowerContrastBlendPercent);
            storage.WriteBoolean(KEY_Highlighting, STR_DrawBorder, _DrawBorder);
            storage.WriteBoolean(KEY_Hint, STR_DrawShadows, _DrawShadows);
        }

        public void Load()
        {
            using (DecoupledStorage storage = new DecoupledStorage(STR_Options))
                LoadFrom(storage);
        }

        /// <summary>
        /// Under UseContrast the border is derived from the back color through Contrast.EvenLower.
        /// Otherwise the configured border color is used, with its alpha replaced by opacity. At
        /// 255 the color is returned as stored, keeping its own alpha.
        /// </summary>
        public Color GetBorderColor(Color backColor, int opacity)
        {
            if (_EmphasisStyle == EmphasisStyle.UseContrast)
                return Contrast.EvenLower(backColor, opacity);

            if (opacity == 255)
                return _BorderHighlightColor.Color;

            return Color.FromArgb(opacity, _BorderHighlightColor.Color);
        }

        public Color BackgroundHighlightColor
        {
            get { return _BackgroundHighlightColor.Color; }
            set { _BackgroundHighlightColor.Color = value; }
        }

        public Color BorderHighlightColor
        {
            get { return _BorderHighlightColor.Color; }
            set { _BorderHighlightColor.Color = value; }
        }

        public bool DrawShadows
        {
            get { return _DrawShadows; }
            set { _DrawShadows = value; }
        }

        public Color ForegroundHighlightColor
        {
            get { return _ForegroundHighlightColor.Color; }
            set { _ForegroundHighlightColor.Color = value; }
        }

        /// <summary>
        /// Only this setter and the two blend percent setters invalidate pens. DrawShadows and
        /// DrawBorder do not.
        /// </summary>
        public EmphasisStyle Style
        {
            get { return _EmphasisStyle; }
            set
            {
                _EmphasisStyle = value;
                SyntaxPainter.InvalidatePens();
            }
        }

        public byte EvenLowerContrastBlendPercent
        {
            get { return _EvenLowerContrastBlendPercent; }
            set
            {
                // Values above 100 are stored as 100, so setting 150 keeps 100.
                if (value < 0)
                    _EvenLowerContrastBlendPercent = 0;
                else if (value > 100)
                    _EvenLowerContrastBlendPercent = 100;
                else
                    _EvenLowerContrastBlendPercent = value;
                SyntaxPainter.InvalidatePens();
            }
        }

        public byte LowContrastBlendPercent
        {
            get { return _LowContrastBlendPercent; }
            set
            {
                if (value < 0)
                    _LowContrastBlendPercent = 0;
                else if (value > 100)
                    _LowContrastBlendPercent = 100;
                else
                    _LowContrastBlendPercent = value;
                SyntaxPainter.InvalidatePens();
            }
        }

        public bool DrawBorder
        {
            get { return _DrawBorder; }
            set { _DrawBorder = value; }
        }

        /// <summary>
        /// Exposes the ColorSetting objects themselves rather than just their colors.
        /// </summary>
        public ColorSetting ForegroundHighlightColorSetting
        {
            get { return _ForegroundHighlightColor; }
        }

        public ColorSetting BackgroundHighlightColorSetting
        {
            get { return _BackgroundHighlightColor; }
        }

        public ColorSetting BorderHighlightColorSetting
        {
            get { return _BorderHighlightColor; }
        }
    }
}
