using System.Runtime.CompilerServices;

// The WPF text views (089) and the editor's MEF components (080) create the core's event arguments
// and text-view objects through their internal constructors and setters.
[assembly: InternalsVisibleTo("DevExpress.ZenmeRix.Wpf")]
[assembly: InternalsVisibleTo("DevExpress.ZenmeRix.MefComponents")]
