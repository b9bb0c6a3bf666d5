// The tests (tests/030_DebugVisualizer.Tests) build the debugger's context over its caches the way the engine does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("030_DebugVisualizer.Tests")]
