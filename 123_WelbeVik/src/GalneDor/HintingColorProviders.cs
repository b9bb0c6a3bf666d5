/*
 * Registers a CodeRush color group named "Hinting" that holds the colors of the message hints and
 * the shortcut hint window. BuildGroup adds each setting with its light-set color as DefaultColor
 * and registers the group. It then hooks CollectDefaults, where the handler picks the dark or
 * light set from the scheme name and assigns per-scheme defaults by setting name. The names appear
 * as separate string literals in BuildGroup and in group_CollectDefaults, so both lists must be
 * edited together. The group is held only in a local, and only the event subscription refers to it
 * afterwards.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
namespace GalneDor
{
    public class HintingColorProviders : StandardPlugIn
    {
        /// <summary>
        /// Passed to BuildGroup as the name of the registered color group.
        /// </summary>
        private const string STR_Hinting = "Hinting";
        private IContainer components;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // The group is not stored in a field; only the CollectDefaults subscription keeps it
            // reachable from this plug-in.
            BuildGroup(STR_Hinting);
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }


        private void BuildGroup(string groupName)
        {
            ColorSettingGroup group = new ColorSettingGroup(groupName);
            #region Add Settings

            // The light set is always used here, whatever the current scheme; scheme-dependent
            // defaults come later through group_CollectDefaults.
            MessagesAppearance.ColorSet MessageColors = MessagesAppearance.LightColorSet;
            // Each name is prefixed "Messages." or "Shortcut hint.", and the shorter AddSetting
            // overload makes the display name the same string.
            AddSetting(group, "Messages.Background", MessageColors.Background);
            AddSetting(group, "Messages.Foreground", MessageColors.Foreground);
            AddSetting(group, "Messages.Border", MessageColors.Border);
            AddSetting(group, "Messages.Title", MessageColors.TitleText);
            AddSetting(group, "Messages.Link", MessageColors.Link);
            AddSetting(group, "Messages.Description", MessageColors.Description);

            // These twenty-one entries map one-to-one onto the ShortcutHintAppearance.ColorSet
            // colors; the names must match those in group_CollectDefaults exactly.
            ShortcutHintAppearance.ColorSet ShortCutKeysColors = ShortcutHintAppearance.LightColorSet;
            AddSetting(group, "Shortcut hint.Title Background", ShortCutKeysColors.TitleBackgroundColor);
            AddSetting(group, "Shortcut hint.Legend Background", ShortCutKeysColors.LegendBackgroundColor);
            AddSetting(group, "Shortcut hint.Data Background", ShortCutKeysColors.DataBackgroundColor);
            AddSetting(group, "Shortcut hint.Title", ShortCutKeysColors.TitleColor);
            AddSetting(group, "Shortcut hint.Key Text", ShortCutKeysColors.KeyTextColor);
            AddSetting(group, "Shortcut hint.Legend Text", ShortCutKeysColors.LegendTextColor);
            AddSetting(group, "Shortcut hint.Behavior Text", ShortCutKeysColors.BehaviorTextColor);
            AddSetting(group, "Shortcut hint.Horizontal Line", ShortCutKeysColors.HorizontalLineColor);
            AddSetting(group, "Shortcut hint.Vertical Line", ShortCutKeysColors.VerticalLineColor);
            AddSetting(group, "Shortcut hint.Key Vertical Highlight", ShortCutKeysColors.KeyVerticalHighlightColor);
            AddSetting(group, "Shortcut hint.Key Vertical Shadow", ShortCutKeysColors.KeyVerticalShadowColor);
            AddSetting(group, "Shortcut hint.Behavior Vertical Highlight", ShortCutKeysColors.BehaviorVerticalHighlightColor);
            AddSetting(group, "Shortcut hint.Legend Horizontal Highlight", ShortCutKeysColors.LegendHorizontalHighlightColor);
            AddSetting(group, "Shortcut hint.Legend Horizontal Shadow", ShortCutKeysColors.LegendHorizontalShadowColor);
            AddSetting(group, "Shortcut hint.Title Outline", ShortCutKeysColors.TitleOutlineColor);
            AddSetting(group, "Shortcut hint.Title Highlight", ShortCutKeysColors.TitleHighlightColor);
            AddSetting(group, "Shortcut hint.Title Diagonal Highlight", ShortCutKeysColors.TitleDiagonalHighlightColor);
            AddSetting(group, "Shortcut hint.Form Outline", ShortCutKeysColors.FormOutlineColor);
            AddSetting(group, "Shortcut hint.Form Top Line", ShortCutKeysColors.FormTopLineColor);
            AddSetting(group, "Shortcut hint.Form Inside Lower Right Shadow", ShortCutKeysColors.FormInsideLowerRightShadowColor);
            AddSetting(group, "Shortcut hint.Group Separator", ShortCutKeysColors.GroupSeparatorColor);

            #endregion Add Settings
            // The handler is attached after registration, and the same group object is used for
            // both calls.
            group.RegisterExtension();
            group.CollectDefaults += group_CollectDefaults;
        }

        /// <summary>
        /// Supplies defaults for the scheme named in ea, and does nothing when ea is null. For
        /// example, when IsDarkScheme(ea.SchemeName) is true, "Messages.Background" gets
        /// DarkColorSet.Background instead of LightColorSet.Background.
        /// </summary>
        private void group_CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea)
        {
            if (ea == null)
                return;
            
            MessagesAppearance.ColorSet MessageColors = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ? MessagesAppearance.DarkColorSet : MessagesAppearance.LightColorSet;
            ea.SetDefaultColor("Messages.Background", MessageColors.Background);
            ea.SetDefaultColor("Messages.Foreground", MessageColors.Foreground);
            ea.SetDefaultColor("Messages.Border", MessageColors.Border);
            ea.SetDefaultColor("Messages.Title", MessageColors.TitleText);
            ea.SetDefaultColor("Messages.Link", MessageColors.Link);
            ea.SetDefaultColor("Messages.Description", MessageColors.Description);

            // Runs the same dark-scheme test on the same scheme name, so both color sets come from
            // the same scheme family.
            ShortcutHintAppearance.ColorSet ShortCutKeysColors = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ? ShortcutHintAppearance.DarkColorSet : ShortcutHintAppearance.LightColorSet;
            ea.SetDefaultColor("Shortcut hint.Title Background", ShortCutKeysColors.TitleBackgroundColor);
            ea.SetDefaultColor("Shortcut hint.Legend Background", ShortCutKeysColors.LegendBackgroundColor);
            ea.SetDefaultColor("Shortcut hint.Data Background", ShortCutKeysColors.DataBackgroundColor);
            ea.SetDefaultColor("Shortcut hint.Title", ShortCutKeysColors.TitleColor);
            ea.SetDefaultColor("Shortcut hint.Key Text", ShortCutKeysColors.KeyTextColor);
            ea.SetDefaultColor("Shortcut hint.Legend Text", ShortCutKeysColors.LegendTextColor);
            ea.SetDefaultColor("Shortcut hint.Behavior Text", ShortCutKeysColors.BehaviorTextColor);
            ea.SetDefaultColor("Shortcut hint.Horizontal Line", ShortCutKeysColors.HorizontalLineColor);
            ea.SetDefaultColor("Shortcut hint.Vertical Line", ShortCutKeysColors.VerticalLineColor);
            ea.SetDefaultColor("Shortcut hint.Key Vertical Highlight", ShortCutKeysColors.KeyVerticalHighlightColor);
            ea.SetDefaultColor("Shortcut hint.Key Vertical Shadow", ShortCutKeysColors.KeyVerticalShadowColor);
            ea.SetDefaultColor("Shortcut hint.Behavior Vertical Highlight", ShortCutKeysColors.BehaviorVerticalHighlightColor);
            ea.SetDefaultColor("Shortcut hint.Legend Horizontal Highlight", ShortCutKeysColors.LegendHorizontalHighlightColor);
            ea.SetDefaultColor("Shortcut hint.Legend Horizontal Shadow", ShortCutKeysColors.LegendHorizontalShadowColor);
            ea.SetDefaultColor("Shortcut hint.Title Outline", ShortCutKeysColors.TitleOutlineColor);
            ea.SetDefaultColor("Shortcut hint.Title Highlight", ShortCutKeysColors.TitleHighlightColor);
            ea.SetDefaultColor("Shortcut hint.Title Diagonal Highlight", ShortCutKeysColors.TitleDiagonalHighlightColor);
            ea.SetDefaultColor("Shortcut hint.Form Outline", ShortCutKeysColors.FormOutlineColor);
            ea.SetDefaultColor("Shortcut hint.Form Top Line", ShortCutKeysColors.FormTopLineColor);
            ea.SetDefaultColor("Shortcut hint.Form Inside Lower Right Shadow", ShortCutKeysColors.FormInsideLowerRightShadowColor);
            ea.SetDefaultColor("Shortcut hint.Group Separator", ShortCutKeysColors.GroupSeparatorColor);
      
        }
        /// <summary>
        /// Uses the setting name as the display name as well.
        /// </summary>
        private static void AddSetting(ColorSettingGroup group, string name, Color defaultColorLite)
        {
            AddSetting(group, name, name, defaultColorLite);
        }

        /// <summary>
        /// Silently skips a null group or a null or empty name; displayName is not checked. The
        /// color passed in becomes DefaultColor, which the handler can replace per scheme.
        /// </summary>
        private static void AddSetting(ColorSettingGroup group, string name, string displayName, Color defaultColorLite)
        {
            if (group == null || string.IsNullOrEmpty(name))
                return;
            ColorSetting newSetting = new ColorSetting();
            newSetting.Name = name;
            newSetting.DisplayName = displayName;
            newSetting.DefaultColor = defaultColorLite;
            group.Items.Add(newSetting);
        }

        public HintingColorProviders()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases the components container created in InitializeComponent when managed disposal
        /// is requested.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ((ISupportInitialize)(this)).BeginInit();
            ((ISupportInitialize)(this)).EndInit();
        }
    }
}
