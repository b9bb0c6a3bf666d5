/*
 * Lazily loads the `SmartTagOptions` from an imported storage service under the "Neutral" key. It
 * keeps the cached copy current through the `OptionsChanged` event and writes it back in
 * `SaveOptions`. `SmartTagOptions` declares the three persisted settings and their defaults.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.Options;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Options {
    [Export(typeof(IOptionsContainer))]
    public class DefaultOptionsContainer : IOptionsContainer {
        SmartTagOptions options = null;
        [Import]
        public IOptionsStorageService OptionsService { get; set; }
        void InitOptions() {
            // The early return also keeps the `OptionsChanged` handler from being attached again
            // once options are loaded.
            if(options != null) return;
            // Without the service, the error is logged and options stay null, so `Options` returns
            // null and the next read retries.
            if(OptionsService == null) {
                Log.SendErrorWithStackTrace("Options service is null.");
                return;
            }
            OptionsService.OptionsChanged += ehOptionsChanged;
            options = OptionsService.GetOptions<SmartTagOptions>("Neutral");
        }
        void ehOptionsChanged(object sender, OptionsChangedEventArgs args) {
            // Change notices that carry no `SmartTagOptions` leave the cached copy as it is.
            if(!args.Contains<SmartTagOptions>()) return;
            options = args.Get<SmartTagOptions>();
        }
        public void SaveOptions() {
            OptionsService.SaveOptions(options, "Neutral");
        }
        public SmartTagOptions Options {
            get {
                if(options != null) return options;
                InitOptions();
                return options;
            }
        }
    }
    [OptionsContainer("Editor", "SmartTag", ContainerType.Page)]
    public class SmartTagOptions : OptionsContainer {
        public const string CategoryName = "Editor";
        public const string PageName = "SmartTag";
        /// <summary>
        /// Each setting is stored through `GetProperty`/`SetProperty`, keyed by the property
        /// expression. Under "Neutral", the defaults are 3000 for `TapDelay` and -1.0 for both
        /// user-defined sizes.
        /// </summary>
        [Option]
        [OptionDefaultValue(3000, "Neutral")]
        public int TapDelay {
            get { return GetProperty<int>(() => TapDelay); }
            set { SetProperty<int>(() => TapDelay, value); }
        }
        [Option]
        [OptionDefaultValue(-1.0, "Neutral")]
        public double UserDefinedWidth {
            get { return GetProperty<double>(() => UserDefinedWidth); }
            set { SetProperty<double>(() => UserDefinedWidth, value); }
        }
        [Option]
        [OptionDefaultValue(-1.0, "Neutral")]
        public double UserDefinedHeight {
            get { return GetProperty<double>(() => UserDefinedHeight); }
            set { SetProperty<double>(() => UserDefinedHeight, value); }
        }
    }
}
