using System.Runtime.CompilerServices;

// The loader (078) registers the tool windows, raises the core's load events and points raw-loaded
// plug-ins at their folder through the core's internal members.
[assembly: InternalsVisibleTo("DevExpressZenmeRixLoader")]
