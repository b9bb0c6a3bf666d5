/*
 * Finds System.Windows.Media.Brushes properties in C# code, reports their color, and rewrites them
 * when a new color is picked. GetColor accepts identifier nodes, and Evaluate checks that each one
 * binds to a field or property of the type named ContainingTypeName. The color comes from a static
 * table filled by reading each SolidColorBrush property of Brushes through reflection. ChangeColor
 * maps the picked color to a Brushes name and swaps the reference. When no name fits,
 * GenerateSimpleColor replaces the whole member-access chain with a new SolidColorBrush built from
 * a Colors member or from a Color.FromArgb or FromRgb call.
 */
using System.ComponentModel.Composition;
using System.Windows.Media;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CodeGeneration;
using System.Collections.Immutable;
using CR = Microsoft.CodeAnalysis.CodeRefactorings;
using System.Reflection;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    /// <summary>
    /// Exported through MEF as a ColorProvider so a host composing ColorProvider parts discovers
    /// it.
    /// </summary>
    [Export(typeof(ColorProvider))]
    internal sealed class SystemWindowsMediaBrushes : BaseColorProvider {
        /// <summary>
        /// Name-to-ARGB table shared by all instances, keyed by Brushes property name and filled on
        /// the first GetColorFromName call.
        /// </summary>
        private static Dictionary<string, ArgbColor> _NamedColors;

        public SystemWindowsMediaBrushes() : base("System.Windows.Media.Brushes", "System.Windows.Media.SolidColorBrush") {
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
        /// Returns null unless the identifier binds to a field or property on the type whose
        /// display name equals ContainingTypeName. The identifier text alone then picks the color,
        /// so Red in Brushes.Red maps to the Color of the Brushes.Red brush.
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
        /// On first use, copies each brush's A, R, G and B bytes into an ArgbColor keyed by
        /// property name, letting a repeated name overwrite; unknown names return null.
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
        /// Joins the symbol's display parts up to the first "(" part, so a type yields its
        /// qualified display text such as System.Windows.Media.Brushes.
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
        /// Reports the identifier's own span, so for Brushes.Red only Red is covered.
        /// </summary>
        ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {

            ArgbColor color = Evaluate(semantic, node);
            if (color == null)
                return null;
            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if (symbol == null)
                return null;
            INamedTypeSymbol propertyContainerType = symbol.ContainingType;
            if (propertyContainerType == null || symbol.ContainingType.Kind == SymbolKind.ErrorType)
                return null;

            return new ColorInfo(color, node.Span, Name);
        }

        /// <summary>
        /// Member-access and other node kinds return null, so a qualified reference is found
        /// through its right-hand identifier.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null)
                return null;

            if (node.Kind() == SyntaxKind.IdentifierName)
                return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
            return null;
        }

        /// <summary>
        /// Returns the first property yielded by GetNamedColors whose color matches in all four
        /// channels. No match gives an empty string, which makes GetRoot fall back to
        /// GenerateSimpleColor.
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

        /// <summary>
        /// Keeps only properties typed SolidColorBrush; GetValue(null) reads them because the
        /// Brushes properties are static, and each brush's Color becomes the entry.
        /// </summary>
        IEnumerable<NamedColorInfo> GetNamedColors() {
            PropertyInfo[] properties = typeof(Brushes).GetProperties();
            foreach (var item in properties) {
                if (item.PropertyType == typeof(SolidColorBrush))
                    yield return new NamedColorInfo() { Color = ((SolidColorBrush)item.GetValue(null)).Color, Name = item.Name };
            }
        }

        /// <summary>
        /// Returns null when no syntax root is already available and the unchanged root when the
        /// span is not an identifier. When the new color has no Brushes name, it returns
        /// GenerateSimpleColor's result.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode oldRoot;
            if (!doc.TryGetSyntaxRoot(out oldRoot))
                return null;


            var oldRootTracked = oldRoot;
            SyntaxNode oldColorReference = oldRootTracked.FindNode(colorInfo.ContainingTypeReferenceSpan);
            if (!(oldColorReference is IdentifierNameSyntax))
                return oldRoot;

            MemberAccessExpressionSyntax memberAccess = oldColorReference.Parent as MemberAccessExpressionSyntax;
            SyntaxNode replaceableColorReference = memberAccess;
            if (replaceableColorReference == null)
                replaceableColorReference = oldColorReference;
            // For Brushes.Red with Blue picked, the prefix is Brushes and the new reference is
            // Brushes.Blue; without an enclosing member access the prefix stays null.
            ExpressionSyntax prefix = memberAccess;
            if (memberAccess != null && memberAccess.Name == oldColorReference)
                prefix = memberAccess.Expression;


            // Climbs over up to two invocations. A member used on the brush stays: in
            // Brushes.Red.Clone() only Brushes.Red is replaced.
            if (replaceableColorReference.Parent is InvocationExpressionSyntax) {
                replaceableColorReference = replaceableColorReference.Parent;
                if (replaceableColorReference.Parent is InvocationExpressionSyntax)
                    replaceableColorReference = replaceableColorReference.Parent;
            }

            // TrackNodes returns a new root, so tracking is what lets GetCurrentNode locate the
            // replaced node in that copy.
            oldRootTracked = oldRoot.TrackNodes(oldColorReference, replaceableColorReference);

            // A name from the dialog takes priority; otherwise the picked ARGB is matched back to
            // a Brushes property name.
            string colorName = newColor.ColorName;
            if (string.IsNullOrEmpty(colorName))
                colorName = GetName(newColor.Color);
            SyntaxNode newColorReference = null;
            if (IsValidNamedColor(colorName)) {
                newColorReference = GetMemberAccess(prefix, colorName);
            } else {
                // No Brushes property has this name or ARGB, so the reference is rewritten as a
                // new brush built from the raw color.
                return GenerateSimpleColor(doc, colorInfo, newColor);
            }
            if (newColorReference == null || replaceableColorReference == null)
                return oldRoot;

            // Copies the replaced node's surrounding whitespace and comments so formatting is
            // kept.
            newColorReference = newColorReference.WithLeadingTrivia(replaceableColorReference.GetLeadingTrivia()).WithTrailingTrivia(replaceableColorReference.GetTrailingTrivia());

            return oldRootTracked.ReplaceNode(oldRootTracked.GetCurrentNode(replaceableColorReference), newColorReference);  
        }

        /// <summary>
        /// Works on a fresh root from the document. It returns null when the root, the semantic
        /// model, the expression's type, that type's assembly or one of the needed types cannot be
        /// resolved.
        /// </summary>
        SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root))
                return null;

            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            // Climbs to the outermost enclosing member access; for Brushes.Red it stops at
            // Brushes.Red, which becomes the replaced expression.
            while (node != null) {
                if (node.Parent is MemberAccessExpressionSyntax) {
                    node = node.Parent;
                    continue;
                }
                break;
            }
            ExpressionSyntax membereAccess = node as ExpressionSyntax;
            if (membereAccess == null)
                return null;
            var semanticModel = document.GetSemanticModelAsync().WaitForResult();
            if (semanticModel == null)
                return null;
            // The expression's type decides which assembly is searched for Colors, Color and
            // SolidColorBrush; for Brushes.Red that is the assembly defining SolidColorBrush.
            var typeInfo = semanticModel.GetTypeInfo(membereAccess);

            ITypeSymbol type = typeInfo.Type;
            if (type == null)
                return null;
            var assembly = type.ContainingAssembly;
            if (assembly == null)
                return null;
            // A non-empty name from the Colors lookup selects a member such as Colors.Red; an
            // empty one falls back to building a Color from channel values.
            string colorValue = SystemWindowsMediaColorsProvider.GetName(newColor.Color);
            ExpressionSyntax expressionSyntax = null;
            string memberName = "System.Windows.Media.Colors";
            if (string.IsNullOrEmpty(colorValue))
                memberName = "System.Windows.Media.Color";
            var namedTypeSymbol = assembly.GetTypeByMetadataName(memberName);
            if (namedTypeSymbol == null)
                return null;
            // The minimal display string at the reference position gives the shortest name valid
            // there, such as Colors when System.Windows.Media is imported, and it is parsed back
            // into syntax.
            expressionSyntax = SyntaxFactory.ParseExpression(namedTypeSymbol.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start), 0, null, true);
            ExpressionSyntax argument = null;
            if (string.IsNullOrEmpty(colorValue)) {
                var arguments = SystemDrawingColorProvider.GetArguments(newColor.Color, false);
                string methodName = "FromArgb";
                // Three arguments from GetArguments call for FromRgb; any other count uses
                // FromArgb.
                if (arguments.Arguments.Count == 3)
                    methodName = "FromRgb";
                argument = SystemDrawingColorProvider.GetInvocation(expressionSyntax, arguments, methodName);
            } else {
                argument = GetMemberAccess(expressionSyntax, colorValue);
            }

            var actionType = assembly.GetTypeByMetadataName("System.Windows.Media.SolidColorBrush");
            if (actionType == null)
                return null;

            // SolidColorBrush's name is shortened for the same position before new
            // SolidColorBrush(argument) is built around the color expression.
            TypeSyntax colorSyntax = SyntaxFactory.ParseTypeName(actionType.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
            if (colorSyntax == null)
                return null;
            argument = SyntaxFactory.ObjectCreationExpression(colorSyntax, SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList(SyntaxFactory.Argument(argument))), null).NormalizeWhitespace("    ", false);
            // Carries over the replaced chain's trivia so surrounding formatting is unchanged.
            argument = argument.WithLeadingTrivia(membereAccess.GetLeadingTrivia()).WithTrailingTrivia(membereAccess.GetTrailingTrivia());
            return root.ReplaceNode(membereAccess, argument);
        }


        /// <summary>
        /// A non-empty name counts only when it is a key in the Brushes table.
        /// </summary>
        bool IsValidNamedColor(string colorName) {
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }

        /// <summary>
        /// Builds qualifier.Name with normalized whitespace, or a bare name when the qualifier is
        /// null.
        /// </summary>
        ExpressionSyntax GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            var colorSyntax = SyntaxFactory.IdentifierName(colorName);
            ExpressionSyntax result = colorSyntax;
            if (qualifier == null)
                return result;

            return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, qualifier, colorSyntax).NormalizeWhitespace("    ", false);
        }



        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
