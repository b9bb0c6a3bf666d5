/*
 * Shows and edits colors written as members of the System.Drawing.KnownColor enumeration in Visual
 * Basic. GetColor accepts only identifier nodes. Evaluate checks that the identifier binds to a
 * field or property of KnownColor, then looks up its symbol name in a static name-to-color table
 * built once from the enum values. ChangeColor rewrites the reference to another enum member,
 * taken from the dialog's color name or else from the first member whose color matches. It leaves
 * the document unchanged when neither gives a name found in the table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [System.ComponentModel.Composition.Export(typeof(ColorProvider))]
    internal sealed class SystemDrawingKnownColorProvider : BaseVisualBasicColorProvider {
       /// <summary>
       /// Cache from KnownColor member name to its color, filled on the first lookup and shared by
       /// all instances; lookups use the default case-sensitive string comparison.
       /// </summary>
       static Dictionary<string, ArgbColor> _NamedColors;
       const string STR_SystemDrawingKnownColor = "System.Drawing.KnownColor";
       public SystemDrawingKnownColorProvider()
            : base(STR_SystemDrawingKnownColor, STR_SystemDrawingKnownColor) {

       }

       /// <summary>
       /// Returns the current color if the expression was a known color expression such as 'KnownColor.Red'
       /// </summary>
       private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
           ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
           if (symbol == null) return null;
           if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
               return null;

           INamedTypeSymbol memberParentType = symbol.ContainingType;
           if (memberParentType == null || memberParentType.Kind == SymbolKind.ErrorType) return null;

           if (GetFullName(memberParentType) != this.ContainingTypeName)
               return null;

           // The symbol's declared name is used rather than the source text, so casing in the
           // source, which VB ignores, does not affect the lookup.
           string colorName = symbol.Name;
           if (string.IsNullOrEmpty(colorName))
               return null;

           return GetColorFromName(colorName);
       }

       private ArgbColor GetColorFromName(string colorName) {
           ArgbColor color;
           Dictionary<string, ArgbColor> namedColors = _NamedColors;
           if (namedColors == null) {
               namedColors = new Dictionary<string, ArgbColor>();
               foreach (NamedColorInfo namedColor in GetNamedColors()) {
                   ArgbColor newColor = namedColor.Color;
                   namedColors[namedColor.Name] = newColor;
               }
               _NamedColors = namedColors;
           }
           if (namedColors.TryGetValue(colorName, out color))
               return color;
           return null;
       }

       /// <summary>
       /// Receives the member identifier, such as Red in KnownColor.Red, and reports that
       /// identifier's span once it evaluates to a color.
       /// </summary>
       private ColorInfo VisitMemberAccessExpression(SemanticModel semantic, IdentifierNameSyntax node) {
           ArgbColor color = Evaluate(semantic, node);
           if (color == null)
               return null;

           ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
           if (symbol == null)
               return null;
           INamedTypeSymbol parentType = symbol.ContainingType;
           if (parentType == null || parentType.Kind == SymbolKind.ErrorType) return null;
           return new ColorInfo(color, node.Span, this.Name);
       }

        /// <summary>
        /// Returns the first enum member, in enum order, whose color equals the given one, or an
        /// empty string; the colors are recomputed from the enum on every call.
        /// </summary>
        private string GetName(ArgbColor color) {
            foreach (NamedColorInfo namedColor in GetNamedColors()) {
                if (color == namedColor.Color)
                    return namedColor.Name;
            }
            return string.Empty;
        }

        IEnumerable<NamedColorInfo> GetNamedColors() {
            Type colorsType = typeof(KnownColor);
            Array values = colorsType.GetEnumValues();
            for (int i = 0; i < values.Length; i++) {
                object value = values.GetValue(i);
                var name = colorsType.GetEnumName(value);
                var color = System.Drawing.Color.FromKnownColor((KnownColor)value);
                yield return new NamedColorInfo() {
                    Color = ArgbColor.FromGdiColor(color),
                    Name = name
                };
            }
        }

        /// <summary>
        /// There is no numeric fallback here: a color with no matching KnownColor member leaves the
        /// root as it is, and a document without an available syntax root gives null.
        /// </summary>
        private SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;

            SyntaxNode nodeToReplace;
            ExpressionSyntax memberExpression;
            if (!this.TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out memberExpression))
                return root;

            string colorName = newColor.ColorName;
            if (string.IsNullOrEmpty(colorName))
                colorName = GetName(newColor.Color);

            SyntaxNode replaceNode = null;
            if (IsValidNamedColor(colorName))
                replaceNode = GetMemberAccess(memberExpression, colorName);
            if (replaceNode == null || nodeToReplace == null)
                return root;
            replaceNode = replaceNode.WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            replaceNode = replaceNode.WithLeadingTrivia(nodeToReplace.GetLeadingTrivia()).WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            return root.ReplaceNode(nodeToReplace, replaceNode);
        }

        /// <summary>
        /// A name is valid only if it is a key of the cache, which also rejects dialog names that
        /// are not KnownColor members.
        /// </summary>
        private bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName)) return false;
            return GetColorFromName(colorName) != null;
        }

        public override SyntaxNode ChangeColor(Microsoft.CodeAnalysis.Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }

        /// <summary>
        /// Only IdentifierName nodes are checked, which covers the member part of KnownColor.Red;
        /// the KnownColor qualifier binds to a type and is rejected by Evaluate.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null)
                return null;
            SyntaxKind kind = node.Kind();
            if (kind == SyntaxKind.IdentifierName)
                return VisitMemberAccessExpression(semantic, node as IdentifierNameSyntax);

            return null;
        }
    }
}
