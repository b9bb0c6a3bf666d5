/*
 * Plug-in that registers the editable color settings for the code smart tag popup menu. On
 * initialization it builds a ColorSettingGroup and adds fifteen named settings seeded from the
 * light color set. It then registers the group and subscribes CollectDefaults. When defaults are
 * collected for a color scheme, CollectDefaults picks the dark or light set by scheme name and
 * supplies a default for each of the same fifteen names. The names passed to AddSetting and
 * SetDefaultColor must match exactly for a default to reach its setting.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace JalmeVo.Smart_Tags
{
    public class CodePopupMenuColorProvider : StandardPlugIn
    {
        /// <summary>
        /// Required by the Designer
        /// </summary>
        private IContainer components = null;

        public CodePopupMenuColorProvider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the component container is created; nothing is configured between BeginInit and
        /// EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ((ISupportInitialize)this).BeginInit();
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"><value>true</value> if the object should be disposed, otherwise<value>false</value>.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on explicit disposal, and the base class is always
            // given the call afterwards.
            if( disposing && components != null)
                components.Dispose();

            base.Dispose( disposing );
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();

            // The color group is built after the base initialization, once per plug-in load.
            BuildColorSettingGroup();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        void BuildColorSettingGroup()
        {
            // The group is named "ZenmeRix Smart Tag Menu.Code".
            ColorSettingGroup group = new ColorSettingGroup(string.Format(@"{0}.{1}", "ZenmeRix Smart Tag Menu", "Code"));

            // The light set supplies the initial values; dark values reach the settings only
            // through CollectDefaults.
            SmartTagPopupMenuColors.ColorSet colorSet = CodePopupMenuColors.GetLightColorSet();
            SmartTagPopupMenuColors.AddSetting(group, "Background", colorSet._MenuBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(group, "Text", colorSet._MenuTextColor);
            SmartTagPopupMenuColors.AddSetting(group, "Selected Text", colorSet._MenuSelectedTextColor);
            SmartTagPopupMenuColors.AddSetting(group, "Selected Border", colorSet._MenuSelectedBorderColor);
            SmartTagPopupMenuColors.AddSetting(group, "Selected Background", colorSet._MenuSelectedBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Left Outer", colorSet._MenuBorderLeftOuterColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Left Inner", colorSet._MenuBorderLeftInnerColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Right Outer", colorSet._MenuBorderRightOuterColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Right Inner", colorSet._MenuBorderRightInnerColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Top", colorSet._MenuBorderTopColor);
            SmartTagPopupMenuColors.AddSetting(group, "Border Bottom", colorSet._MenuBorderBottomColor);
            SmartTagPopupMenuColors.AddSetting(group, "Title Text", colorSet._TitleTextColor);
            SmartTagPopupMenuColors.AddSetting(group, "Title Active Text", colorSet._TitleActiveTextColor);
            SmartTagPopupMenuColors.AddSetting(group, "Title Background", colorSet._TitleBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(group, "Title Active Background", colorSet._TitleActiveBackgroundColor);

            group.RegisterExtension();

            // This handler is the only place where scheme-dependent defaults are supplied to the
            // group.
            group.CollectDefaults += CollectDefaults;
        }

        void CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea)
        {
            // A null argument is ignored and no defaults are set.
            if (ea == null)
                return;
            // Any scheme that ColorSchemeNames.IsDarkScheme reports as dark gets the dark set;
            // every other scheme, including unknown names, gets the light set.
            SmartTagPopupMenuColors.ColorSet colorSet = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ? CodePopupMenuColors.GetDarkColorSet() : CodePopupMenuColors.GetLightColorSet();
            ea.SetDefaultColor("Background", colorSet._MenuBackgroundColor);
            ea.SetDefaultColor("Text", colorSet._MenuTextColor);
            ea.SetDefaultColor("Selected Text", colorSet._MenuSelectedTextColor);
            ea.SetDefaultColor("Selected Border", colorSet._MenuSelectedBorderColor);
            ea.SetDefaultColor("Selected Background", colorSet._MenuSelectedBackgroundColor);
            ea.SetDefaultColor("Border Left Outer", colorSet._MenuBorderLeftOuterColor);
            ea.SetDefaultColor("Border Left Inner", colorSet._MenuBorderLeftInnerColor);
            ea.SetDefaultColor("Border Right Outer", colorSet._MenuBorderRightOuterColor);
            ea.SetDefaultColor("Border Right Inner", colorSet._MenuBorderRightInnerColor);
            ea.SetDefaultColor("Border Top", colorSet._MenuBorderTopColor);
            ea.SetDefaultColor("Border Bottom", colorSet._MenuBorderBottomColor);
            ea.SetDefaultColor("Title Text", colorSet._TitleTextColor);
            ea.SetDefaultColor("Title Active Text", colorSet._TitleActiveTextColor);
            ea.SetDefaultColor("Title Background", colorSet._TitleBackgroundColor);
            ea.SetDefaultColor("Title Active Background", colorSet._TitleActiveBackgroundColor);
        }
    }
}
