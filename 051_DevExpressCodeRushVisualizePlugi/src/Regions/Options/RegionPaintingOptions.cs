/*
 * Persisted settings for region painting, with an options page that edits them and an exported
 * provider that hands that page's type to the host. Every color is stored twice, once for the
 * light theme and once for the dark theme. A second set of unprefixed properties reads and writes
 * whichever of the pair matches the current theme, checked through UIThemeHolder at each call. The
 * Enabled flag doubles as the quick on/off switch through IQuickOptionDisable. The container and
 * the page are tied together by sharing CategoryName.
 */
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;
using System.ComponentModel.Composition;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.Regions.Options
{
    /// <summary>
    /// The same CategoryName constant appears in the page's registration attribute below, which
    /// links this container to that page; the export lets it be found as an IQuickOptionDisable.
    /// </summary>
    [OptionsContainer(CategoryName, "Region Painting", ContainerType.PlugIn)]
    [Export(typeof(IQuickOptionDisable))]
    sealed class RegionPaintingOptions : OptionsContainer, IQuickOptionDisable
    {
        /// <summary>
        /// Used by both this container's attribute and RegionPaintingOptionsPage's registration, so
        /// changing it moves both together.
        /// </summary>
        internal const string CategoryName = @"Editor\Region Painting";
        internal const string PageName = "Region Painting";

        /// <summary>
        /// Returned through IQuickOptionDisable.OptionName as the label of the quick toggle.
        /// </summary>
        const string OptionName = "Region Painting";
        /// <summary>
        /// Defaults to false, so painting stays off until turned on; the quick toggle reads and
        /// writes this same flag.
        /// </summary>
        [Option]
        [OptionDefaultValue(false)]
        public bool Enabled
        {
            // The lambda names the property whose stored value is read; every option below uses
            // the same GetProperty and SetProperty pairing.
            get { return GetProperty<bool>(() => Enabled); }
            set { SetProperty(() => Enabled, value); }
        }

        [Option]
        [OptionDefaultValue(true)]
        public bool ShowArrows
        {
            get { return GetProperty<bool>(() => ShowArrows); }
            set { SetProperty(() => ShowArrows, value); }
        }

        [Option]
        [OptionDefaultValue(RegionPaintingType.Roslyn)]
        public RegionPaintingType RegionPaintingType
        {
            get { return GetProperty<RegionPaintingType>(() => RegionPaintingType); }
            set { SetProperty(() => RegionPaintingType, value); }
        }

        /// <summary>
        /// The default is written as an eight-digit ARGB hex string rather than a Color because
        /// attribute arguments must be compile-time constants, which a Color struct cannot be.
        /// </summary>
        [Option]
        [OptionDefaultValue("FF4F48C8")]
        public Color LightCollapsedRegionsTextColor
        {
            get { return GetProperty<Color>(() => LightCollapsedRegionsTextColor); }
            set { SetProperty(() => LightCollapsedRegionsTextColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFFCFCFE")]
        public Color LightCollapsedRegionsFillColor
        {
            get { return GetProperty<Color>(() => LightCollapsedRegionsFillColor); }
            set { SetProperty(() => LightCollapsedRegionsFillColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFE3E4FD")]
        public Color LightCollapsedRegionsLineColor
        {
            get { return GetProperty<Color>(() => LightCollapsedRegionsLineColor); }
            set { SetProperty(() => LightCollapsedRegionsLineColor, value); }
        }

        [Option]
        [OptionDefaultValue("FF334E9E")]
        public Color LightExpandedRegionsTextColor
        {
            get { return GetProperty<Color>(() => LightExpandedRegionsTextColor); }
            set { SetProperty(() => LightExpandedRegionsTextColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFD2DCFA")]
        public Color LightExpandedRegionsLineColor
        {
            get { return GetProperty<Color>(() => LightExpandedRegionsLineColor); }
            set { SetProperty(() => LightExpandedRegionsLineColor, value); }
        }

        [Option]
        [OptionDefaultValue("FF1546D7")]
        public Color LightArrowColor
        {
            get { return GetProperty<Color>(() => LightArrowColor); }
            set { SetProperty(() => LightArrowColor, value); }
        }

        /// <summary>
        /// The dark set mirrors the light set one for one; each theme-dependent property below
        /// picks one member from each pair.
        /// </summary>
        [Option]
        [OptionDefaultValue("FFD2DCFA")]
        public Color DarkCollapsedRegionsTextColor
        {
            get { return GetProperty<Color>(() => DarkCollapsedRegionsTextColor); }
            set { SetProperty(() => DarkCollapsedRegionsTextColor, value); }
        }

        [Option]
        [OptionDefaultValue("FF213369")]
        public Color DarkCollapsedRegionsFillColor
        {
            get { return GetProperty<Color>(() => DarkCollapsedRegionsFillColor); }
            set { SetProperty(() => DarkCollapsedRegionsFillColor, value); }
        }

        [Option]
        [OptionDefaultValue("FF1546D7")]
        public Color DarkCollapsedRegionsLineColor
        {
            get { return GetProperty<Color>(() => DarkCollapsedRegionsLineColor); }
            set { SetProperty(() => DarkCollapsedRegionsLineColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFD2DCFA")]
        public Color DarkExpandedRegionsTextColor
        {
            get { return GetProperty<Color>(() => DarkExpandedRegionsTextColor); }
            set { SetProperty(() => DarkExpandedRegionsTextColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFD2DCFA")]
        public Color DarkExpandedRegionsLineColor
        {
            get { return GetProperty<Color>(() => DarkExpandedRegionsLineColor); }
            set { SetProperty(() => DarkExpandedRegionsLineColor, value); }
        }

        [Option]
        [OptionDefaultValue("FFA6BAF6")]
        public Color DarkArrowColor
        {
            get { return GetProperty<Color>(() => DarkArrowColor); }
            set { SetProperty(() => DarkArrowColor, value); }
        }

        /// <summary>
        /// The getter chooses the dark or light stored value from the theme at the moment of the
        /// call and caches nothing, so after a theme switch the same property returns the other
        /// color.
        /// </summary>
        public Color CollapsedRegionsTextColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkCollapsedRegionsTextColor : LightCollapsedRegionsTextColor; }
            set
            {
                // Only the current theme's stored color is written. For example, under a dark
                // theme, setting this changes DarkCollapsedRegionsTextColor and leaves
                // LightCollapsedRegionsTextColor as it was.
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkCollapsedRegionsTextColor, value);
                else
                    SetProperty(() => LightCollapsedRegionsTextColor, value);
                // This notification carries the combined property's name, which differs from the
                // Dark or Light name just written by SetProperty.
                OnPropertyChanged("CollapsedRegionsTextColor", false);
            }
        }

        /// <summary>
        /// Same theme-dependent pattern as CollapsedRegionsTextColor, applied to the fill color
        /// pair.
        /// </summary>
        public Color CollapsedRegionsFillColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkCollapsedRegionsFillColor : LightCollapsedRegionsFillColor; }
            set
            {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkCollapsedRegionsFillColor, value);
                else
                    SetProperty(() => LightCollapsedRegionsFillColor, value);
                OnPropertyChanged("CollapsedRegionsFillColor", false);
            }
        }
        /// <summary>
        /// Same pattern, applied to the collapsed line color pair.
        /// </summary>
        public Color CollapsedRegionsLineColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkCollapsedRegionsLineColor : LightCollapsedRegionsLineColor; }
            set
            {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkCollapsedRegionsLineColor, value);
                else
                    SetProperty(() => LightCollapsedRegionsLineColor, value);
                OnPropertyChanged("CollapsedRegionsLineColor", false);
            }
        }
        /// <summary>
        /// Same pattern for expanded regions' text color; there is no expanded fill pair.
        /// </summary>
        public Color ExpandedRegionsTextColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkExpandedRegionsTextColor : LightExpandedRegionsTextColor; }
            set
            {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkExpandedRegionsTextColor, value);
                else
                    SetProperty(() => LightExpandedRegionsTextColor, value);
                OnPropertyChanged("ExpandedRegionsTextColor", false);
            }
        }
        /// <summary>
        /// Same pattern, applied to the expanded line color pair.
        /// </summary>
        public Color ExpandedRegionsLineColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkExpandedRegionsLineColor : LightExpandedRegionsLineColor; }
            set
            {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkExpandedRegionsLineColor, value);
                else
                    SetProperty(() => LightExpandedRegionsLineColor, value);
                OnPropertyChanged("ExpandedRegionsLineColor", false);
            }
        }
        /// <summary>
        /// Same pattern, applied to the arrow color pair.
        /// </summary>
        public Color ArrowColor
        {
            get { return UIThemeHolder.Instance.IsDarkTheme ? DarkArrowColor : LightArrowColor; }
            set
            {
                if (UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty(() => DarkArrowColor, value);
                else
                    SetProperty(() => LightArrowColor, value);
                OnPropertyChanged("ArrowColor", false);
            }
        }

        string IQuickOptionDisable.OptionName => OptionName;

        /// <summary>
        /// The quick-toggle state is simply the Enabled option, so the toggle and the options page
        /// always agree.
        /// </summary>
        bool IQuickOptionDisable.Status => Enabled;

        /// <summary>
        /// Goes through the Enabled setter so the new value is stored like any other option, then
        /// returns this container so the caller receives the instance that changed.
        /// </summary>
        OptionsContainer IQuickOptionDisable.ChangeStatus(bool newStatus)
        {
            Enabled = newStatus;
            return this;
        }
    }

    [Foundation.Options.RegisterOptionsPage(RegionPaintingOptions.CategoryName, RegionPaintingOptions.PageName)]
    [LanguageSupport("All Languages")]
    sealed partial class RegionPaintingOptionsPage : OptionsPage
    {
        /// <summary>
        /// The Description and Uri properties are assigned before the XAML is loaded.
        /// </summary>
        public RegionPaintingOptionsPage()
        {
            Description = "Region Painting feature adds custom visual representation of the #region directive. It reduces visual noise and makes the code look clearer.";
            Uri = new System.Uri("https://docs.example/regionpaint");
            InitializeComponent();
            // Setting the page as its own DataContext makes the XAML bindings resolve against the
            // page's members.
            DataContext = this;
        }

        /// <summary>
        /// Supplies the RegionPaintingOptions container that backs this page through the base
        /// generic loader.
        /// </summary>
        protected override OptionsContainer LoadOptions()
        {
            return base.LoadOptions<RegionPaintingOptions>();
        }
    }

    /// <summary>
    /// Exported so the host can find it as an IOptionsPageTypeProvider and learn which page types
    /// to register.
    /// </summary>
    [Export(typeof(Foundation.Options.IOptionsPageTypeProvider))]
    public class RegionPaintingOptionsProvider : Foundation.Options.IOptionsPageTypeProvider
    {
        public OptionsPageType[] GetOptionPageTypes()
        {
            // Returns the page type built by OptionsPageType.FromTypes from the single
            // RegionPaintingOptionsPage type.
            return OptionsPageType.FromTypes(typeof(RegionPaintingOptionsPage));
        }
    }

}
