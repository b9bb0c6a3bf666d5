// Namespaces that Add Parameter's files import but whose types (if any) no file in the build uses:
// declared here so that the using directives compile (see the README, "Refactorings over Roslyn (025, ...)").
namespace DevExpress.CodeRush.UI { }
namespace DevExpress.CodeAnalysis.Refactorings.Design { }
namespace DevExpress.CodeAnalysis.Refactorings.Design.Window { }
