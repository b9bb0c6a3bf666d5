/*
 * Immutable event data naming the newly active theme by both its display name and its GUID, both
 * fixed at construction.
 */
using System;

namespace DevExpress.CodeRush.VisualStudio {
    public class ThemeChangedEventArgs : EventArgs {
        public ThemeChangedEventArgs(string currentThemeName, Guid currentThemeGuid) {
            this.CurrentThemeName = currentThemeName;
            this.CurrentThemeGuid = currentThemeGuid;
        }

        public string CurrentThemeName { get; private set; }
        public Guid CurrentThemeGuid { get; private set; }
    }
}
