using System.Runtime.CompilerServices;

// 076's GDI text view overrides and raises the view's and the event hub's internal members.
[assembly: InternalsVisibleTo("DevExpressZenmeRixGdi")]
// So do the WPF text view (089) and the editor's MEF components (080): they create the core's event
// arguments and text-view objects through their internal constructors and setters.
[assembly: InternalsVisibleTo("DevExpress.ZenmeRix.Wpf")]
[assembly: InternalsVisibleTo("DevExpress.ZenmeRix.MefComponents")]
// 040's target picker, built in 050 beside the code preview windows it shows, fills and clears the
// target-selected arguments it raises.
[assembly: InternalsVisibleTo("DevExpress.CodeRush.UserControls")]
