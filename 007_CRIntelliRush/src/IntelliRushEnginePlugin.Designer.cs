using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;
using System.Drawing;

namespace CR_IntelliRush
{
    partial class IntelliRushEnginePlugin
    {
        private IContainer components;
        private Action actToggleIntelliRush;
        private ColorSettingGroupProvider clrsgIntelliRush;
        private ColorSetting clrsHighlightColor;
        private ColorSetting clrsFilterShortcutLetter;
        #region Initialize Designer
        public IntelliRushEnginePlugin()
        {
            InitializeComponent();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            actToggleIntelliRush = new DevExpress.CodeRush.Core.Action(this.components);
            clrsgIntelliRush = new DevExpress.CodeRush.Core.ColorSettingGroupProvider(this.components);
            clrsHighlightColor = new DevExpress.CodeRush.Core.ColorSetting();
            clrsFilterShortcutLetter = new DevExpress.CodeRush.Core.ColorSetting();
            ((System.ComponentModel.ISupportInitialize)(this.actToggleIntelliRush)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrsgIntelliRush)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // actToggleIntelliRush
            this.actToggleIntelliRush.ActionName = "ToggleIntelliRush";
            this.actToggleIntelliRush.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actToggleIntelliRush.ImageBackColor = System.Drawing.Color.Empty;
            this.actToggleIntelliRush.RegisterInVS = true;
            this.actToggleIntelliRush.ToolbarItem.ButtonIsPressed = false;
            this.actToggleIntelliRush.ToolbarItem.Caption = "IntelliRush";
            this.actToggleIntelliRush.ToolbarItem.Image = null;
            this.actToggleIntelliRush.ToolbarItem.ImageIndex = 513;
            this.actToggleIntelliRush.ToolbarItem.Index = 18;
            this.actToggleIntelliRush.ToolbarItem.PlaceIntoToolbar = true;
            this.actToggleIntelliRush.ToolbarItem.ToolbarName = "ZenmeRix Visualize";
            this.actToggleIntelliRush.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actToggleIntelliRush_Execute);
            this.actToggleIntelliRush.BeforeQueryStatus += new DevExpress.CodeRush.Core.QueryStatusEventHandler(this.actToggleIntelliRush_BeforeQueryStatus);

            // clrsgIntelliRush
            this.clrsgIntelliRush.Items.AddRange(new DevExpress.CodeRush.Core.ColorSetting[] {
            clrsHighlightColor,
            clrsFilterShortcutLetter});
            this.clrsgIntelliRush.Name = "IntelliRush";

            // clrsHighlightColor
            this.clrsHighlightColor.DefaultBindingColorSetting = null;
            this.clrsHighlightColor.DefaultBindingGroup = null;
            this.clrsHighlightColor.DefaultColor = DevExpress.CodeRush.Core.IntelliRushOptions.GetDefaultHighlightColor();
            this.clrsHighlightColor.Description = null;
            this.clrsHighlightColor.DisplayName = "Matched Completion Color";
            this.clrsHighlightColor.HasFixedValue = false;
            this.clrsHighlightColor.Name = "Matched Completion Color";

            //clrsFilterShortcutLetter
            this.clrsFilterShortcutLetter.DefaultBindingColorSetting = null;
            this.clrsFilterShortcutLetter.DefaultBindingGroup = null;
            this.clrsFilterShortcutLetter.DefaultColor = IntelliRushOptions.GetDefaultFilterShortcutLetterColor();
            this.clrsFilterShortcutLetter.Description = null;
            this.clrsFilterShortcutLetter.DisplayName = "Filter Shortcut Letter";
            this.clrsFilterShortcutLetter.HasFixedValue = false;
            this.clrsFilterShortcutLetter.Name = "Filter Shortcut Letter";

            //IntelliRushEnginePlugin
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.IntelliRushEnginePlugin_OptionsChanged);
            
            ((System.ComponentModel.ISupportInitialize)(this.actToggleIntelliRush)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrsgIntelliRush)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
