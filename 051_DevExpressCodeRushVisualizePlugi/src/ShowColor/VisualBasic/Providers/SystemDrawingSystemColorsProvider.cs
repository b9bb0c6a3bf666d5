/*
 * Recognizes Visual Basic references to System.Drawing.SystemColors members so their colors can be
 * shown, and rewrites such a reference when a new color is picked. GetColor accepts only
 * identifier nodes. Evaluate resolves the identifier to a field or property of the type named by
 * ContainingTypeName and looks its name up in a static cache, which is filled by reflecting over
 * SystemColors. ChangeColor goes through GetRoot. GetRoot keeps the existing qualifier when the
 * picked color's name is a system color, and otherwise hands off to GenerateSimpleColor to emit a
 * Color expression.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [System.ComponentModel.Composition.Export(typeof(ColorProvider))]
    internal sealed class SystemDrawingSystemColorsProvider : BaseVisualBasicColorProvider {
        // Our cache of named colors
        private static Dictionary<string, ArgbColor> _NamedColors = null;

        // The constructor of our colors provider
        public SystemDrawingSystemColorsProvider()
            : base("System.Drawing.SystemColors", "System.Drawing.Color") {
        }

        // Checks if a name is of a given type reference
        private bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if (name == null) {
                return false;
            }

            // A null symbol, as for an unresolved name, compares unequal to type, so the result is
            // false.
            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;

            return type.Equals(symbol);
        }

        private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;

            if (symbol == null) {
                return null;
            }

            // Only fields and properties qualify; a method, local or type with a matching name
            // yields no color.
            if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property) {
                return null;
            }

            var containingType = symbol.ContainingType;

            if (containingType == null || containingType.Kind == SymbolKind.ErrorType) {
                return null;
            }

            // A same-named member declared on any type other than the one named by
            // ContainingTypeName returns null here.
            if (GetFullName(containingType) != ContainingTypeName) {
                return null;
            }

            string name = symbol.Name;
            if (string.IsNullOrEmpty(name)) {
                return null;
            }

            // The lookup uses the member's declared name and is case-sensitive, since the cache
            // uses the default string comparer.
            return GetColorFromName(name);
        }

        // Gets a named color from a name
        private ArgbColor GetColorFromName(string colorName) {
            // Initialize the cache if needed
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            // The dictionary is filled completely in the local variable before it is stored in the
            // static field, so the field never holds a partly built cache.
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
            // A name with no Color-typed SystemColors property gives null, which Evaluate and
            // IsValidNamedColor treat as not a system color.
            if (namedColors.TryGetValue(colorName, out returnValue)) {
                return returnValue;
            }

            return null;
        }

        private ColorInfo VisitMemberAccessExpression(SemanticModel semantic, IdentifierNameSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if(color == null) {
                return null;
            }

            var its = semantic.GetSymbolInfo(node).Symbol;
            if(its == null) {
                return null;
            }

            var containingType = its.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType) {
                return null;
            }

            // The span covers only the identifier, e.g. Control in SystemColors.Control, not its
            // qualifier.
            TextSpan span = node.Span;
            return new ColorInfo(color, span, this.Name);
        }

        // Gets the Argb color of a given node
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null) {
                return null;
            }

            // Any other node kind, including the enclosing member access, yields null.
            if (node.Kind() == SyntaxKind.IdentifierName) {
                return VisitMemberAccessExpression(semantic, node as IdentifierNameSyntax);
            }

            return null;
        }

        // Gets the name of a given color
        private string GetName(ArgbColor color) {
            // Scans the reflected properties in order with the == operator on ArgbColor and
            // returns the first match, or an empty string when none matches. The cache is not
            // consulted here.
            foreach (var info in GetNamedColors()) {
                if (color == info.Color) {
                    return info.Name;
                }
            }
            return string.Empty;
        }

        private IEnumerable<NamedColorInfo> GetNamedColors() {
            // GetProperties returns the public properties, which on SystemColors are static, so
            // GetValue(null) can read them. Because this is an iterator, each enumeration reads
            // them again.
            PropertyInfo[] properties = typeof(SystemColors).GetProperties();

            foreach (var property in properties) {
                if(property.PropertyType == typeof(System.Drawing.Color)) {
                    yield return new NamedColorInfo {
                        Color = ArgbColor.FromGdiColor((System.Drawing.Color)property.GetValue(null)),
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
            // When the base helper cannot locate the reference and its qualifier at the stored
            // span, the document root is returned unchanged.
            if (!TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out qualifierNode)) {
                return root;
            }

            string colorName = newColor.ColorName;
            SyntaxNode newNode = null;
            // Only a name found in the SystemColors cache keeps the qualifier, e.g. picking Window
            // turns SystemColors.Control into SystemColors.Window. Any other color, including one
            // with an empty name, goes to GenerateSimpleColor.
            if (IsValidNamedColor(colorName)) {
                newNode = GetMemberAccess(qualifierNode, colorName);

                // Preserve the trailing trivia of the replaced member
                newNode = newNode.WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            } else {
                // The new color is not of a system color
                // So generate a plain color expression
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

            // The type of that whole expression, System.Drawing.Color for a SystemColors member,
            // becomes the qualifier of the new code. It is written in its shortest form valid at
            // the reference, such as Color when System.Drawing is imported.
            Microsoft.CodeAnalysis.TypeInfo ti = semanticModel.GetTypeInfo(expressionNode);
            ITypeSymbol type = ti.Type;
            if (type == null) {
                return null;
            }

            // Create the expression for the containing type
            ExpressionSyntax containingTypeExpression = SyntaxFactory.ParseExpression(
                type.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));

            // The name comes from the Color provider's lookup, not from SystemColors. A picked
            // color matching a named Color gives e.g. Color.Red, and any other color gives
            // Color.FromArgb with arguments built from that color.
            string colorName = SystemDrawingColorProvider.GetName(newColor.Color);            
            SyntaxNode creationCode = null;

            if(string.IsNullOrEmpty(colorName)) {
                creationCode = SystemDrawingColorProvider.GetInvocation(containingTypeExpression, 
                    SystemDrawingColorProvider.GetArguments(newColor.Color, false), "FromArgb");
            } else {
                creationCode = GetMemberAccess(containingTypeExpression, colorName);
            }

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
            // Returns the new root, or the unchanged root when the reference cannot be located, or
            // null when the document has no syntax root, semantic model or expression type.
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
