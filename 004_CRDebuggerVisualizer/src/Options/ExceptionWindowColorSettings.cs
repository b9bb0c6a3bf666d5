/*
 * Supplies the colors for the exception window options page: six named defaults, the page that
 * previews them, and how their defaults are read from that page's storage. The constructor binds
 * the group to the page name and fills it at once.
 */
using DevExpress.CodeRush.Core;
using System.Drawing;

namespace CR_DebuggerVisualizer.Options
{
    internal class ExceptionWindowColorSettings : ColorSettingGroup
    {
        public ExceptionWindowColorSettings() : base(OptExceptionWindow.GetPageName())
        {
            Initialize();
        }

        private void Initialize()
        {
            Items.AddRange(new[]{   new ColorSettingWithXmlDefaults("Message", "Exception.Message", Color.Red, "Plain Text", false),
                                    new ColorSettingWithXmlDefaults("Type", "Exception.Type", Color.FromArgb(41, 145, 41), "User Types", false),
                                    new ColorSettingWithXmlDefaults("Source", "Exception.Source", Color.FromArgb(78, 118, 238), "Plain Text", false),
                                    new ColorSettingWithXmlDefaults("HResult", "Exception.HResult", Color.Black, "Plain Text", true),
                                    new ColorSettingWithXmlDefaults("Inner exception", "Exception.Inner exception", Color.Blue, "urlformat", false),
                                    new ColorSettingWithXmlDefaults("Text", "Exception.Text", Color.Black, "Plain Text", true)});
        }

        protected override IColorSamplePreviewProvider GetPreviewProvider(ColorSetting setting)
        {
            // The result is null until CodeRush is initialized and the integrated options dialog
            // exists. The as-cast also gives null when the prepared page is not a preview
            // provider.
            if (!CodeRush.Initialized || CodeRush.Options.IntegratedOptionsDialog == null)
                return null;

            return CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptExceptionWindow)) as IColorSamplePreviewProvider;
        }

        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            using (var storage = new DecoupledStorage(typeof(OptExceptionWindow)))
            {
                // The explicit cast in foreach relies on Initialize adding only
                // ColorSettingWithXmlDefaults items. The storage is disposed only after every item
                // has collected its defaults.
                foreach (ColorSettingWithXmlDefaults setting in this)
                    setting.CollectDefaults(storage, ea);
            }
        }
    }
}
