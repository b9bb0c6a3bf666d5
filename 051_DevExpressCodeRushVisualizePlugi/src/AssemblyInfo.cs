using System.Runtime.CompilerServices;

// The part's colour service and providers are internal: its tests compose them by type.
[assembly: InternalsVisibleTo("051_DevExpressCodeRushVisualizePlugi.Tests")]

// The member icon's look (Themes/Generic.xaml) is in this assembly.
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]
