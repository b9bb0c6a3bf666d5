/*
 * Supplies the language-neutral IntelliRushOptions through MEF. The options are loaded lazily on
 * first access to Options. After that, the cache is kept current by replacing it whenever the
 * options service reports changed IntelliRush options.
 */
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace DevExpress.IntelliRush.Options
{
    /// <summary>
    /// Defines a default implementation of the IIntelliRushOptionsContainer.
    /// Configures the add-on using settings of the CodeRush Options page.
    /// </summary>
    [Export(typeof(IIntelliRushOptionsContainer))]
    public class DefaultIntelliRushOptionsContainer : IIntelliRushOptionsContainer
    {
        private IntelliRushOptions options = null;

        [Import]
        public IOptionsStorageService OptionsService { get; set; }

        private void InitOptions()
        {
            // Makes initialization a no-op once options are loaded, so the change handler is
            // subscribed only once.
            if (options != null)
                return;
            if (OptionsService == null)
            {
                // Without the imported service, the error is logged and options stays null. Every
                // later read of Options tries again.
                Log.SendErrorWithStackTrace("Options service is null.");
                return;
            }
            OptionsService.OptionsChanged += ehOptionsChanged;
            options = OptionsService.GetOptions<IntelliRushOptions>(CRCOptionLanguages.Neutral);
        }

        private void ehOptionsChanged(object sender, OptionsChangedEventArgs args)
        {
            if (!args.Contains<IntelliRushOptions>())
                return;
            // The event carries a new instance, which replaces the cached one. Other option types
            // in the same event are ignored.
            options = args.Get<IntelliRushOptions>();
        }

        public void SaveOptions()
        {
            // Saves whatever instance is cached. The field is filled only after Options has been
            // read at least once.
            OptionsService.SaveOptions(options, CRCOptionLanguages.Neutral);
        }

        public IntelliRushOptions Options
        {
            get
            {
                if (options != null)
                    return options;
                InitOptions();
                return options;
            }
        }
    }
}
