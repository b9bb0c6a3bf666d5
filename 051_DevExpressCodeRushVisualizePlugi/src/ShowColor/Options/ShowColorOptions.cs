using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.Options {
    /// <summary>
    /// Whether the colours found in code are shown (a bar under each colour reference); on unless the user turns it off.
    /// </summary>
    [OptionsContainer(CategoryName, PageName, ContainerType.PlugIn)]
    sealed class ShowColorOptions : OptionsContainer {
        internal const string CategoryName = @"Editor\Show Color";
        internal const string PageName = "Show Color";

        [Option]
        [OptionDefaultValue(true)]
        public bool Enabled {
            get { return GetProperty<bool>(() => Enabled); }
            set { SetProperty(() => Enabled, value); }
        }
    }
}
