/*
 * Shows and edits brush colors written as members of System.Drawing.Brushes in C# source. GetColor
 * takes an identifier such as "Red" in "Brushes.Red", uses the semantic model to confirm it is a
 * field or property of the Brushes type, and looks up its ARGB value in a cache built by
 * reflection over the real Brushes class. ChangeColor rewrites that reference for a color picked
 * in a dialog. If the pick matches a Brushes member name, only the member name is swapped.
 * Otherwise the reference becomes a "new SolidBrush(Color...)" expression.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Reflection;

using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    [Export(typeof(ColorProvider))]
    sealed class SystemDrawingBrushesProvider : BaseColorProvider {
        private const string STR_ContainingTypeName = "System.Drawing.Brushes";
        private const string STR_ColorTypeName = "System.Drawing.Brush";
        /// <summary>
        /// Shared by all instances and filled on the first lookup. Keys are Brushes property names,
        /// matched case-sensitively, so "red" finds nothing.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, ArgbColor> _NamedColors;

        public SystemDrawingBrushesProvider() : base(STR_ContainingTypeName, STR_ColorTypeName) {}

        /// <summary>
        /// Returns null unless the identifier resolves to a member of the Brushes type. The
        /// identifier's own text, e.g. "Red", is then used as the lookup key.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            var sym = semantic.GetSymbolInfo(expression).Symbol;
            if (sym == null) return null;
            // In "Brushes.Red" the "Brushes" identifier resolves to a type and is rejected here,
            // so only the member name yields a color.
            if (sym.Kind != SymbolKind.Field && sym.Kind != SymbolKind.Property) return null;
            var type = sym.ContainingType;
            if (type == null || type.Kind == SymbolKind.ErrorType) return null;
            if (GetFullName(type) != ContainingTypeName) return null;

            var color = expression.Identifier.ValueText;
            if (string.IsNullOrEmpty(color)) return null;

            return GetColorFromName(color);
        }

        /// <summary>
        /// Returns null for any name that is not a Brush-typed property of System.Drawing.Brushes.
        /// </summary>
        ArgbColor GetColorFromName(string colorName) {
            if (_NamedColors == null) {
                _NamedColors = new System.Collections.Generic.Dictionary<string, ArgbColor>();
                foreach (var item in GetNamedColors()) {
                    Color c = item.Color;
                    _NamedColors[item.Name] = new ArgbColor(c.A, c.R, c.G, c.B);
                }
            }
            ArgbColor value;
            if (_NamedColors.TryGetValue(colorName, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Joins the symbol's display parts up to the first "(", so a parameter list is dropped.
        /// The result must equal ContainingTypeName exactly.
        /// </summary>
        static string GetFullName(ISymbol symbol) {
            var parts = symbol.ToDisplayParts();
            var sb = new System.Text.StringBuilder(parts.Length);
            for (int i = 0; i < parts.Length; i++) {
                var part = parts[i].ToString();
                if (part == "(") break;
                sb.Append(part);
            }
            return sb.ToString();
        }

        ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            var color = Evaluate(semantic, node);
            if (color == null) return null;
            // The span covers only the member identifier. ChangeColor later finds this same node
            // again through ContainingTypeReferenceSpan.
            TextSpan span = node.Span;
            return new ColorInfo(color, span, Name);
        }

        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null) return null;
            if (node.Kind() == SyntaxKind.IdentifierName)
                return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
            return null;
        }

        /// <summary>
        /// Linear reverse lookup by all four ARGB channels. The first matching property in
        /// reflection order wins, and String.Empty means no brush has that exact color.
        /// </summary>
        string GetName(ArgbColor color) {
            foreach (var item in GetNamedColors()) {
                Color c = item.Color;
                if (color.Alpha == c.A && color.Red == c.R && color.Green == c.G && color.Blue == c.B)
                    return item.Name;
            }
            return String.Empty;
        }
        class NamedColorInfo {
            public Color Color { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Reflects again on every call. Each Brush-typed static property is read and cast to
        /// SolidBrush to take its Color.
        /// </summary>
        System.Collections.Generic.IEnumerable<NamedColorInfo> GetNamedColors() {
            var properties = typeof(System.Drawing.Brushes).GetProperties();
            foreach (var item in properties) {
                if (item.PropertyType == typeof(System.Drawing.Brush)) {
                    yield return new NamedColorInfo {
                        Color = ((SolidBrush)(item.GetValue(null))).Color,
                        Name = item.Name
                    };
                }
            }
        }

        /// <summary>
        /// Returns null when the syntax tree is not already available, and the unchanged root when
        /// the span does not land on an identifier.
        /// </summary>
        SyntaxNode GetRoot(Microsoft.CodeAnalysis.Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;

            TextSpan referenceSpan = colorInfo.ContainingTypeReferenceSpan;
            SyntaxNode oldNode = root.FindNode(referenceSpan);

            if (!(oldNode is IdentifierNameSyntax))
                return root;

            MemberAccessExpressionSyntax parentMemberAccess = oldNode.Parent as MemberAccessExpressionSyntax;

            SyntaxNode oldExpressionRoot = parentMemberAccess;
            if (oldExpressionRoot == null)
                oldExpressionRoot = oldNode;

            // For "Brushes.Red", oldNode is "Red", so oldMember becomes the qualifier "Brushes"
            // and is reused for the new name.
            ExpressionSyntax oldMember = parentMemberAccess;
            var memberName = parentMemberAccess != null ? parentMemberAccess.Name as SimpleNameSyntax : null;
            if (oldNode == memberName)
                oldMember = parentMemberAccess.Expression;

            // The replaced expression grows by up to two invocation levels. A member used on the
            // brush stays: in "Brushes.Red.Clone()" only "Brushes.Red" is replaced.
            if (oldExpressionRoot.Parent is InvocationExpressionSyntax) {
                oldExpressionRoot = oldExpressionRoot.Parent;
                if (oldExpressionRoot.Parent is InvocationExpressionSyntax)
                    oldExpressionRoot = oldExpressionRoot.Parent;
            }
            // TrackNodes returns a new tree, so the original oldExpressionRoot no longer belongs
            // to root. GetCurrentNode below is needed to find its copy.
            root = root.TrackNodes(oldNode, oldExpressionRoot);
            string colorName = newColor.ColorName;
            // With no name from the dialog, a color equal to an existing brush, e.g. 255,255,0,0,
            // still maps back to a name like "Red".
            if (String.IsNullOrEmpty(colorName))
                colorName = GetName(newColor.Color);
            SyntaxNode newExpressionRoot = null;
            if (IsValidNamedColor(colorName)) {
                newExpressionRoot = GetMemberAccess(oldMember, colorName);
            } else {
                // GenerateSimpleColor reads the tree from the document again, so the tracked root
                // built above is discarded on this path.
                return GenerateSimpleColor(doc, colorInfo, newColor);
            }

            if (newExpressionRoot == null || oldExpressionRoot == null)
                return root;

            // Keeping the old trivia stops the edit from moving surrounding spaces, comments or
            // line breaks.
            newExpressionRoot = newExpressionRoot
                .WithLeadingTrivia(oldExpressionRoot.GetLeadingTrivia())
                .WithTrailingTrivia(oldExpressionRoot.GetTrailingTrivia());

            return root.ReplaceNode(root.GetCurrentNode(oldExpressionRoot), newExpressionRoot);
        }
        /// <summary>
        /// Replaces the whole "Brushes.X" access with a SolidBrush construction. Returns null if
        /// the tree, semantic model, expression type or SolidBrush type cannot be found.
        /// </summary>
        SyntaxNode GenerateSimpleColor(Microsoft.CodeAnalysis.Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root))
                return null;

            TextSpan referenceSpan = colorInfo.ContainingTypeReferenceSpan;
            var oldNode = root.FindNode(referenceSpan);
            // Climbs while the node is the Name part of a member access, so "Red" becomes
            // "Brushes.Red", or "System.Drawing.Brushes.Red" for a qualified reference.
            while (oldNode.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)oldNode.Parent).Name == oldNode)
                oldNode = oldNode.Parent;

            var oldMemberAccess = oldNode as MemberAccessExpressionSyntax;
            // Blocks until the semantic model is ready.
            var semantic = document.GetSemanticModelAsync().WaitForResult();
            if (semantic == null)
                return null;
            var type = semantic.GetTypeInfo(oldMemberAccess);
            var symbol = type.Type;
            if (symbol == null)
                return null;
            if (symbol.ContainingAssembly == null)
                return null;
            // The minimal display string is computed at the reference position, so Color is
            // written unqualified when its namespace is in scope there.
            var colorTypeName = semantic.Compilation.GetTypeByMetadataName("System.Drawing.Color")
                .ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start);
            var basePart = SyntaxFactory.ParseExpression(colorTypeName);
            // Color names come from the Color provider, which is a separate list from the Brushes
            // names checked in GetRoot.
            var nameColor = SystemDrawingColorProvider.GetName(newColor.Color);
            ExpressionSyntax expression = null;
            if (String.IsNullOrEmpty(nameColor)) {
                expression = SystemDrawingColorProvider.GetInvocation(
                    basePart,
                    SystemDrawingColorProvider.GetArguments(newColor.Color, false),
                    "FromArgb");
            } else {
                expression = GetMemberAccess(basePart, nameColor);
            }
            // SolidBrush is resolved in the assembly that defines the replaced expression's type,
            // so it comes from the same System.Drawing reference.
            var brushType = symbol.ContainingAssembly.GetTypeByMetadataName("System.Drawing.SolidBrush");
            if (brushType == null)
                return null;
            var typeSyntax = SyntaxFactory.ParseTypeName(
                brushType.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start));
            if (typeSyntax == null)
                return null;
            // For example, an unnamed pick gives "new SolidBrush(Color.FromArgb(...))", and a
            // named one gives "new SolidBrush(Color.Name)". NormalizeWhitespace inserts the space
            // after "new".
            expression = SyntaxFactory.ObjectCreationExpression(
                    typeSyntax,
                    SyntaxFactory.ArgumentList(
                        SyntaxFactory.SingletonSeparatedList(
                            SyntaxFactory.Argument(expression))),
                    null)
                .NormalizeWhitespace();
            expression = expression
                .WithLeadingTrivia(oldMemberAccess.GetLeadingTrivia())
                .WithTrailingTrivia(oldMemberAccess.GetTrailingTrivia());

            return root.ReplaceNode(oldMemberAccess, expression);
        }

        /// <summary>
        /// An empty name is rejected before the cache is consulted.
        /// </summary>
        bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }

        /// <summary>
        /// A null qualifier produces a bare identifier instead of a member access.
        /// </summary>
        ExpressionSyntax GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            if (qualifier == null)
                return SyntaxFactory.IdentifierName(colorName);
            return SyntaxFactory.MemberAccessExpression(
                        SyntaxKind.SimpleMemberAccessExpression,
                        qualifier,
                        SyntaxFactory.IdentifierName(colorName));
        }

        /// <summary>
        /// Returns the new syntax root to apply, or null when no rewrite could be built.
        /// </summary>
        public override SyntaxNode ChangeColor(Microsoft.CodeAnalysis.Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
