// A namespace that AdvancedSelectionPlugIn imports but whose types (if any) it doesn't use: declared here so that the
// using directive compiles (see the README, "Selection embedding (042)").
namespace DevExpress.CodeRush.TextEditor.Options { }
