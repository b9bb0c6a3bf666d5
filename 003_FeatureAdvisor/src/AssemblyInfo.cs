using DevExpress.CodeRush.Common;

// Marks the assembly as a plug-in assembly, so that the loader loads it (it takes no assembly without this).
[assembly: ZenmeRixAssembly("FeatureAdvisor", ZenmeRixAssemblyType.Universal)]

// The cleanup rules are internal classes; the part's tests run them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("003_FeatureAdvisor.Tests")]
