// Namespaces that the view models of 031 import and take no type from (as ImportedNamespaces.cs).
namespace DevExpress.CodeRush.Decompiler.Filtering { }
namespace DevExpress.CodeAnalysis.Host.Mef { }
namespace DevExpress.CodeAnalysis.CSharp.UI.FlowLayoutInformation { }
namespace DevExpress.CodeAnalysis.CSharp.UI.Classification { }
namespace DevExpress.CodeAnalysis.CSharp.UI.CodeView { }
namespace DevExpress.CodeAnalysis.UI.CodeView.LinkProviders.References { }
namespace DevExpress.CodeAnalysis.UI.CodeView.LinkProviders.Navigation { }
