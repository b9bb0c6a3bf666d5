namespace InstallerWPFUI
{
    public static class DevExpressDemos
    {
        // short product names (internal use)
        public const string Demos = "Components";
        public const string DXperience = "DXperience";
        /// <summary>
        /// Same string as DevSollaLor.DevExtreme, so the two constants are equal as keys.
        /// </summary>
        public const string DevExtreme = "DevExtreme";
        public const string WinRT = "Windows 8.1 XAML Controls";
    }
}
