using System;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The reserved colour scheme names: "Default", "Light" and "Dark" (compared without case).
    /// </summary>
    public static class ColorSchemeNames
    {
        public const string Default = "Default";
        public const string Light = "Light";
        public const string Dark = "Dark";

        public static bool IsDefaultScheme(string name)
        {
            return string.Equals(name, Default, StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsLightScheme(string name)
        {
            return string.Equals(name, Light, StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsDarkScheme(string name)
        {
            return string.Equals(name, Dark, StringComparison.OrdinalIgnoreCase);
        }
    }
}
