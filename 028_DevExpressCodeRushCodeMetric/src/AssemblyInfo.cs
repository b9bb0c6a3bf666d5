using System.Windows;

// CodeMetricIconVisual's look (DefaultStyleKey) is in this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
