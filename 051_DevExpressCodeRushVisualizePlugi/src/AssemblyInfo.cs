using System.Runtime.CompilerServices;

// The part's colour service and providers are internal: its tests compose them by type.
[assembly: InternalsVisibleTo("051_DevExpressCodeRushVisualizePlugi.Tests")]
