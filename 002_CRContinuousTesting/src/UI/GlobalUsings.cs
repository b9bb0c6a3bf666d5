// Two classes the coverage window's files use without importing their namespace:
// the code view's spans (start and length in a line's text, with bounds, overlap and intersection) are Roslyn's
// TextSpan, served by the Microsoft.CodeAnalysis package that the parser (044) brings;
global using TextSpan = Microsoft.CodeAnalysis.Text.TextSpan;
// the tree's and the markup's images come from the images helper of the shared WPF assembly.
global using ImageHelper = DevExpress.CodeRush.Wpf.ImageHelper;
