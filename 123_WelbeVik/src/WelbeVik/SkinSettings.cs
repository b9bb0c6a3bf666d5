/*
 * Holds the skin options and persists them in the CodeRush "OptionsDialog" storage, all under the
 * "Global" section. The constructor starts from defaults: skins off, the Caramel skin, follow the
 * VS theme, and no bonus skins. Read overwrites each property from storage, passing the same
 * defaults as fallbacks, with IconsSet.Default for the icon set, and Write saves all five back.
 * The static getters give SkinHelper the fixed skin names it uses when following the VS theme.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace WelbeVik {
    public class SkinSettings {
        const string STR_Global = "Global";
        const string STR_EnableSkins = "EnableSkins";
        const string STR_SkinName = "SkinName";
        const string STR_DefaultSkin = "Caramel";
        const string STR_AdjustToVSTheme = "AdjustToVSTheme";
        const string STR_IconsSet = "IconsSet";
        const string STR_EnableBonusSkins = "EnableBonusSkins";

        /// <summary>
        /// SkinHelper passes these names straight to SetSkinStyle, so they have to match the names
        /// of registered skins.
        /// </summary>
        const string STR_MetroLightStyleName = "Visual Studio 2013 Light";
        const string STR_MetroBlueStyleName = "Visual Studio 2013 Blue";
        const string STR_MetroDarkStyleName = "Visual Studio 2013 Dark";
        const string STR_VS2010StyleName = "VS2010";



        const bool BOOL_DefaultSkinEnabled = false;
        const bool BOOL_DefaultIsModal = true;
        const bool BOOL_DefaultAdjustToVSTheme = true;
        const bool BOOL_DefaultEnableBonusSkins = false;

        public SkinSettings() {
            ResetToDefaults();
        }

        /// <summary>
        /// IconsSet is not assigned here, so it keeps whatever value it already had until Read sets
        /// it.
        /// </summary>
        public void ResetToDefaults() {
            EnableSkin = BOOL_DefaultSkinEnabled;
            SkinName = STR_DefaultSkin;
            AdjustToVSTheme = BOOL_DefaultAdjustToVSTheme;
            EnableBonusSkins = BOOL_DefaultEnableBonusSkins;
        }
        public static DecoupledStorage CreateOptionsStorage() {
            return CodeRush.Options.GetStorage("OptionsDialog");
        }
        public void Read() {
            // Each Read or Write opens its own storage and disposes it when the using block ends.
            using (DecoupledStorage storage = CreateOptionsStorage()) {
                EnableSkin = storage.ReadBoolean(STR_Global, STR_EnableSkins, BOOL_DefaultSkinEnabled);
                SkinName = storage.ReadString(STR_Global, STR_SkinName, STR_DefaultSkin);
                AdjustToVSTheme = storage.ReadBoolean(STR_Global, STR_AdjustToVSTheme, BOOL_DefaultAdjustToVSTheme);
                IconsSet = storage.ReadEnum<IconsSet>(STR_Global, STR_IconsSet, IconsSet.Default);
                EnableBonusSkins = storage.ReadBoolean(STR_Global, STR_EnableBonusSkins, BOOL_DefaultEnableBonusSkins);
            }
        }

        public void Write() {
            using (DecoupledStorage storage = CreateOptionsStorage()) {
                storage.WriteBoolean(STR_Global, STR_EnableSkins, EnableSkin);
                storage.WriteString(STR_Global, STR_SkinName, SkinName);
                storage.WriteBoolean(STR_Global, STR_AdjustToVSTheme, AdjustToVSTheme);
                storage.WriteEnum(STR_Global, STR_IconsSet, IconsSet);
                storage.WriteBoolean(STR_Global, STR_EnableBonusSkins, EnableBonusSkins);
            }
        }

        public static string GetBlueThemeSkinName() { return STR_MetroBlueStyleName; }
        public static string GetLightThemeSkinName() { return STR_MetroLightStyleName; }
        public static string GetDarkThemeSkinName() { return STR_MetroDarkStyleName; }
        public static string GetVS2010Theme() { return STR_VS2010StyleName; }

        public bool EnableSkin { get; set; }
        public string SkinName { get; set; }
        public bool AdjustToVSTheme { get; set; }
        public bool EnableBonusSkins { get; set; }
        public IconsSet IconsSet { get; set; }
    }
}
