// Namespaces that files of 031 import but whose types (if any) are used by no file in the build:
// declared here so that the using directives compile (see the README, "Decompiler (031)").
namespace DevExpress.CodeRush.Decompiler.Language { }
namespace DevExpress.CodeRush.Metadata.Blob { }
namespace DevExpress.CodeAnalysis.CSharp.Symbols { }
namespace DevExpress.CodeRush.Core { }
namespace DevExpress.CodeRush.Wpf.ViewModel { }
namespace DevExpress.CodeRush.Helpers { }
namespace DevExpress.CodeRush.Decompiler.VisualBasic { }
namespace DevExpress.CodeRush.Metadata.DataModel { }
namespace DevExpress.CodeRush.Metadata.DataModel.Collectors { }
namespace DevExpress.CodeRush.Wpf.Controls.ThemedIcons { }
namespace DevExpress.CodeRush.Decompiler.Common { }
namespace DevExpress.CodeRush.Decompiler.TreeViewMetadata.Analyze { }
namespace DevExpress.CodeAnalysis.UI.CodeView.RoslynImpl { }
