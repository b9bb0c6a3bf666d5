/*
 * Holds four on/off settings for the Code Actions menu, stored in an options container under the
 * Editor\Refactoring category. Each property reads and writes its value through GetProperty and
 * SetProperty, keyed by a lambda that names the property itself. The neutral preset turns every
 * setting on except DeleteVisualStudioRename.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    [OptionsContainer("Editor\\Refactoring", "Code Actions Menu", ContainerType.CodeRushForRoslyn)]
    public class LightBulbMenuOptions : OptionsContainer {
        /// <summary>
        /// The options page registers under these constants, while the attribute on this class
        /// spells out the same strings as literals.
        /// </summary>
        public const string CategoryName = "Editor\\Refactoring";
        public const string PageName = "Code Actions Menu";

        [Option, OptionDefaultValue(true, OptionsPresetNames.Neutral)]
        public bool Enabled {
            get { return GetProperty<bool>(() => Enabled); }
            set { SetProperty<bool>(() => Enabled, value); }
        }
        [Option, OptionDefaultValue(true, OptionsPresetNames.Neutral)]
        public bool DeleteConflictingMenuItems {
            get { return GetProperty<bool>(() => DeleteConflictingMenuItems); }
            set { SetProperty<bool>(() => DeleteConflictingMenuItems, value); }
        }
        /// <summary>
        /// This is the only setting whose neutral default is false.
        /// </summary>
        [Option, OptionDefaultValue(false, OptionsPresetNames.Neutral)]
        public bool DeleteVisualStudioRename {
            get { return GetProperty<bool>(() => DeleteVisualStudioRename); }
            set { SetProperty<bool>(() => DeleteVisualStudioRename, value); }
        }
        [Option, OptionDefaultValue(true, OptionsPresetNames.Neutral)]
        public bool SortCodeRushMenuItem {
            get { return GetProperty<bool>(() => SortCodeRushMenuItem); }
            set { SetProperty<bool>(() => SortCodeRushMenuItem, value); }
        }
    }
}
