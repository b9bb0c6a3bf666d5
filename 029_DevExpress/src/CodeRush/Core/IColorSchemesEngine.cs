/*
 * Defines the color scheme engine, which saves single settings or groups, invalidates groups and
 * names the active scheme and theme.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
    public interface IColorSchemesEngine {
        void InvalidateColorSettings(IEnumerable<ColorSettingGroup> groups);
        void Save(ColorSetting setting);
        void Save(ColorSettingGroup group);
        string ActiveScheme { get; }
        string ActiveThemeName { get; }
    }
}
