/*
 * Does for System.Windows.Media.Brushes in Visual Basic what the SystemColors provider does for
 * System.Drawing. An identifier that resolves to a field or property of the type named by
 * ContainingTypeName is looked up by name in a static cache of the SolidColorBrush-typed Brushes
 * properties, which yields that brush's color. ChangeColor runs through GetRoot. GetRoot keeps the
 * existing qualifier when the picked color is a standard brush. Otherwise it calls
 * GenerateSimpleColor to build a New SolidColorBrush wrapping a Colors member or a Color.FromArgb
 * or FromRgb call.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [System.ComponentModel.Composition.Export(typeof(ColorProvider))]
    internal sealed class SystemWindowsMediaBrushes : BaseVisualBasicColorProvider {
        /// <summary>
        /// Static and shared by all instances. It is built once from GetNamedColors on first lookup
        /// and is keyed by property name with the default case-sensitive comparer.
        /// </summary>
        private static Dictionary<string, ArgbColor> _NamedColors = null;
        // The constructor of our colors provider
        public SystemWindowsMediaBrushes()
            : base("System.Windows.Media.Brushes", "System.Windows.Media.SolidColorBrush") {
        }

        private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;

            if (symbol == null) {
                return null;
            }
            // Fields and properties only; a same-named method, local or type gives no color.
            if(symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property) {
                return null;
            }

            var containingType = symbol.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType) {
                return null;
            }

            // A member such as Red declared on any type other than the one named by
            // ContainingTypeName is rejected here.
            if (GetFullName(containingType) != ContainingTypeName) {
                return null;
            }

            string name = symbol.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }

            return GetColorFromName(name);
        }

        // Gets a named color from a name
        private ArgbColor GetColorFromName(string colorName) {
            // Initialize the cache if needed
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            // The cache is filled in the local variable and stored in the static field only once
            // complete. Concurrent first calls may each build a cache, and the last one stored is
            // kept.
            if (namedColors == null) {
                namedColors = new Dictionary<string, ArgbColor>();
                foreach (var info in GetNamedColors()) {
                    ArgbColor color = info.Color;
                    namedColors[info.Name] = color;
                }
                _NamedColors = namedColors;
            }

            // Try to get the color
            ArgbColor returnValue = null;
            // A missing name yields null, which both Evaluate and IsValidNamedColor read as not a
            // standard brush.
            if (namedColors.TryGetValue(colorName, out returnValue)) {
                return returnValue;
            }

            return null;
        }

        // Gets the ColorInfo for identifiers
        private ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if(color == null) {
                return null;
            }

            var result = semantic.GetSymbolInfo(node).Symbol;
            if (result == null) {
                return null;
            }

            var containingType = result.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType) {
                return null;
            }

            // Only the identifier's span is recorded, e.g. Red in Brushes.Red, together with this
            // provider's name.
            TextSpan span = node.Span;
            return new ColorInfo(color, span, this.Name);
        }

        // Gets the Argb color of a given node
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null) {
                return null;
            }

            // Other kinds, including the enclosing member access, return null.
            if (node.Kind() == SyntaxKind.IdentifierName) {
                return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
            }
            return null;
        }

        // Gets the name of a given color
        private string GetName(ArgbColor color) {
            // Compares with Equals in reflection order and returns the first matching brush name,
            // or an empty string when nothing matches. Brushes that share a color resolve to
            // whichever property comes first.
            foreach (var info in GetNamedColors()) {
                ArgbColor c = info.Color;
                if (color.Equals(c)) {
                    return info.Name;
                }
            }
            return string.Empty;
        }

        private IEnumerable<NamedColorInfo> GetNamedColors() {
            // GetProperties yields the public properties. Only the SolidColorBrush-typed ones are
            // kept, and each static getter is read with a null target, so every enumeration calls
            // the getters again.
            PropertyInfo[] properties = typeof(System.Windows.Media.Brushes).GetProperties();

            foreach (var property in properties) {
                if (property.PropertyType == typeof(System.Windows.Media.SolidColorBrush)) {
                    yield return new NamedColorInfo {
                        Color = ArgbColor.FromWpfColor(((SolidColorBrush)property.GetValue(null)).Color),
                        Name = property.Name
                    };
                }
            }
        }

        private SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root)) {
                return null;
            }

            SyntaxNode nodeToReplace;
            ExpressionSyntax qualifierNode;
            // If the reference and its qualifier cannot be found at the stored span, the root
            // comes back unchanged.
            if (!TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out qualifierNode)) {
                return root;
            }

            string colorName = newColor.ColorName;
            // A dialog result with no name is matched against the brush colors. Picking a color
            // equal to the Blue brush's therefore still yields a Blue member access on the
            // existing qualifier, rather than a new SolidColorBrush.
            if (string.IsNullOrEmpty(colorName)) {
                colorName = GetName(newColor.Color);
            }

            SyntaxNode newNode = null;
            // Any name not in the brush cache, including the empty string GetName returns on no
            // match, falls through to GenerateSimpleColor.
            if (IsValidNamedColor(colorName)) {
                newNode = GetMemberAccess(qualifierNode, colorName);
            } else {
                // The new color is not that of a standard brush
                return GenerateSimpleColor(doc, colorInfo, newColor);
            }

            if (newNode == null || nodeToReplace == null) {
                return root;
            }

            newNode = newNode.WithLeadingTrivia(nodeToReplace.GetLeadingTrivia())
                .WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            return root.ReplaceNode(nodeToReplace, newNode);
        }

        private SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root)) {
                return null;
            }

            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            // Update node to the expression syntax, i.e. remove the name at the end
            while (node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node) {
                node = node.Parent;
            }

            ExpressionSyntax expressionNode = node as ExpressionSyntax;
            
            SemanticModel semanticModel = document.GetSemanticModelAsync().WaitForResult();
            if (semanticModel == null) {
                return null;
            }

            Microsoft.CodeAnalysis.TypeInfo ti = semanticModel.GetTypeInfo(expressionNode);
            ITypeSymbol type = ti.Type;
            if (type == null) {
                return null;
            }
            // The expression's own type, a brush type for a Brushes member, supplies the assembly
            // in which Colors, Color and SolidColorBrush are looked up by metadata name below.
            IAssemblySymbol sys = type.ContainingAssembly;
            if (sys == null) {
                return null;
            }

            // The name is looked up among Colors members, not brushes, because the generated brush
            // wraps a Color value.
            string colorName = SystemWindowsMediaColorsProvider.GetName(newColor.Color);

            // Create the expression for the containing type
            // e.g. System.Windows.Media.Colors, System.Windows.Media.Color
            string containingTypeName = "System.Windows.Media.Colors";
            if (string.IsNullOrEmpty(colorName)) {
                containingTypeName = "System.Windows.Media.Color";
            }
            ExpressionSyntax containingTypeExpression = SyntaxFactory.ParseExpression(
                sys.GetTypeByMetadataName(containingTypeName)
                    .ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));

            // Generate the color creation expression, such as
            //   System.Windows.Media.Color.FromArgb(255, 0, 0, 0)
            //   System.Windows.Media.Colors.Blue
            ExpressionSyntax creationCode = null;
            if(string.IsNullOrEmpty(colorName)) {
                ArgumentListSyntax arguments = SystemDrawingColorProvider.GetArguments(newColor.Color, false);
                string methodName = "FromArgb";
                // Three arguments fit WPF's Color.FromRgb(r, g, b), and four fit Color.FromArgb(a,
                // r, g, b).
                if(arguments.Arguments.Count == 3) {
                    methodName = "FromRgb";
                }
                creationCode = SystemDrawingColorProvider.GetInvocation(containingTypeExpression, arguments, 
                    methodName);
            } else {                
                creationCode = GetMemberAccess(containingTypeExpression, colorName);
            }

            // A Brushes reference has a brush type, so the Color expression becomes the single
            // argument of a SolidColorBrush constructor, e.g. New SolidColorBrush(Colors.Teal). If
            // that assembly has no SolidColorBrush type, the method returns null.
            INamedTypeSymbol brushType = sys.GetTypeByMetadataName("System.Windows.Media.SolidColorBrush");            
            if (brushType == null) {
                return null;
            }
            TypeSyntax brushTypeSyntax = SyntaxFactory.ParseTypeName(brushType.ToMinimalDisplayString(
                semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
            if(brushTypeSyntax == null) {
                return null;
            }

            // NormalizeWhitespace runs before the trivia is copied. Spacing inside the new
            // expression is standardized, while the spacing and comments around the replaced
            // expression survive.
            creationCode = SyntaxFactory.ObjectCreationExpression(brushTypeSyntax)
                .WithArgumentList(SyntaxFactory.ArgumentList(
                    SyntaxFactory.SingletonSeparatedList((ArgumentSyntax)SyntaxFactory.SimpleArgument(creationCode))))
                    .NormalizeWhitespace();
            // Preserve the trivia of the replaced expression
            creationCode = creationCode.WithLeadingTrivia(expressionNode.GetLeadingTrivia());
            creationCode = creationCode.WithTrailingTrivia(expressionNode.GetTrailingTrivia());

            return root.ReplaceNode(expressionNode, creationCode);
        }

        private bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName)) {
                return false;
            }

            return GetColorFromName(colorName) != null;
        }

        // Applies a new color to a node
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            // Returns the rewritten root, or the unchanged root when the reference cannot be
            // located, or null when the syntax root, semantic model or a needed type is
            // unavailable.
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
