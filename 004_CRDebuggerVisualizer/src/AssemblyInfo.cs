using DevExpress.CodeRush.Common;

// Marks the assembly as a plug-in assembly, so that the loader loads it (it takes no assembly without this).
[assembly: ZenmeRixAssembly("CR_DebuggerVisualizer", ZenmeRixAssemblyType.Universal)]

// The tests reach the visualizer's own classes (the debugger context, its processors and expression trees).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("004_CRDebuggerVisualizer.Tests")]
