using System.Runtime.CompilerServices;

// 076's GDI text view overrides and raises the view's and the event hub's internal members.
[assembly: InternalsVisibleTo("DevExpressZenmeRixGdi")]
