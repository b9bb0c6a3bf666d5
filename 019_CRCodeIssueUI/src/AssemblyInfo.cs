using DevExpress.CodeRush.Common;

// Marks the assembly as a plug-in assembly, so that the loader loads it (it takes no assembly without this).
[assembly: ZenmeRixAssembly("CR_CodeIssueUI", ZenmeRixAssemblyType.Universal)]
