/*
 * Finds Visual Basic identifiers that resolve to a field or property of the type named by
 * ContainingTypeName, attaches the matching System.Windows.SystemColors color, and rewrites that
 * reference when a new color is picked. GetColor passes only identifier nodes to
 * VisitIdentifierName, which calls Evaluate. Evaluate checks the symbol and reads the color from a
 * static name-to-color cache that reflection fills on first use. ChangeColor goes through GetRoot,
 * which keeps a SystemColors member when the dialog's color name is one. Otherwise
 * GenerateSimpleColor writes a Colors member, or a FromArgb or FromRgb call, on the expression's
 * own type.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [Export(typeof(ColorProvider))]
    internal sealed class SystemWindowsSystemColorsProvider : BaseVisualBasicColorProvider {

        public SystemWindowsSystemColorsProvider() : base("System.Windows.SystemColors", "System.Windows.Media.Color") { }

        #region static fields
        /// <summary>
        /// Shared by every instance and filled lazily by GetColorFromName, so color values are read
        /// from SystemColors once and not refreshed afterwards.
        /// </summary>
        static Dictionary<string, ArgbColor> _NamedColors;
        #endregion

        private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
            if(symbol == null)
                return null;
            // Both fields and properties are accepted, so any static member of the containing type
            // can produce a color, provided its name is also a Color-typed property name.
            if(symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;
            INamedTypeSymbol containingType = symbol.ContainingType;
            if(containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;

            // Compares the full name as a string, so a type of the same name from another assembly
            // also matches.
            if(GetFullName(containingType) != ContainingTypeName)
                return null;
            // The symbol's name is used, so an escaped identifier such as [Name] or one written in
            // another case still matches the property name.
            string colorName = symbol.Name;
            if(string.IsNullOrEmpty(colorName))
                return null;
            return GetColorFromName(colorName);
        }
        private ArgbColor GetColorFromName(string colorName) {
            ArgbColor result;
            // The static field is read once into a local, so this call works on a single
            // dictionary even if another call assigns the field at the same time.
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            if (namedColors == null) {
                namedColors = new Dictionary<string, ArgbColor>();
                foreach (NamedColorInfo namedColor in GetNamedColors()) {
                    ArgbColor color = namedColor.Color;
                    // The indexer assignment means a repeated name keeps the last color seen
                    // rather than throwing.
                    namedColors[namedColor.Name] = color;
                }
                _NamedColors = namedColors;
            }
            // The lookup uses the default case-sensitive comparer. This works because Evaluate
            // passes the declared symbol name, not the source text.
            if (namedColors.TryGetValue(colorName, out result))
                return result;
            return null;
        }
        private ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if(color == null)
                return null;
            // The symbol is resolved a second time because Evaluate returns only the color, not
            // the symbol.
            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if(symbol == null)
                return null;
            INamedTypeSymbol containingType = symbol.ContainingType;
            if(containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            // The span covers only the identifier. GetRoot and GenerateSimpleColor later use it as
            // ContainingTypeReferenceSpan to find the node again.
            TextSpan span = node.Span;
            return new ColorInfo(color, span, Name);
        }

        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null)
                return null;
            // Only bare identifier nodes are handled here; any other kind yields no color.
            switch(node.Kind()) {
                case SyntaxKind.IdentifierName:
                    return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
            }
            return null;
        }
        private string GetName(ArgbColor color) {
            // Linear search in reflection order: the first property whose color equals the
            // argument wins. An empty string means no match.
            foreach (NamedColorInfo namedColor in GetNamedColors()) {
                if (color.Equals(namedColor.Color))
                    return namedColor.Name;
            }
            return string.Empty;
        }
        private IEnumerable<NamedColorInfo> GetNamedColors() {
            Type systemColorsType = typeof(System.Windows.SystemColors);

            // GetProperties returns public properties only. Only those of type
            // System.Windows.Media.Color are yielded, and their values are read with a null target
            // as static properties.
            System.Reflection.PropertyInfo[] properties = systemColorsType.GetProperties();
            foreach(var prop in properties) {
                if(prop.PropertyType == typeof(System.Windows.Media.Color))
                    yield return new NamedColorInfo { Color = ArgbColor.FromWpfColor((System.Windows.Media.Color)prop.GetValue(null)), Name = prop.Name };
            }
        }
        private SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            // Only a syntax root that is already available is used; null means no edit can be
            // made.
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode node;
            ExpressionSyntax qualifier;
            // When the base helper cannot locate the node and its qualifier, the tree is returned
            // unchanged.
            if (!TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out node, out qualifier))
                return root;
            string containingTypeName = newColor.ColorName;
            SyntaxNode newNode = null;
            // A dialog name such as ControlColor that exists in the cache becomes
            // qualifier.ControlColor, so the reference stays on the same SystemColors qualifier.
            if (IsValidNamedColor(containingTypeName)) {
                newNode = GetMemberAccess(qualifier, containingTypeName);
                newNode = newNode.WithTrailingTrivia(node.GetTrailingTrivia());
            }
            else
                return GenerateSimpleColor(doc, colorInfo, newColor);

            if (newNode == null || node == null) return root;
            // Leading and trailing trivia are copied from the old node, so surrounding spaces and
            // comments stay in place.
            newNode = newNode.WithLeadingTrivia(node.GetLeadingTrivia()).WithTrailingTrivia(node.GetTrailingTrivia());
            return root.ReplaceNode(node, newNode);
        }
        private SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            // Climbs while the node is the right-hand Name of a member access. For
            // SystemColors.ControlColor, the node starts at ControlColor and ends as the whole
            // member access.
            while (node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node)
                node = node.Parent;
            ExpressionSyntax replaceNode = node as ExpressionSyntax;

            // Blocks the caller until the semantic model is ready.
            SemanticModel semanticModel = TaskExt.WaitForResult(document.GetSemanticModelAsync(), CancellationToken.None);
            if (semanticModel == null)
                return null;

            TypeInfo expressionTypeInfo = semanticModel.GetTypeInfo(replaceNode);
            var type = expressionTypeInfo.Type;
            if (type == null)
                return null;

            // The replacement's qualifier is the expression's own type, displayed as briefly as
            // the code at that position allows. For example, it is Color when System.Windows.Media
            // is imported.
            ExpressionSyntax parsedExpression = SyntaxFactory.ParseExpression(type.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));

            // Names are looked up with the System.Windows.Media colors provider. An empty result
            // means the color has no name there and is written numerically.
            string colorName = SystemWindowsMediaColorsProvider.GetName(newColor.Color);

            SyntaxNode newNode = null;
            if (string.IsNullOrEmpty(colorName)) {
                ArgumentListSyntax arguments = SystemDrawingColorProvider.GetArguments(newColor.Color, false);

                string methodName = "FromArgb";
                // When the argument list has three entries the call is written as FromRgb; any
                // other count keeps FromArgb.
                if (arguments.Arguments.Count == 3)
                    methodName = "FromRgb";

                newNode = SystemDrawingColorProvider.GetInvocation(parsedExpression, arguments, methodName);
            }
            else {
                IAssemblySymbol colorTypeAssembly = type.ContainingAssembly;
                if (colorTypeAssembly == null)
                    return root;
                // The Colors type is looked up in the same assembly as the expression's type. If
                // it is absent, the tree is returned unchanged.
                INamedTypeSymbol expTypeSymbol = colorTypeAssembly.GetTypeByMetadataName("System.Windows.Media.Colors");
                if (expTypeSymbol == null)
                    return root;

                parsedExpression = SyntaxFactory.ParseExpression(expTypeSymbol.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
                newNode = GetMemberAccess(parsedExpression, colorName);
            }

            newNode = newNode.WithLeadingTrivia(replaceNode.GetLeadingTrivia()).WithTrailingTrivia(replaceNode.GetTrailingTrivia());
            return root.ReplaceNode(replaceNode, newNode);
        }
        private bool IsValidNamedColor(string colorName) {
            // Null or empty names are rejected before the lookup.
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }

        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            // Both the dialog's color name and its color are passed on; GetRoot uses the name
            // first.
            return GetRoot(doc, colorInfo, newColor);
        }

    }
}
