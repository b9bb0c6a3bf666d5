using System.Runtime.CompilerServices;

// The debugger's values (DebugProperty and its evaluation result) are internal: 030's test reads the values it gives
// through them.
[assembly: InternalsVisibleTo("030_DebugVisualizer.Tests")]
