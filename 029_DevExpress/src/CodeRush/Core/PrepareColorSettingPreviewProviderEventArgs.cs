using System;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Asks a ColorSettingGroup's handler for the control provider that previews a setting on the
    /// options page; the handler sets Provider, which stays null when none is given.
    /// </summary>
    public class PrepareColorSettingPreviewProviderEventArgs : EventArgs
    {
        readonly ColorSetting _Setting;
        IColorSamplePreviewProvider _Provider;

        public PrepareColorSettingPreviewProviderEventArgs(ColorSetting setting)
        {
            _Setting = setting;
        }

        public ColorSetting Setting { get { return _Setting; } }
        public IColorSamplePreviewProvider Provider
        {
            get { return _Provider; }
            set { _Provider = value; }
        }
    }
}
