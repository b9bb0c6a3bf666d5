/*
 * Finds System.Drawing.KnownColor members in C# code, reports their color, and rewrites them to
 * another known color. GetColor accepts only identifier nodes. Evaluate then checks that the
 * identifier binds to a field or property of the type whose display name equals
 * ContainingTypeName, and GetColorFromName maps the identifier text to an ArgbColor through a
 * static table built from the KnownColor values. ChangeColor turns the picked color into a name,
 * either the dialog's name or a reverse ARGB lookup in GetName, and swaps the reference for a new
 * member access. When no known color matches, it leaves the tree unchanged.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Text;
using System.Collections.Immutable;
using System;
using System.Drawing;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {

    internal sealed class SystemDrawingKnownColorProvider : BaseColorProvider {
        /// <summary>
        /// Name-to-ARGB table shared by all instances, filled on the first GetColorFromName call
        /// and reused afterwards; keys are KnownColor member names, compared case-sensitively.
        /// </summary>
        private static Dictionary<string, ArgbColor> _NamedColors;

        public SystemDrawingKnownColorProvider() : base("System.Drawing.KnownColor", "System.Drawing.KnownColor") {
        }

        /// <summary>
        /// Walks a dotted chain from right to left: for A.B.C it tests C, then B, then the leftmost
        /// A. It returns the span of the first name whose symbol equals type; a default span means
        /// no match or an expression that is not a member access.
        /// </summary>
        TextSpan GetColorSpan(SemanticModel semantic, ExpressionSyntax expression, ITypeSymbol type) {
            MemberAccessExpressionSyntax memberAccessExpression = expression as MemberAccessExpressionSyntax;
            if (memberAccessExpression == null)
                return default(TextSpan);

            while (memberAccessExpression != null) {
                SimpleNameSyntax colorName = memberAccessExpression.Name;
                if (IsColorTypeReference(semantic, colorName, type))
                    return colorName.Identifier.Span;

                var nextMemberAccess = memberAccessExpression.Expression as MemberAccessExpressionSyntax;
                if (nextMemberAccess == null) {
                    var identifier = memberAccessExpression.Expression as SimpleNameSyntax;
                    if (IsColorTypeReference(semantic, identifier, type))
                        return identifier.Identifier.Span;
                    break;
                }
                memberAccessExpression = nextMemberAccess;
            }

            return default(TextSpan);
        }

        /// <summary>
        /// True only when the name binds to the given type symbol; a null name or an unresolved
        /// symbol gives false.
        /// </summary>
        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if (name == null)
                return false;

            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(symbol);
        }

        /// <summary>
        /// Returns null unless the identifier binds to a field or property declared on the type
        /// named ContainingTypeName; enum members such as KnownColor.Red are fields, so they pass.
        /// The color then comes from the identifier text alone, so Red yields the ARGB of
        /// Color.FromKnownColor(KnownColor.Red).
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            var symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null)
                return null;

            if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;

            INamedTypeSymbol propertyContainerType = symbol.ContainingType;
            if (propertyContainerType == null || symbol.ContainingType.Kind == SymbolKind.ErrorType)
                return null;

            if (GetFullName(propertyContainerType) != ContainingTypeName)
                return null;

            string colorName = expression.Identifier.ValueText;
            if (string.IsNullOrEmpty(colorName))
                return null;

            return GetColorFromName(colorName);
        }

        /// <summary>
        /// Builds the table lazily by converting each KnownColor value through Color.FromKnownColor
        /// and storing it under its enum name; a repeated name overwrites the earlier entry. A name
        /// missing from the table returns null, which callers treat as not a known color.
        /// </summary>
        ArgbColor GetColorFromName(string colorName) {
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            if (namedColors == null) {
                namedColors = new Dictionary<string, ArgbColor>();
                foreach (var item in GetNamedColors()) {
                    var color = item.Color;
                    namedColors[item.Name] = new ArgbColor(color.A, color.R, color.G, color.B);
                }
                _NamedColors = namedColors;
            }

            ArgbColor argbColor;
            if (namedColors.TryGetValue(colorName, out argbColor))
                return argbColor;

            return null;
        }

        /// <summary>
        /// Concatenates the symbol's display parts and stops at the first "(" part, so a type
        /// yields its qualified display text such as System.Drawing.KnownColor, and anything from a
        /// parameter list onward is dropped.
        /// </summary>
        static string GetFullName(ISymbol symbol) {
            ImmutableArray<SymbolDisplayPart> displayParts = symbol.ToDisplayParts();
            var colorDescriptor = new StringBuilder(displayParts.Length);
            for (int i = 0; i < displayParts.Length; i++) {
                string text = displayParts[i].ToString();
                if (text == "(")
                    break;
                colorDescriptor.Append(text);
            }
            return colorDescriptor.ToString();
        }

        /// <summary>
        /// Reports the identifier's own span, so for KnownColor.Red the span covers Red only, not
        /// the qualifier.
        /// </summary>
        ColorInfo VisitMemberAccessExpression(SemanticModel semantic, IdentifierNameSyntax node) {

            ArgbColor color = Evaluate(semantic, node);
            if (color == null)
                return null;
            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if (symbol == null)
                return null;
            INamedTypeSymbol propertyContainerType = symbol.ContainingType;
            if (propertyContainerType == null || symbol.ContainingType.Kind == SymbolKind.ErrorType)
                return null;
            TextSpan textSpan = node.Span;

            return new ColorInfo(color, textSpan, Name);
        }

        /// <summary>
        /// Member-access and other node kinds return null, so a qualified reference is found
        /// through its right-hand identifier.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null)
                return null;
            if (node.Kind() == SyntaxKind.IdentifierName)
                return VisitMemberAccessExpression(semantic, node as IdentifierNameSyntax);
            return null;
        }

        /// <summary>
        /// Reverse lookup in enum value order, where the first member whose A, R, G and B all equal
        /// the color wins. When several members share one ARGB, the lowest-valued name is returned;
        /// no match gives an empty string, which IsValidNamedColor rejects.
        /// </summary>
        string GetName(ArgbColor color) {
            foreach (var item in GetNamedColors()) {
                var itemColor = item.Color;
                if (color.Alpha == itemColor.A && color.Red == itemColor.R && color.Green == itemColor.G && color.Blue == itemColor.B)
                    return item.Name;
            }
            return string.Empty;
        }

        class NamedColorInfo {
            public Color Color {
                get;
                set;
            }
            public string Name {
                get;
                set;
            }
        }

        IEnumerable<NamedColorInfo> GetNamedColors() {
            Type type = typeof(KnownColor);
            Array values = type.GetEnumValues();
            foreach (object i in values) {
                string memberName = type.GetEnumName(i);
                Color item = Color.FromKnownColor((KnownColor)i);
                yield return new NamedColorInfo() { Color = item, Name = memberName };
            }
        }

        /// <summary>
        /// Returns null when the document has no syntax root already available. It returns the
        /// unchanged root when the span does not land on an identifier or when no known color name
        /// fits the new color.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode oldRoot;
            if (!doc.TryGetSyntaxRoot(out oldRoot))
                return null;

            var oldRootTracked = oldRoot;
            SyntaxNode oldColorReference = oldRootTracked.FindNode(colorInfo.ContainingTypeReferenceSpan);
            var identifier = oldColorReference as IdentifierNameSyntax;
            if (identifier == null)
                return oldRoot;
            MemberAccessExpressionSyntax memberAccess = oldColorReference.Parent as MemberAccessExpressionSyntax;
            SyntaxNode replaceableColorReference = memberAccess;
            if (replaceableColorReference == null)
                replaceableColorReference = oldColorReference;
            // When the identifier is the right-hand name, the prefix is its qualifier, so
            // KnownColor.Red with Blue picked becomes KnownColor.Blue; with no enclosing member
            // access the prefix stays null and a bare identifier is generated.
            ExpressionSyntax prefix = memberAccess;
            if (memberAccess != null && memberAccess.Name == oldColorReference)
                prefix = memberAccess.Expression;

            SyntaxNode colorReference = replaceableColorReference;
            // Climbs past an enclosing member access or invocation, e.g.
            // Color.FromKnownColor(KnownColor.Red), so that the whole outer expression is
            // replaced, with only the color reference inside it rewritten.
            if (replaceableColorReference.Parent is InvocationExpressionSyntax || replaceableColorReference.Parent is MemberAccessExpressionSyntax) {
                // For KnownColor.Red.ToString() this moves up to KnownColor.Red.ToString and then
                // to the invocation, so the whole call becomes the replaced node while only
                // KnownColor.Red inside it changes.
                replaceableColorReference = replaceableColorReference.Parent;
                if (replaceableColorReference.Parent is InvocationExpressionSyntax)
                    replaceableColorReference = replaceableColorReference.Parent;
            }

            // TrackNodes returns a new root whose nodes differ from those of oldRoot, so tracking
            // is what lets GetCurrentNode find the replaced node again in that copy.
            oldRootTracked = oldRoot.TrackNodes(oldColorReference, replaceableColorReference);

            // A name from the dialog takes priority; otherwise the picked ARGB is matched back to
            // a KnownColor name.
            string colorName = newColor.ColorName;
            if (string.IsNullOrEmpty(colorName))
                colorName = GetName(newColor.Color);
            SyntaxNode newColorReference = null;
            if (IsValidNamedColor(colorName)) {
                newColorReference = GetMemberAccess(prefix, colorName);
            } 
            if (newColorReference == null || replaceableColorReference == null)
                return oldRoot;
            // After climbing to an outer expression, rebuild it with only the inner reference
            // swapped, keeping that reference's own trivia.
            if (replaceableColorReference != colorReference)
                newColorReference = replaceableColorReference.ReplaceNode(colorReference, newColorReference.WithTriviaFrom(colorReference));

            // Copies the replaced node's surrounding whitespace and comments so the edit does not
            // shift formatting.
            newColorReference = newColorReference.WithLeadingTrivia(replaceableColorReference.GetLeadingTrivia()).WithTrailingTrivia(replaceableColorReference.GetTrailingTrivia());

            return oldRootTracked.ReplaceNode(oldRootTracked.GetCurrentNode(replaceableColorReference), newColorReference);
        }


        /// <summary>
        /// A non-empty name counts only when it is a key in the KnownColor table.
        /// </summary>
        bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }

        /// <summary>
        /// A null qualifier produces a bare name; otherwise the existing qualifier node is reused
        /// as the left side of qualifier.Name.
        /// </summary>
        SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            if (qualifier == null)
                return SyntaxFactory.IdentifierName(colorName);
            return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, qualifier, SyntaxFactory.IdentifierName(colorName));
        }


        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
