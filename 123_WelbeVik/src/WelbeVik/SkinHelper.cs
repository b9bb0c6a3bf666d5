/*
 * Chooses and applies the application-wide skin from stored SkinSettings. ApplySkin() marshals to
 * the UI thread, where ApplyOrResetSkin reads the settings and registers bonus skins if asked. It
 * then either applies a skin or restores the unskinned OfficeXP look. The skin name comes from the
 * settings unless it should follow the Visual Studio theme, and bonus skin registration succeeds
 * at most once per process.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Messages;
using DevExpress.ZenmeRix.Controls.LookAndFeel;
using DevExpress.ZenmeRix.Controls.Skins;
using DevExpress.ZenmeRix.Controls.UserSkins;
using DevExpress.ZenmeRix.Controls.XtraBars;

using DevExpress.ZenmeRix.Threading;

namespace WelbeVik {
    public sealed class SkinHelper {
        static bool _BonusSkinsRegistered;
        static string GetSkinName(SkinSettings settings) {
            string result = settings.SkinName;
            // Following the VS theme needs VS 2012 or later. VS 2013 and later map the Dark, Blue
            // and Light theme names to matching skins, and any other theme name keeps
            // settings.SkinName. VS 2012 always gets the VS2010 skin.
            if (settings.AdjustToVSTheme && CanAdjustToVSTheme()) {
                if (VSSupportsDarkLightThemes()) {
                    switch (CodeRush.VSSettings.GetCurrentVSThemeName()) {
                        case "Dark":
                            result = SkinSettings.GetDarkThemeSkinName();
                            break;
                        case "Blue":
                            result = SkinSettings.GetBlueThemeSkinName();
                            break;
                        case "Light":
                            result = SkinSettings.GetLightThemeSkinName();
                            break;
                    }
                }
                else
                    result = SkinSettings.GetVS2010Theme();
            }
            return result;
        }

        public static bool NeedToApplySkin(SkinSettings settings) {
            if (settings.EnableSkin)
                return true;

            // A skin is still applied while EnableSkin is false if it should follow the VS theme.
            // For example, EnableSkin false and AdjustToVSTheme true on VS 2013 with the Dark
            // theme gives the dark skin.
            return (settings.AdjustToVSTheme && CanAdjustToVSTheme());
        }

        public static void ApplySkin(SkinSettings settings) {
            if (settings == null)
                return;

            string skinName = GetSkinName(settings);
            SkinManager.EnableFormSkins();
            BarAndDockingController.Default.LookAndFeel.UseDefaultLookAndFeel = true;
            BarAndDockingController.Default.PaintStyleName = "Skin";
            UserLookAndFeel.Default.SetSkinStyle(skinName);
        }

        public static bool VSSupportsDarkLightThemes() {
            return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2013);
        }
        public static bool CanAdjustToVSTheme() {
            return CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2012);
        }

        public static void RegisterBonusSkins() {
            try {
                // The flag is set only after Register returns, so if it throws, the exception is
                // logged and a later call tries again.
                if (!_BonusSkinsRegistered) {
                    BonusSkins.Register();
                    _BonusSkinsRegistered = true;
                }
            }
            catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        public static void ResetSkin() {
            SkinManager.DisableFormSkins();
            UserLookAndFeel.Default.Reset();
            BarAndDockingController.Default.LookAndFeel.UseDefaultLookAndFeel = false;
            BarAndDockingController.Default.PaintStyleName = "OfficeXP";
        }

        public static void ApplyOrResetSkin() {
            SkinSettings settings = new SkinSettings();
            settings.Read();
            if (settings.EnableSkin && settings.EnableBonusSkins)
                RegisterBonusSkins();

            if (NeedToApplySkin(settings))
                ApplySkin(settings);
            else
                ResetSkin();
        }

        public static void ApplySkin() {
            // Send runs the work synchronously on the UI thread, so the caller waits until the
            // skin is applied or reset.
            SynchronizationManager.UIThreadContext.Send(d => ApplyOrResetSkin(), null);
        }

        public static bool BonusSkinsRegistered { get { return _BonusSkinsRegistered; } }
    }
}
