using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.CodeRush.Common;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.ZenmeRix.Interop;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Diagnostics.Core;

using DevExpress.ZenmeRix.Win32;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Color helpers plus syntax-highlighting and color-setting lookup. Highlighting colors are
    /// reloaded whenever Visual Studio's theme changes.
    /// </summary>
    public sealed class ColorServices : Service
    {
        public const string STR_ServiceName = "Color";

        SyntaxHighlighting _SyntaxHighlighting;
        private static IColorSchemesEngine _Engine;

        internal ColorServices()
            : base()
        {
        }
        protected internal override void InitializeService(InitializeCause cause)
        {
            // Subscribes to theme changes. FinalizeService removes the same handler, which works
            // because delegate equality compares target and method rather than instance.
            EventNexus.VSThemeChanged += new SimpleEventHandler(ehVSThemeChanged);
        }
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            base.FinalizeService(cause);
            EventNexus.VSThemeChanged -= new SimpleEventHandler(ehVSThemeChanged);
        }
        protected internal override string Name
        {
            get
            {
                return STR_ServiceName;
            }
        }

        /// <summary>
        /// Clamps to one color channel's range, for example 250 + 20 gives 255 and 10 - 30 gives 0.
        /// </summary>
        int AdjustValue(int aValue, int aAmount)
        {
            aValue += aAmount;
            if (aValue < 0)
                aValue = 0;
            else
                if (aValue > 255)
                    aValue = 255;
            return aValue;
        }

        /// <summary>
        /// Blends two Color values.
        /// </summary>
        /// <param name="aColor1">The first Color.</param>
        /// <param name="aColor2">The second Color.</param>
        /// <param name="aPercentOfColor1">How much of Color1 should be blended with Color2, expressed as a percentage.</param>
        /// <returns>The blended Color.</returns>
        public static Color BlendColor(Color aColor1, Color aColor2, byte aPercentOfColor1)
        {
            // Values above 100 are capped, so the result is always a valid channel value.
            if (aPercentOfColor1 > 100)
                aPercentOfColor1 = 100;
            int R1, G1, B1;
            int R2, G2, B2;
            R1 = aColor1.R;
            G1 = aColor1.G;
            B1 = aColor1.B;
            R2 = aColor2.R;
            G2 = aColor2.G;
            B2 = aColor2.B;
            int DeltaPercent = 100 - aPercentOfColor1;
            // Integer division truncates; at 30 percent, channels 200 and 100 blend to (30*200 +
            // 70*100)/100 = 130. The alpha of both inputs is dropped and the result is opaque.
            return Color.FromArgb((aPercentOfColor1 * R1 + DeltaPercent * R2) / 100,
                                  (aPercentOfColor1 * G1 + DeltaPercent * G2) / 100,
                                  (aPercentOfColor1 * B1 + DeltaPercent * B2) / 100);
        }
        /// <summary>
        /// Blends two Color values.
        /// </summary>
        /// <param name="aColor1">The first Color.</param>
        /// <param name="aColor2">The second Color.</param>
        /// <returns>The blended Color.</returns>
        public static Color BlendColor(Color aColor1, Color aColor2)
        {
            return BlendColor(aColor1, aColor2, 50);
        }
        /// <summary>
        /// Reloads the colors defined in the Color and Themes options page into CodeRush's SyntaxHighlighting Service.
        /// </summary>
        public void ReloadColors()
        {
            if (_SyntaxHighlighting != null)
                _SyntaxHighlighting.ReloadColors(ActiveThemeName);
        }
        /// <summary>
        /// Inverts a Color value.
        /// </summary>
        /// <param name="aColor">The Color value to invert.</param>
        /// <returns>The inverted Color.</returns>
        public Color Invert(Color aColor)
        {
            int R1, G1, B1;
            R1 = aColor.R;
            G1 = aColor.G;
            B1 = aColor.B;
            // Alpha is dropped, so the inverted color is always opaque.
            return Color.FromArgb(255 - R1, 255 - G1, 255 - B1);
        }
        /// <summary>
        /// Blends two Color values.
        /// </summary>
        /// <param name="aColor1">The first Color.</param>
        /// <param name="aColor2">The second Color.</param>
        /// <param name="aPercentOfColor1">How much of Color1 should be blended with Color2, expressed as a percentage.</param>
        /// <returns>The blended Color.</returns>
        public Color Blend(Color aColor1, Color aColor2, byte aPercentOfColor1)
        {
            return ColorServices.BlendColor(aColor1, aColor2, aPercentOfColor1);
        }
        /// <summary>
        /// Blends two Color values.
        /// </summary>
        /// <param name="aColor1">The first Color.</param>
        /// <param name="aColor2">The second Color.</param>
        /// <returns>The blended Color.</returns>
        public Color Blend(Color aColor1, Color aColor2)
        {
            return Blend(aColor1, aColor2, 50);
        }
        /// <summary>
        /// Adjusts the brightness of a Color value by a given amount.
        /// </summary>
        /// <param name="aColor">The Color value to adjust the brightness of.</param>
        /// <param name="aAmount">The amount to adjust the brightness of the Color.</param>
        /// <returns>the adjusted Color.</returns>
        public Color AdjustBrightness(Color aColor, int aAmount)
        {
            int R1, G1, B1;
            R1 = aColor.R;
            G1 = aColor.G;
            B1 = aColor.B;
            R1 = AdjustValue(R1, aAmount);
            G1 = AdjustValue(G1, aAmount);
            B1 = AdjustValue(B1, aAmount);
            return Color.FromArgb(R1, G1, B1);
        }
        /// <summary>
        /// Determines if two Color values exactly match.
        /// </summary>
        /// <param name="aColor1">The first Color to match.</param>
        /// <param name="aColor2">The second Color to match.</param>
        /// <returns>True if the two colors match, False otherwise.</returns>
        public bool IsMatch(Color aColor1, Color aColor2)
        {
            // Color equality also compares name and known-color state, so a named color and the
            // same ARGB value built by hand may not match.
            return (aColor1 == aColor2);
        }
        /// <summary>
        /// Determines if two Color values exactly match within a given tolerance.
        /// </summary>
        /// <param name="aColor1">The first Color to match.</param>
        /// <param name="aColor2">The second Color to match.</param>
        /// <param name="aTolerance">The tolerance to consider the two Colors a match.</param>
        /// <returns>True if the two Colors are within the margin of tolerance, False otherwise.</returns>
        public bool IsMatch(Color aColor1, Color aColor2, int aTolerance)
        {
            int R1, G1, B1;
            int R2, G2, B2;
            R1 = aColor1.R;
            G1 = aColor1.G;
            B1 = aColor1.B;
            R2 = aColor2.R;
            G2 = aColor2.G;
            B2 = aColor2.B;

            // The tolerance applies to each channel on its own and is inclusive; alpha is ignored.
            // A negative tolerance never matches.
            return (Math.Abs(R1 - R2) <= aTolerance) &&
                   (Math.Abs(G1 - G2) <= aTolerance) &&
                   (Math.Abs(B1 - B2) <= aTolerance);
        }

        /// <summary>
        /// Gets the color of the light VIntegrated shell color used for toolbars and commandbars (such as the Task List toolbar)
        /// </summary>
        public Color VSLight
        {
            get
            {
                uint color;
                System.Drawing.Color toolBarLight;
                // The HRESULT is captured but never checked.
                int result = VisualStudioServices.VsUIShell.GetVSSysColor(VSSYSCOLOR.VSCOLOR_LIGHT, out color);
                toolBarLight = ColorTranslator.FromWin32((int)color);
                return toolBarLight;
            }
        }
        /// <summary>
        /// Gets the medium VIntegrated shell color used for toolbars and commandbars (such as the Task List toolbar)
        /// </summary>
        public Color VSMedium
        {
            get
            {
                uint color;
                System.Drawing.Color toolBarMedium;
                int result = VisualStudioServices.VsUIShell.GetVSSysColor(VSSYSCOLOR.VSCOLOR_MEDIUM, out color);
                toolBarMedium = ColorTranslator.FromWin32((int)color);
                return toolBarMedium;
            }
        }

        /// <summary>
        /// Gets the dark VIntegrated shell color used for toolbars and commandbars (such as the Task List toolbar)
        /// </summary>
        public Color VSDark
        {
            get
            {
                uint color;
                System.Drawing.Color toolBarDark;
                int result = VisualStudioServices.VsUIShell.GetVSSysColor(VSSYSCOLOR.VSCOLOR_DARK, out color);
                toolBarDark = ColorTranslator.FromWin32((int)color);
                return toolBarDark;
            }
        }

        /// <summary>
        /// Gets the light caption VIntegrated shell color
        /// </summary>
        public Color VSLightCaption
        {
            get
            {
                uint color;
                System.Drawing.Color TabBorder;
                int result = VisualStudioServices.VsUIShell.GetVSSysColor(VSSYSCOLOR.VSCOLOR_LIGHTCAPTION, out color);
                TabBorder = ColorTranslator.FromWin32((int)color);
                return TabBorder;
            }
        }

        /// <summary>
        /// Created on first use and loaded with the current theme's colors. Until then ReloadColors
        /// does nothing.
        /// </summary>
        public SyntaxHighlighting SyntaxHighlighting
        {
            get
            {
                if (_SyntaxHighlighting == null)
                {
                    _SyntaxHighlighting = new SyntaxHighlighting();
                    _SyntaxHighlighting.ReloadColors(ActiveThemeName);
                }
                return _SyntaxHighlighting;
            }
        }
        /// <summary>
        /// Returns the name of the current Visual Studio color theme.
        /// </summary>
        public string ActiveThemeName
        {
            get
            {
                // When the engine is not available this returns an empty string instead of
                // throwing.
                if (Engine == null)
                    return string.Empty;
                return Engine.ActiveThemeName;
            }
        }

        /// <summary>
        /// Same demand-on-first-use and set-once pattern as the code-style engine, demanded under
        /// the name "ColorSchemes".
        /// </summary>
        internal static IColorSchemesEngine Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService("ColorSchemes");
                    if ((result & DemandResult.Failed) == DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand ColorsAndThemesEngine has failed.");
                }
                return _Engine;
            }
            set
            {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("ColorsAndThemesEngine is already set.");
                _Engine = value;
            }
        }

        internal void InvalidateColorSettings()
        {
            if (Engine != null)
                Engine.InvalidateColorSettings(ColorSettingGroups);
        }

        public void Save(ColorSetting setting)
        {
            if (Engine != null)
                Engine.Save(setting);
        }
        public void Save(ColorSettingGroup group)
        {
            if (Engine != null)
                Engine.Save(group);
        }
        public ColorSetting GetColorSetting(string group, string name)
        {
            // A null or empty group or name yields null without any lookup.
            if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(name))
                return null;
            ColorSettingGroup g = GetColorSettingGroup(group);
            if (g == null)
                return null;
            // What an unknown item name returns depends on the Items indexer.
            return g.Items[name];
        }
        public ColorSettingGroup GetColorSettingGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            ColorSettingGroup[] l = this.ColorSettingGroups;
            if (l == null)
                return null;
            foreach (ColorSettingGroup g in l)
                if (string.Compare(g.Name, name, true) == 0)
                    return g;
            return null;
        }
        public ColorSettingGroup[] ColorSettingGroups
        {
            get
            {
                // Builds a new array on each call from the plug-in extensions registered under
                // "Color"; CopyTo requires every extension to be a ColorSettingGroup.
                PlugInExtension[] c = CodeRush.PlugInExtensions[STR_ServiceName];
                ColorSettingGroup[] a = new ColorSettingGroup[c.Length];
                c.CopyTo(a, 0);
                return a;
            }
        }
        public bool HasColorSetting(string group, string name)
        {
            return GetColorSetting(group, name) != null;
        }

        private void ehVSThemeChanged(EventArgs e)
        {
            ReloadColors();
        }
    }
}
