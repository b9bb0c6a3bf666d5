/*
 * Recognizes Visual Basic identifiers that bind to a field or property of
 * System.Windows.Media.Colors and reports the matching ARGB color over that identifier's span.
 * Names map to colors through a static dictionary built lazily, by reflection, on first lookup.
 * When a new color is chosen, ChangeColor keeps the Colors.Name form if the dialog's color name,
 * or a reverse lookup of its value, is a known Colors member. Otherwise GenerateSimpleColor
 * replaces the whole member-access expression with a form built on the expression's resolved type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [Export(typeof(ColorProvider))]
    sealed class SystemWindowsMediaColorsProvider : BaseVisualBasicColorProvider {
        /// <summary>
        /// Property name to color, filled once by GetColorFromName from GetNamedColors. Lookups use
        /// the default ordinal, case-sensitive string comparison.
        /// </summary>
        static Dictionary<string, ArgbColor> _KnownColors;
        public SystemWindowsMediaColorsProvider() : base("System.Windows.Media.Colors", "System.Windows.Media.Color") {
        }
        /// <summary>
        /// The identifier must bind to a field or property whose containing type's full name is
        /// System.Windows.Media.Colors. The color then comes from the symbol's name, so in
        /// Colors.Red the identifier Red maps to the value of Colors.Red.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            var symbolInfo = semantic.GetSymbolInfo(expression);
            ISymbol symbol = symbolInfo.Symbol;
            if(symbol == null)
                return null;
            if(symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;
            INamedTypeSymbol type = symbol.ContainingType;
            if(type == null || type.Kind == SymbolKind.ErrorType)
                return null;
            if(GetFullName(type) != "System.Windows.Media.Colors")
                return null;
            return GetColorFromName(symbol.Name);
        }
        public ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            var color = Evaluate(semantic, node);
            if(color == null)
                return null;
            var symbolInfo = semantic.GetSymbolInfo(node);
            ISymbol symbol = symbolInfo.Symbol;
            if(symbol == null)
                return null;
            var type = symbol.ContainingType;
            if(type == null || type.Kind == SymbolKind.ErrorType)
                return null;
            // The span is just the identifier, e.g. "Red" in Colors.Red, not the full member
            // access.
            var span = node.Span;
            return new ColorInfo(color, span, Name);
        }
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null)
                return null;
            if(node.Kind() == SyntaxKind.IdentifierName) {
                return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
            }
            return null;
        }
        internal static string GetName(ArgbColor color) {
            foreach(var nci in GetNamedColors()) {
                var tmp = nci.Color;
                if(color.Equals(tmp))
                    return nci.Name;
            }
            return String.Empty;
        }
        private static IEnumerable<NamedColorInfo> GetNamedColors() {
            var properties = typeof(System.Windows.Media.Colors).GetProperties();
            foreach(var propertyInfo in properties) {
                if(propertyInfo.PropertyType == typeof(System.Windows.Media.Color)) {
                    yield return new NamedColorInfo {
                        Color = ArgbColor.FromWpfColor((System.Windows.Media.Color)propertyInfo.GetValue(null)),
                        Name = propertyInfo.Name
                    };
                }
            }
        }
        static ArgbColor GetColorFromName(string name) {
            if(String.IsNullOrEmpty(name)) return null;
            if(_KnownColors == null) {
                _KnownColors = GetNamedColors().ToDictionary(e => e.Name, e => e.Color);
            }
            ArgbColor result;
            if(!_KnownColors.TryGetValue(name, out result))
                return null;
            return result;
        }
        /// <summary>
        /// A color name supplied by the dialog takes priority. Without one, the value is
        /// reverse-mapped to a Colors name when possible. A valid name keeps the existing
        /// qualifier, turning Colors.Red into Colors.Blue; an unknown name goes to
        /// GenerateSimpleColor. Returns null when the root or target node cannot be found.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if(!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode nodeToReplace;
            ExpressionSyntax qualifier;
            if(!TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out qualifier))
                return null;
            string colorName = newColor.ColorName;
            if(string.IsNullOrEmpty(colorName)) {
                colorName = GetName(newColor.Color); // convert to named color if such a color exists
            }
            SyntaxNode newNode = null;
            if(IsValidNamedColor(colorName)) {
                newNode = GetMemberAccess(qualifier, colorName);
                newNode = newNode.WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            }
            else {
                return GenerateSimpleColor(doc, colorInfo, newColor);
            }
            if(newNode == null || nodeToReplace == null)
                return root;
            newNode = newNode.WithLeadingTrivia(nodeToReplace.GetLeadingTrivia()).WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            return root.ReplaceNode(nodeToReplace, newNode);
        }
        /// <summary>
        /// Climbs from the reported identifier while it is the Name of a member access, so
        /// System.Windows.Media.Colors.Red grows to the whole qualified expression. That
        /// expression's type is then written in its shortest form at the reference position and
        /// parsed as the new qualifier.
        /// </summary>
        SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if(!document.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan, false, false);
            while(node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node) {
                node = node.Parent;
            }
            var value = node as ExpressionSyntax;
            var semantic = document.GetSemanticModelAsync().WaitForResult();
            if(semantic == null)
                return null;
            var typeInfo = semantic.GetTypeInfo(value);
            var typeSymbol = typeInfo.Type;
            if(typeSymbol == null)
                return null;
            var mediaColor = SyntaxFactory.ParseExpression(typeSymbol.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start), 0, true);
            string colorName = GetName(newColor.Color); // convert to named color if such a color exists
            SyntaxNode newNode = null;
            // Without a named match, the method name follows the argument count from
            // SystemDrawingColorProvider.GetArguments: three arguments give FromRgb, and any other
            // count gives FromArgb.
            if(String.IsNullOrEmpty(colorName)) {
                var arguments = SystemDrawingColorProvider.GetArguments(newColor.Color, false);
                string methodName = "FromArgb";
                if(arguments.Arguments.Count == 3)
                    methodName = "FromRgb";
                newNode = SystemDrawingColorProvider.GetInvocation(mediaColor, arguments, methodName);
            }
            else {
                newNode = GetMemberAccess(mediaColor, colorName);
            }
            // The replaced node is the climbed expression, so its trivia, not the identifier's, is
            // kept.
            newNode = newNode.WithLeadingTrivia(value.GetLeadingTrivia()).WithTrailingTrivia(value.GetTrailingTrivia());
            return root.ReplaceNode(value, newNode);
        }
        /// <summary>
        /// A name counts as valid only when it exactly matches a Colors property name, compared
        /// case-sensitively through the dictionary.
        /// </summary>
        bool IsValidNamedColor(string colorName) {
            if(String.IsNullOrEmpty(colorName)) return false;
            return GetColorFromName(colorName) != null;
        }
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
