/*
 * Finds C# identifiers that name a color property or field of a colors class and rewrites them
 * after the user picks a new color. GetColor accepts only IdentifierName nodes. It resolves the
 * symbol, compares the containing type's display name with the base's ContainingTypeName, and
 * looks the identifier up in a lazily built name-to-color table. That table comes from reflecting
 * over WPF's System.Windows.Media.Colors. ChangeColor swaps the reference for another named member
 * under the same qualifier when the new color has a known name. Otherwise it falls back to
 * GenerateSimpleColor, which writes either Type.Name or Type.FromArgb(...) using the expression's
 * own type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Media;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    [Export(typeof(ColorProvider))]
    class WindowsUIColorsProvider : BaseColorProvider {
        /// <summary>
        /// Static and shared by all instances. It is filled on the first GetColorFromName call and
        /// keyed by exact, case-sensitive property name.
        /// </summary>
        private static Dictionary<string, ArgbColor> _KnownColors;

        public WindowsUIColorsProvider()
            : base("Windows.UI.Colors", "Windows.UI.Color") {
            
        }
        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if(name == null) return false;
            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(symbol);
        }
        /// <summary>
        /// Returns null unless the identifier resolves to a property or field whose containing type
        /// matches ContainingTypeName. The color then comes from the identifier text alone, so a
        /// member whose name is not a WPF Colors property also yields null.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            ISymbol propSymbol = semantic.GetSymbolInfo(expression).Symbol;
            if(propSymbol == null) return null;
            if(propSymbol.Kind != SymbolKind.Property && propSymbol.Kind != SymbolKind.Field)
                return null;
            var containType = propSymbol.ContainingType;
            if(containType == null || containType.Kind == SymbolKind.ErrorType) return null;
            if(GetFullName(containType) != ContainingTypeName) return null;
            return GetColorFromName(expression.Identifier.ValueText);
        }
        /// <summary>
        /// Joins the symbol's display parts and stops at the first "(" part, so anything from an
        /// opening parenthesis on is dropped from the compared name.
        /// </summary>
        static string GetFullName(ISymbol symbol) {
            var parts = symbol.ToDisplayParts();
            var res = new StringBuilder(parts.Length);
            for(int i = 0; i < parts.Length; i++) {
                string part = parts[i].ToString();
                if(part == "(") break; //remove from '(' on 
                res.Append(part);
            }
            return res.ToString();
        }
        ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            var color = Evaluate(semantic, node);
            if(color == null) return null;
            // The span stored below is that of the identifier alone, without any qualifier in
            // front of it.
            var containType = semantic.GetSymbolInfo(node).Symbol?.ContainingType;
            if(containType == null || containType.Kind == SymbolKind.ErrorType) return null;
            TextSpan span = node.Span;
            return new ColorInfo(color, span, Name);
        }
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null) return null;
            // Only bare identifier nodes match. In Colors.Red, the member access node returns null
            // and only its Red identifier node can produce a ColorInfo.
            if(node.Kind() == SyntaxKind.IdentifierName) {
                var res = VisitIdentifierName(semantic, node as IdentifierNameSyntax);
                return res;
            }
            return null;
        }
        /// <summary>
        /// Scans every Colors property by reflection on each call and returns the first whose four
        /// ARGB channels all match, or an empty string. When two names share a value, the order
        /// GetProperties returns decides which name wins.
        /// </summary>
        internal static string GetName(ArgbColor color) {
            foreach(var p in GetNamedColors()) {
                var c = p.Color;
                if(color.Alpha == c.A && color.Red == c.R && color.Green == c.G && color.Blue == c.B)
                    return p.Name;
            }
            return string.Empty;
        }
        static IEnumerable<NamedColorInfo> GetNamedColors() {
            // Colors exposes static properties, so GetValue(null) reads them. The type filter
            // skips any property that is not a Color.
            var all = typeof(Colors).GetProperties();
            foreach(PropertyInfo info in all) {
                if(info.PropertyType != typeof(Color)) continue;
                yield return new NamedColorInfo  { 
                    Color = (Color)info.GetValue(null),
                    Name = info.Name,
                };
            }
        }
        /// <summary>
        /// Keyed by color value, so when two names share a value the later one in reflection order
        /// overwrites the earlier.
        /// </summary>
        internal static Dictionary<Color, string> GetNamedColorsDict() {
            var res = new Dictionary<Color, string>();
            var all = typeof(Colors).GetProperties();
            foreach(PropertyInfo info in all) {
                if(info.PropertyType != typeof(Color)) continue;
                res[(Color)info.GetValue(null)] = info.Name;
            }
            return res;
        }
        /// <summary>
        /// Null or empty names and names not in the table return null.
        /// </summary>
        static ArgbColor GetColorFromName(string name) {
            if(string.IsNullOrEmpty(name)) return null;
            if(_KnownColors == null) {
                _KnownColors = GetNamedColors().ToDictionary(
                    e => e.Name,
                    e => new ArgbColor(e.Color.A, e.Color.R, e.Color.G, e.Color.B)
                );
            }
            ArgbColor color;
            if(!_KnownColors.TryGetValue(name, out color))  
                return null;
            return color;
        }
        /// <summary>
        /// Returns null when the document has no syntax root, and the root unchanged when the
        /// stored span does not land on an identifier. For Colors.Red, node is Red, parentAccExp
        /// and colorNode are Colors.Red, and qualifier is Colors.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if(!doc.TryGetSyntaxRoot(out root)) return null;
            SyntaxNode newRoot = root;

            SyntaxNode node = newRoot.FindNode(colorInfo.ContainingTypeReferenceSpan, false, false);
            if(!(node is IdentifierNameSyntax)) return root;
            var parentAccExp = node.Parent as MemberAccessExpressionSyntax;
            // The tracked node widens to the enclosing member access, then to one more access or
            // invocation level; only the color access itself is replaced.
            SyntaxNode trackNode = parentAccExp ?? (SyntaxNode)node;
            SyntaxNode colorNode = trackNode;
            ExpressionSyntax qualifier = parentAccExp;
            if(parentAccExp != null && parentAccExp.Name == node)
                qualifier = parentAccExp.Expression;
            if(trackNode.Parent is InvocationExpressionSyntax || trackNode.Parent is MemberAccessExpressionSyntax) {
                trackNode = trackNode.Parent;
                if(trackNode.Parent is InvocationExpressionSyntax)
                    trackNode = trackNode.Parent;
            }
            // Tracking is required because TrackNodes returns a new tree. Original nodes are not
            // part of it, and GetCurrentNode is the only way to find colorNode there.
            newRoot = root.TrackNodes(node, trackNode, colorNode);
            string colorName = newColor.ColorName;
            // A name chosen in the dialog takes priority. Without one, the name is looked up from
            // the ARGB value, which is empty when no Colors entry matches.
            if(string.IsNullOrEmpty(colorName)) colorName = GetName(newColor.Color);
            SyntaxNode newColorExp = null;
            if(IsValidNamedColor(colorName))
                newColorExp = GetMemberAccess(qualifier, colorName);
            else {
                // The fallback starts again from the document's own root, so the tracking done
                // above is discarded.
                return GenerateSimpleColor(doc, colorInfo, newColor);
            }
            if(newColorExp == null || trackNode == null) return root;
            // Copying trivia keeps the spacing and comments around the replaced expression.
            newColorExp = newColorExp.WithLeadingTrivia(colorNode.GetLeadingTrivia()).WithTrailingTrivia(colorNode.GetTrailingTrivia());
            return newRoot.ReplaceNode(newRoot.GetCurrentNode(colorNode), newColorExp);
        }
        SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if(!document.TryGetSyntaxRoot(out root)) return null;
            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan, false, false);
            while(node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node) node = node.Parent;
            var expr = node as ExpressionSyntax;

            // Blocks until the semantic model is available.
            var model = document.GetSemanticModelAsync().WaitForResult();
            if(model == null) return null;
            var typeInfo = model.GetTypeInfo(expr);
            var type = typeInfo.Type;
            if(type == null) return null;
            // The type is written as short as the code at that position allows, e.g. just Color
            // when its namespace is imported, and that text becomes the new qualifier.
            var displayString = type.ToMinimalDisplayString(model, colorInfo.ContainingTypeReferenceSpan.Start);
            var newNode = SyntaxFactory.ParseExpression(displayString);

            string colorName = GetName(newColor.Color);
            SyntaxNode newColorExp = null;

            // A color with no matching name, such as a half-transparent custom shade, becomes
            // Type.FromArgb(...) with arguments built by SystemDrawingColorProvider.
            if(string.IsNullOrEmpty(colorName)) {
                ArgumentListSyntax args = SystemDrawingColorProvider.GetArguments(newColor.Color, true);
                newColorExp = SystemDrawingColorProvider.GetInvocation(newNode, args, "FromArgb");
            } else
                newColorExp = GetMemberAccess(newNode, colorName);
            newColorExp = newColorExp.WithLeadingTrivia(expr.GetLeadingTrivia()).WithTrailingTrivia(expr.GetTrailingTrivia());
            return root.ReplaceNode(expr, newColorExp);
        }
        bool IsValidNamedColor(string colorName) {
            if(string.IsNullOrEmpty(colorName)) return false;
            return GetColorFromName(colorName) != null;
        }
        /// <summary>
        /// Without a qualifier the result is a bare identifier such as Red. With one, it is
        /// qualifier.Red.
        /// </summary>
        SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            if(qualifier == null)
                return SyntaxFactory.IdentifierName(colorName);
            return SyntaxFactory.MemberAccessExpression(
                SyntaxKind.SimpleMemberAccessExpression,
                qualifier,
                SyntaxFactory.IdentifierName(colorName)
            );
        }

        /// <summary>
        /// The returned root is null when the document has no syntax tree, and the unchanged root
        /// when no replacement was made.
        /// </summary>
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
        class NamedColorInfo {
            public Color Color { get; set; }
            public string Name { get; set; }
        }
    }
}
