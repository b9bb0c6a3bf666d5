/*
 * Finds references to members of System.Drawing.SystemColors in C# code and rewrites them when a
 * new color is picked. GetColor accepts only identifier nodes. It resolves each one through the
 * semantic model and looks its name up in a lazily built table of SystemColors values read by
 * reflection. ChangeColor goes through GetRoot: a picked name that is itself a SystemColors color
 * keeps the qualifier and swaps the identifier, while any other color goes to GenerateSimpleColor,
 * which builds code through SystemDrawingColorProvider. Both paths return a new syntax root and
 * leave the document itself unchanged.
 */
namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.CodeAnalysis.Editing;
    using Microsoft.CodeAnalysis.Text;

    using DevExpress.CodeRush.Platform;
    /// <summary>
    /// Exported through MEF under the ColorProvider contract, so composition that imports
    /// ColorProvider picks up this class.
    /// </summary>
    [Export(typeof(ColorProvider))]
    internal sealed class SystemDrawingSystemColorsProvider : BaseColorProvider {
        /// <summary>
        /// Pairs a SystemColors property name with the Color its getter returned, as yielded by
        /// GetNamedColors.
        /// </summary>
        private class NamedColorInfo {
            public Color Color { get; set; }
            public string Name { get; set; }
        }
        /// <summary>
        /// Static cache shared by all instances, keyed by SystemColors property name. It stays null
        /// until the first lookup in GetColorFromName fills it.
        /// </summary>
        static Dictionary<string, ArgbColor> _NamedColors;

        public SystemDrawingSystemColorsProvider()
            : base("System.Drawing.SystemColors", "System.Drawing.Color") {
        }

        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if (name == null)
                return false;
            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(symbol);
        }

        /// <summary>
        /// Succeeds only for an identifier that binds to a field or property whose containing
        /// type's display name equals ContainingTypeName. For example, Control in
        /// SystemColors.Control gives the Control entry of the name table.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            // Resolve symbol
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null)
                return null;
            if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;
            // Check if symbol is from System.Drawing.SystemColors type
            var type = symbol.ContainingType;
            if (type == null || type.Kind == SymbolKind.ErrorType)
                return null;
            if (GetFullName(type) != this.ContainingTypeName)
                return null;
            // ValueText is the identifier without an @ prefix, so @Control still matches the
            // Control entry.
            string colorName = expression.Identifier.ValueText;
            if (string.IsNullOrEmpty(colorName))
                return null;
            return GetColorFromName(colorName);
        }

        /// <summary>
        /// The table is built completely in a local and assigned to the static field only at the
        /// end. The lookup uses the default case-sensitive comparer, so control does not match
        /// Control.
        /// </summary>
        ArgbColor GetColorFromName(string colorName) {
            ArgbColor color;
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            if (namedColors == null) {
                namedColors = new Dictionary<string, ArgbColor>();
                foreach (var item in GetNamedColors()) {
                    Color value = item.Color;
                    // Colors are stored as ARGB components, as SystemColors reported them in this
                    // process at the time the table was built.
                    namedColors[item.Name] = new ArgbColor(value.A, value.R, value.G, value.B);
                }
                _NamedColors = namedColors;
            }
            if (namedColors.TryGetValue(colorName, out color))
                return color;
            return null;
        }

        /// <summary>
        /// Concatenates the symbol's display parts until an opening parenthesis appears, so a
        /// method would lose its parameter list. A type gives its dotted display name, which
        /// Evaluate compares with ContainingTypeName.
        /// </summary>
        static string GetFullName(ISymbol symbol) {
            var parts = symbol.ToDisplayParts();
            StringBuilder sb = new StringBuilder(parts.Length);
            for (int i = 0; i < parts.Length; i++) {
                string value = parts[i].ToString();
                if (value == "(")
                    break;
                sb.Append(value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Evaluate resolves the symbol first, and this repeats the resolution before recording the
        /// identifier's own span together with this provider's Name.
        /// </summary>
        private ColorInfo VisitMemberAccessExpression(SemanticModel semantic, IdentifierNameSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if (color == null)
                return null;
            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if (symbol == null)
                return null;
            INamedTypeSymbol typeSymbol = symbol.ContainingType;
            if (typeSymbol == null || typeSymbol.Kind == SymbolKind.ErrorType)
                return null;
            return new ColorInfo(color, node.Span, this.Name);
        }

        /// <summary>
        /// Only a bare IdentifierName is handled. In SystemColors.Control that is the Control name
        /// node, not the whole member access.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null)
                return null;
            if (node.Kind() == SyntaxKind.IdentifierName)
                return VisitMemberAccessExpression(semantic, node as IdentifierNameSyntax);
            return null;
        }

        /// <summary>
        /// Scans the live reflection results in property order and returns the first name with
        /// equal ARGB components, or an empty string when none match.
        /// </summary>
        private string GetName(ArgbColor color) {
            foreach (NamedColorInfo item in GetNamedColors()) {
                Color value = item.Color;
                if (color.Alpha == value.A && color.Red == value.R && color.Green == value.G && color.Blue == value.B)
                    return item.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// SystemColors is static, so every property read here is static and its getter is invoked
        /// with a null target. Each call reflects again and builds new NamedColorInfo objects.
        /// </summary>
        IEnumerable<NamedColorInfo> GetNamedColors() {
            foreach (var property in typeof(System.Drawing.SystemColors).GetProperties())
                if (property.PropertyType == typeof(Color))
                    yield return new NamedColorInfo() { Color = (Color)property.GetValue(null), Name = property.Name };
        }

        /// <summary>
        /// Returns null when the syntax root is not already available, and returns the unchanged
        /// root when the span does not land on an identifier.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode resultRoot = root;
            SyntaxNode colorReference = resultRoot.FindNode(colorInfo.ContainingTypeReferenceSpan, findInsideTrivia: false, getInnermostNodeForTie: false);
            if (!(colorReference is IdentifierNameSyntax))
                return root;
            // For SystemColors.Control, colorReference is Control, parent becomes the whole member
            // access and qualifier becomes SystemColors. A bare Control with no member access
            // leaves qualifier null, so GetMemberAccess emits only the new identifier.
            MemberAccessExpressionSyntax maExp = colorReference.Parent as MemberAccessExpressionSyntax;
            var parent = maExp as SyntaxNode ?? colorReference;
            var qualifier = maExp as ExpressionSyntax;
            if (maExp != null && maExp.Name == colorReference)
                qualifier = maExp.Expression;
            // A call on the reference is replaced whole, climbing at most two levels; a member
            // used on the color, such as SystemColors.Control.ToArgb(), stays.
            if (parent.Parent as InvocationExpressionSyntax != null) {
                parent = parent.Parent;
                if (parent.Parent as InvocationExpressionSyntax != null)
                    parent = parent.Parent;
            }
            // Tracking is needed because resultRoot is a new tree. GetCurrentNode then maps parent
            // onto its copy in that tree so ReplaceNode can find it.
            resultRoot = root.TrackNodes(colorReference, parent);
            string colorName = newColor.ColorName;
            SyntaxNode newNode = null;
            // A name counts as valid only if it is a SystemColors color. Window keeps the
            // SystemColors qualifier, while a name such as Red is not in the table and goes to
            // GenerateSimpleColor.
            if (IsValidNamedColor(colorName))
                newNode = GetMemberAccess(qualifier, colorName);
            else
                return GenerateSimpleColor(doc, colorInfo, newColor);
            if (newNode == null || parent == null)
                return root;
            // Copying the trivia keeps surrounding whitespace and comments when the expression is
            // swapped.
            newNode = newNode.WithLeadingTrivia(parent.GetLeadingTrivia()).WithTrailingTrivia(parent.GetTrailingTrivia());
            return resultRoot.ReplaceNode(resultRoot.GetCurrentNode(parent), newNode);
        }

        /// <summary>
        /// Climbs while the node is the Name of a member access, so
        /// System.Drawing.SystemColors.Control is replaced whole. The replacement is built from the
        /// type of that expression.
        /// </summary>
        SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan, findInsideTrivia: false, getInnermostNodeForTie: false);
            while (node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node) node = node.Parent;
            var statement = node as ExpressionSyntax;
            var semantic = document.GetSemanticModelAsync(new CancellationToken()).WaitForResult();
            if (semantic == null)
                return null;
            Microsoft.CodeAnalysis.TypeInfo info = semantic.GetTypeInfo(statement);
            ITypeSymbol type = info.Type;
            if (type == null)
                return null;
            // The qualifier is written in its shortest form valid at the reference, for example
            // Color when System.Drawing is imported and a fully qualified name otherwise.
            ExpressionSyntax qualifier = SyntaxFactory.ParseExpression(type.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start));
            string colorName = SystemDrawingColorProvider.GetName(newColor.Color);
            SyntaxNode invocation = null;
            // A color with no name from SystemDrawingColorProvider.GetName becomes a FromArgb
            // call. A named one becomes a member access on the qualifier.
            if (string.IsNullOrEmpty(colorName)) {
                var arguments = SystemDrawingColorProvider.GetArguments(newColor.Color, false);
                invocation = SystemDrawingColorProvider.GetInvocation(qualifier, arguments, "FromArgb");
            }
            else
                invocation = GetMemberAccess(qualifier, colorName);
            invocation = invocation.WithLeadingTrivia(statement.GetLeadingTrivia()).WithTrailingTrivia(statement.GetTrailingTrivia());
            return root.ReplaceNode((SyntaxNode)statement, invocation);
        }

        bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }

        /// <summary>
        /// Builds qualifier.colorName, or just the identifier when qualifier is null.
        /// </summary>
        SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            var colorNameExp = SyntaxFactory.IdentifierName(colorName);            
            ExpressionSyntax newExpression = colorNameExp;
            if (qualifier != null)
                newExpression = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, qualifier, colorNameExp);
            return newExpression;
        }

        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
