/*
 * Resolves each colour of a smart-tag popup menu on every read: a user colour cached from the
 * colour setting group wins, otherwise the subclass's Light or Dark ColorSet supplies it,
 * depending on whether the dark theme is on at that moment. The constructor attaches a change
 * handler to the group and then loads every setting into the nullable fields, so later edits to
 * the group refresh the cache. The handler holds the object only through a weak reference, so the
 * group's event alone does not keep it alive. Subclasses supply the sub-group name and the two
 * default sets.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Common;
using System.IO;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Colours for one smart-tag popup menu. Each colour is the user's setting from the group
    /// "ZenmeRix Smart Tag Menu.&lt;sub-group&gt;" when UsePaintingOptions is on and that setting
    /// exists. Otherwise it is the Light or Dark default, chosen by the current theme.
    /// </summary>
    public abstract class SmartTagPopupMenuColors {
        /// <summary>
        /// Used twice: as the prefix of every group name and as the last segment of the
        /// options-page path demanded in GetSmartTagColorGroup.
        /// </summary>
        public const string STR_SmartTag = "ZenmeRix Smart Tag Menu";
        /// <summary>
        /// Example: sub-group "Foo" gives the group name "ZenmeRix Smart Tag Menu.Foo".
        /// </summary>
        public const string STR_ColorGroupNameFormat = "{0}.{1}";
        /// <summary>
        /// Setting names inside the group; UpdateColors uses these exact strings as keys, so
        /// renaming one orphans any colour the user already saved under it.
        /// </summary>
        public const string STR_BackgroundColor = "Background";
        public const string STR_TextColor = "Text";
        public const string STR_SelectedTextColor = "Selected Text";
        public const string STR_SelectedBorderColor = "Selected Border";
        public const string STR_SelectedBackgroundColor = "Selected Background";
        public const string STR_BorderLeftOuterColor = "Border Left Outer";
        public const string STR_BorderLeftInnerColor = "Border Left Inner";
        public const string STR_BorderRightOuterColor = "Border Right Outer";
        public const string STR_BorderRightInnerColor = "Border Right Inner";
        public const string STR_BorderTopColor = "Border Top";
        public const string STR_BorderBottomColor = "Border Bottom";
        public const string STR_TitleTextColor = "Title Text";
        public const string STR_TitleActiveTextColor = "Title Active Text";
        public const string STR_TitleBackgroundColor = "Title Background";
        public const string STR_TitleActiveBackgroundColor = "Title Active Background";

        /// <summary>
        /// Plain holder of fallback colours, one field for each public colour property; subclasses
        /// return one instance through Light and one through Dark.
        /// </summary>
        public class ColorSet {
            public Color _MenuTextColor;
            public Color _MenuBackgroundColor;
            public Color _MenuSelectedTextColor;
            public Color _MenuSelectedBackgroundColor;
            public Color _MenuSelectedBorderColor;
            public Color _MenuBorderRightOuterColor;
            public Color _MenuBorderRightInnerColor;
            public Color _MenuBorderLeftOuterColor;
            public Color _MenuBorderLeftInnerColor;
            public Color _MenuBorderTopColor;
            public Color _MenuBorderBottomColor;

            public Color _TitleTextColor;
            public Color _TitleActiveTextColor;
            public Color _TitleBackgroundColor;
            public Color _TitleActiveBackgroundColor;
        }

        /// <summary>
        /// Both steps resolve ColorGroup, which calls the abstract GetSubGroupName from this base
        /// constructor, before any derived constructor body has run, so that override must not rely
        /// on state set there.
        /// </summary>
        public SmartTagPopupMenuColors() {
            SubscribeEvents();
            UpdateColors();
        }

        /// <summary>
        /// Detaches the handler from the group if one was attached; the weak handler can also
        /// detach itself once this object has been collected.
        /// </summary>
        ~SmartTagPopupMenuColors() {
            UnsubscribeEvents();
        }

        /// <summary>
        /// Cached group; stays null while unresolved or when the lookup failed, and in that case
        /// the ColorGroup getter retries the lookup on each access.
        /// </summary>
        private ColorSettingGroup _ColorGroup = null;
        /// <summary>
        /// Null means no user colour is cached, so the matching getter falls back to the theme
        /// default.
        /// </summary>
        protected Color? _BackgroundColor = null;
        protected Color? _TextColor = null;
        protected Color? _SelectedTextColor = null;
        protected Color? _SelectedBorderColor = null;
        protected Color? _SelectedBackgroundColor = null;
        protected Color? _BorderLeftOuterColor = null;
        protected Color? _BorderLeftInnerColor = null;
        protected Color? _BorderRightOuterColor = null;
        protected Color? _BorderRightInnerColor = null;
        protected Color? _BorderTopColor = null;
        protected Color? _BorderBottomColor = null;

        protected Color? _TitleTextColor = null;
        protected Color? _TitleActiveTextColor = null;
        protected Color? _TitleBackgroundColor = null;
        protected Color? _TitleActiveBackgroundColor = null;

        /// <summary>
        /// Combined with STR_SmartTag to name the group, e.g. "Foo" selects "ZenmeRix Smart Tag
        /// Menu.Foo".
        /// </summary>
        protected abstract string GetSubGroupName();
        protected abstract ColorSet Light { get; }
        protected abstract ColorSet Dark { get; }

        private bool _UsePaintingOptions = true;
        /// <summary>
        /// Turning this on reloads every cached colour; turning it off leaves the cache untouched,
        /// but SelectColor then ignores it.
        /// </summary>
        public bool UsePaintingOptions {
            get { return _UsePaintingOptions; }
            set {
                _UsePaintingOptions = value;
                UpdateColors();
            }
        }

        /// <summary>
        /// Kept so UnsubscribeEvents removes exactly the delegate instance that was added.
        /// </summary>
        private EventHandler<ColorSettingsChangedEventArgs> _ChangedHandler = null;

        /// <summary>
        /// When the group cannot be resolved at construction no handler is attached, so later
        /// changes to that group are not observed by this instance.
        /// </summary>
        private void SubscribeEvents() {
            ColorSettingGroup group = ColorGroup;
            if (group != null) {
                _ChangedHandler = CreateWeakHandler(new WeakReference(this), group);
                group.Changed += _ChangedHandler;
            }
        }

        private void UnsubscribeEvents() {
            if (_ChangedHandler != null && ColorGroup != null)
                ColorGroup.Changed -= _ChangedHandler;
        }

        /// <summary>
        /// Static so the closure captures only the weak reference and the group, never this; a
        /// strong capture would let the group's event list keep the colours alive. The handler
        /// variable is declared before the delegate so the delegate can remove itself once the
        /// target is gone.
        /// </summary>
        private static EventHandler<ColorSettingsChangedEventArgs> CreateWeakHandler(WeakReference target, ColorSettingGroup group) {
            EventHandler<ColorSettingsChangedEventArgs> handler = null;
            handler = delegate(object sender, ColorSettingsChangedEventArgs e) {
                SmartTagPopupMenuColors colors = target.Target as SmartTagPopupMenuColors;
                if (colors != null)
                    colors.ColorGroup_Changed(sender, e);
                else
                    group.Changed -= handler;
            };
            return handler;
        }

        private void ColorGroup_Changed(object sender, ColorSettingsChangedEventArgs e) {
            UpdateColors();
        }

        /// <summary>
        /// Checked on every property read, so a theme switch takes effect on the next read without
        /// any event.
        /// </summary>
        protected bool IsDarkThemeEnabled() {
            return CodeRush.VSSettings.IsDarkThemeEnabled();
        }

        protected string GetColorGroupName(string subGroup) {
            return string.Format(STR_ColorGroupNameFormat, STR_SmartTag, subGroup);
        }

        protected ColorSettingGroup GetSmartTagColorGroup(string subGroup) {
            // Loads the colour plug-in first, through the path "Color\ZenmeRix Smart Tag Menu". Any
            // exception is swallowed and yields null, so the menu then uses the theme defaults.
            try {
                CodeRush.LoaderEngine.Demand(DemandType.OptionsPage, Path.Combine("Color", STR_SmartTag));
                string name = GetColorGroupName(subGroup);
                ColorSettingGroup group = CodeRush.Color.GetColorSettingGroup(name);
                return group;
            }
            catch { }
            return null;
        }

        protected ColorSettingGroup ColorGroup {
            get {
                if (_ColorGroup == null)
                    _ColorGroup = GetSmartTagColorGroup(GetSubGroupName());
                return _ColorGroup;
            }
        }

        /// <summary>
        /// Example: painting options on and color null with the dark theme active gives
        /// defaultColorDark; painting options off gives a theme default even when color holds a
        /// user value.
        /// </summary>
        protected Color SelectColor(Color? color, Color defaultColorLite, Color defaultColorDark) {
            if (UsePaintingOptions && color != null)
                return (Color)color;
            if (!IsDarkThemeEnabled())
                return defaultColorLite;
            return defaultColorDark;
        }

        /// <summary>
        /// A missing group, painting options off, or a null setting all clear the field to null.
        /// </summary>
        protected void SetColor(string name, ref Color? color) {
            ColorSetting setting = UsePaintingOptions && ColorGroup != null ? ColorGroup[name] : null;
            if (setting != null)
                color = setting.Color;
            else
                color = null;
        }

        /// <summary>
        /// Refreshes all fifteen cached colours from the group; returns without touching them while
        /// painting options are off.
        /// </summary>
        protected void UpdateColors() {
            if (!UsePaintingOptions)
                return;
            SetColor(STR_BackgroundColor, ref _BackgroundColor);
            SetColor(STR_TextColor, ref _TextColor);
            SetColor(STR_SelectedTextColor, ref _SelectedTextColor);
            SetColor(STR_SelectedBorderColor, ref _SelectedBorderColor);
            SetColor(STR_SelectedBackgroundColor, ref _SelectedBackgroundColor);
            SetColor(STR_BorderLeftOuterColor, ref _BorderLeftOuterColor);
            SetColor(STR_BorderLeftInnerColor, ref _BorderLeftInnerColor);
            SetColor(STR_BorderRightOuterColor, ref _BorderRightOuterColor);
            SetColor(STR_BorderRightInnerColor, ref _BorderRightInnerColor);
            SetColor(STR_BorderTopColor, ref _BorderTopColor);
            SetColor(STR_BorderBottomColor, ref _BorderBottomColor);
            SetColor(STR_TitleTextColor, ref _TitleTextColor);
            SetColor(STR_TitleActiveTextColor, ref _TitleActiveTextColor);
            SetColor(STR_TitleBackgroundColor, ref _TitleBackgroundColor);
            SetColor(STR_TitleActiveBackgroundColor, ref _TitleActiveBackgroundColor);
        }

        public Color TextColor {
            // Each getter evaluates both Light and Dark even though only one is used.
            get { return SelectColor(_TextColor, Light._MenuTextColor, Dark._MenuTextColor); }
        }

        public Color BackgroundColor {
            get { return SelectColor(_BackgroundColor, Light._MenuBackgroundColor, Dark._MenuBackgroundColor); }
        }

        public Color SelectedTextColor {
            get { return SelectColor(_SelectedTextColor, Light._MenuSelectedTextColor, Dark._MenuSelectedTextColor); }
        }

        public Color SelectedBackgroundColor {
            get { return SelectColor(_SelectedBackgroundColor, Light._MenuSelectedBackgroundColor, Dark._MenuSelectedBackgroundColor); }
        }

        public Color SelectedBorderColor {
            get { return SelectColor(_SelectedBorderColor, Light._MenuSelectedBorderColor, Dark._MenuSelectedBorderColor); }
        }

        public Color BorderRightOuterColor {
            get { return SelectColor(_BorderRightOuterColor, Light._MenuBorderRightOuterColor, Dark._MenuBorderRightOuterColor); }
        }

        public Color BorderRightInnerColor {
            get { return SelectColor(_BorderRightInnerColor, Light._MenuBorderRightInnerColor, Dark._MenuBorderRightInnerColor); }
        }

        public Color BorderLeftOuterColor {
            get { return SelectColor(_BorderLeftOuterColor, Light._MenuBorderLeftOuterColor, Dark._MenuBorderLeftOuterColor); }
        }

        public Color BorderLeftInnerColor {
            get { return SelectColor(_BorderLeftInnerColor, Light._MenuBorderLeftInnerColor, Dark._MenuBorderLeftInnerColor); }
        }

        public Color BorderTopColor {
            get { return SelectColor(_BorderTopColor, Light._MenuBorderTopColor, Dark._MenuBorderTopColor); }
        }

        public Color BorderBottomColor {
            get { return SelectColor(_BorderBottomColor, Light._MenuBorderBottomColor, Dark._MenuBorderBottomColor); }
        }

        public Color TitleTextColor {
            get { return SelectColor(_TitleTextColor, Light._TitleTextColor, Dark._TitleTextColor); }
        }

        public Color TitleActiveTextColor {
            get { return SelectColor(_TitleActiveTextColor, Light._TitleActiveTextColor, Dark._TitleActiveTextColor); }
        }

        public Color TitleBackgroundColor {
            get { return SelectColor(_TitleBackgroundColor, Light._TitleBackgroundColor, Dark._TitleBackgroundColor); }
        }

        public Color TitleActiveBackgroundColor {
            get { return SelectColor(_TitleActiveBackgroundColor, Light._TitleActiveBackgroundColor, Dark._TitleActiveBackgroundColor); }
        }

        /// <summary>
        /// Registers the setting with its name doubling as the display name.
        /// </summary>
        public static void AddSetting(ColorSettingGroup group, string name, Color defaultColorLite) {
            AddSetting(group, name, name, defaultColorLite);
        }

        /// <summary>
        /// Does nothing for a null group or an empty name; only the light default is stored on the
        /// setting, and the dark default comes from the subclass's Dark set at read time.
        /// </summary>
        public static void AddSetting(ColorSettingGroup group, string name, string displayName, Color defaultColorLite) {
            if (group == null || String.IsNullOrEmpty(name))
                return;
            ColorSetting setting = new ColorSetting();
            setting.Name = name;
            setting.DisplayName = displayName;
            setting.DefaultColor = defaultColorLite;
            group.Items.Add(setting);
        }
    }
}
