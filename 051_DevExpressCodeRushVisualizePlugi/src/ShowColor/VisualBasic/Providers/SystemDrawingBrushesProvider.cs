/*
 * Finds Visual Basic identifiers that resolve to a property or field of the brush type this
 * provider targets, maps them to ARGB colors, and rewrites those references when a new color is
 * picked. GetColor accepts only identifier names and hands them to VisitIdentifierName, which
 * relies on Evaluate to check the symbol and look its name up in a static name-to-color table.
 * That table is built once by reflecting over System.Drawing.Brushes. ChangeColor goes through
 * GetRoot, which writes a Brushes member access when the chosen color has a brush name and
 * otherwise falls back to GenerateSimpleColor to build a New SolidBrush expression.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Reflection;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers
{
    /// <summary>
    /// MEF exports this class under the ColorProvider contract, so it is discovered by contract
    /// type rather than created directly.
    /// </summary>
    [
    Export(typeof(ColorProvider)),
    ]
    sealed class SystemDrawingBrushesProvider : BaseVisualBasicColorProvider
    {
        /// <summary>
        /// Static cache shared by every instance; it stays null until the first GetColorFromName
        /// call fills it.
        /// </summary>
        static Dictionary<string, ArgbColor> _NamedColors;

        public SystemDrawingBrushesProvider()
            : base("System.Drawing.Brushes", "System.Drawing.Brush")
        {
        }
        /// <summary>
        /// Example: for Brushes.Red the identifier Red resolves to a property whose containing
        /// type's full name matches ContainingTypeName, so the name "Red" is looked up in the
        /// table.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression)
        {
            SymbolInfo symbolInfo = semantic.GetSymbolInfo(expression);
            ISymbol iSymbol = symbolInfo.Symbol;
            if (iSymbol == null)
                return null;
            // Rejects methods, locals and other symbols that merely share a brush's name.
            if (iSymbol.Kind != SymbolKind.Property && iSymbol.Kind != SymbolKind.Field)
                return null;
            INamedTypeSymbol containingType = iSymbol.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            if (GetFullName(containingType) != ContainingTypeName)
                return null;
            string colorName = iSymbol.Name;
            if (string.IsNullOrEmpty(colorName))
                return null;
            return GetColorFromName(colorName);
        }

        /// <summary>
        /// Uses the default string comparer, so the lookup is case-sensitive and "red" returns
        /// null.
        /// </summary>
        ArgbColor GetColorFromName(string colorName)
        {
            Dictionary<string, ArgbColor> namedColors = _NamedColors;
            if (namedColors == null)
            {
                namedColors = new Dictionary<string, ArgbColor>();
                foreach (NamedColorInfo nameColor in GetNamedColors())
                {
                    ArgbColor color = nameColor.Color;
                    // Assigning through the indexer lets a repeated name overwrite the earlier
                    // entry instead of throwing.
                    namedColors[nameColor.Name] = color;
                }
                _NamedColors = namedColors;
            }
            ArgbColor result;
            if (namedColors.TryGetValue(colorName, out result))
                return result;
            return null;
        }
        /// <summary>
        /// The recorded span covers only the identifier, e.g. "Red" in Brushes.Red; GetRoot and
        /// GenerateSimpleColor later locate the node again from that span.
        /// </summary>
        ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node)
        {
            ArgbColor color = Evaluate(semantic, node);
            if (color == null)
                return null;
            SymbolInfo symbolInfo = semantic.GetSymbolInfo(node);
            ISymbol iSymbol = symbolInfo.Symbol;
            if (iSymbol == null)
                return null;
            INamedTypeSymbol containingType = iSymbol.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            TextSpan containingTypeReferenceSpan = node.Span;
            return new ColorInfo(color, containingTypeReferenceSpan, Name);
        }
        /// <summary>
        /// Any node kind other than IdentifierName yields null, including the member access that
        /// contains the identifier.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node)
        {
            if (node == null)
                return null;
            if (node.Kind() != SyntaxKind.IdentifierName)
                return null;
            return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
        }

        /// <summary>
        /// Linear reverse lookup that enumerates the reflected brushes again on every call; returns
        /// the first matching name, or an empty string when no brush has that color.
        /// </summary>
        string GetName(ArgbColor color)
        {
            foreach (NamedColorInfo nameColor in GetNamedColors())
            {
                ArgbColor argbColor = nameColor.Color;
                if (color == argbColor)
                    return nameColor.Name;
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads the public properties typed Brush, fetches each static value with a null target,
        /// and casts it to SolidBrush to get its color; results are yielded lazily.
        /// </summary>
        IEnumerable<NamedColorInfo> GetNamedColors()
        {
            PropertyInfo[] properties = typeof(Brushes).GetProperties();
            foreach (PropertyInfo pi in properties)
            {
                if (pi.PropertyType == typeof(Brush))
                {
                    SolidBrush br = (SolidBrush)pi.GetValue(null);
                    Color color = br.Color;
                    yield return new NamedColorInfo() { Color = ArgbColor.FromGdiColor(color), Name = pi.Name };
                }
            }
        }
        /// <summary>
        /// Returns null when no syntax root is available without parsing, and the unchanged root
        /// when the span no longer finds an identifier.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ColorDialogResult newColor)
        {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode identifier = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            if (!(identifier is IdentifierNameSyntax))
                return root;
            MemberAccessExpressionSyntax memberAccess = identifier.Parent as MemberAccessExpressionSyntax;
            SyntaxNode contextNode = memberAccess as SyntaxNode ?? identifier;
            // Widens the replaced node to an enclosing invocation, at most two levels, so the whole
            // call is replaced; a member used on the brush stays.
            if (contextNode.Parent is InvocationExpressionSyntax)
            {
                contextNode = contextNode.Parent;
                if (contextNode.Parent is InvocationExpressionSyntax)
                    contextNode = contextNode.Parent;
            }
            // When the identifier is the Name part of a member access, its qualifier becomes the
            // base of the new access, so Brushes.Red turns into Brushes.Blue.
            ExpressionSyntax invokeExpression = memberAccess;
            if (memberAccess != null && memberAccess.Name == identifier)
                invokeExpression = memberAccess.Expression;
            // TrackNodes returns a new tree, so the tracked contextNode must be mapped into it
            // with GetCurrentNode before it can be replaced there.
            SyntaxNode newRoot = root.TrackNodes(identifier, contextNode);
            // A name chosen in the dialog wins; otherwise the color is reverse-looked up among the
            // brushes.
            string name = newColor.ColorName;
            if (string.IsNullOrEmpty(name))
                name = GetName(newColor.Color);
            SyntaxNode newConstruct = null;
            // Only names present in the Brushes table produce a member access; an unnamed custom
            // ARGB color goes to GenerateSimpleColor instead.
            if (IsValidNamedColor(name))
                newConstruct = GetMemberAccess(invokeExpression, name);
            else
                return GenerateSimpleColor(doc, colorInfo, newColor);
            if (newConstruct == null || contextNode == null)
                return root;
            // Copying the replaced node's trivia keeps the surrounding whitespace and comments in
            // place.
            newConstruct = newConstruct.WithTrailingTrivia(contextNode.GetTrailingTrivia());
            newConstruct = newConstruct.WithLeadingTrivia(contextNode.GetLeadingTrivia()).WithTrailingTrivia(contextNode.GetTrailingTrivia());
            SyntaxNode newConstructContextNode = newRoot.GetCurrentNode(contextNode);
            newRoot = newRoot.ReplaceNode(newConstructContextNode, newConstruct);
            return newRoot;
        }
        SyntaxNode GenerateSimpleColor(Document document, ColorInfo colorInfo, ColorDialogResult newColor)
        {
            SyntaxNode root;
            if (!document.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode node = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            // Climbs through the member accesses that name the brush, so the whole qualified brush
            // reference, such as System.Drawing.Brushes.Red, is replaced and not just the identifier.
            while (node.Parent is MemberAccessExpressionSyntax && ((MemberAccessExpressionSyntax)node.Parent).Name == node)
                node = node.Parent;
            ExpressionSyntax contextNode = node as ExpressionSyntax;
            // Blocks until the semantic model is ready.
            SemanticModel semanticModel = document.GetSemanticModelAsync().WaitForResult();
            if (semanticModel == null)
                return null;
            Microsoft.CodeAnalysis.TypeInfo typeInfo = semanticModel.GetTypeInfo(contextNode);
            ITypeSymbol containingType = typeInfo.Type;
            if (containingType == null)
                return null;
            if (containingType.ContainingAssembly == null)
                return null;

            // Color is resolved from the compilation, and ToMinimalDisplayString at the reference
            // position gives "Color" where System.Drawing is imported and a longer qualified name
            // otherwise.
            INamedTypeSymbol colorTypeSymbol = semanticModel.Compilation.GetTypeByMetadataName("System.Drawing.Color");
            if (colorTypeSymbol == null)
                return null;
            ExpressionSyntax colorConstruct = SyntaxFactory.ParseExpression(
                colorTypeSymbol.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
            // A known color name becomes Color.Name; otherwise a Color.FromArgb call is built from
            // the arguments SystemDrawingColorProvider derives from the color.
            string colorName = SystemDrawingColorProvider.GetName(newColor.Color);
            ExpressionSyntax expressionConstruct = null;
            if (string.IsNullOrEmpty(colorName))
                expressionConstruct = SystemDrawingColorProvider.GetInvocation(colorConstruct, SystemDrawingColorProvider.GetArguments(newColor.Color, false), "FromArgb");
            else
                expressionConstruct = GetMemberAccess(colorConstruct, colorName);
            // SolidBrush is looked up in the assembly that defines the replaced expression's type,
            // not through the whole compilation.
            INamedTypeSymbol solidBrushTypeSymbol = containingType.ContainingAssembly.GetTypeByMetadataName("System.Drawing.SolidBrush");
            if (solidBrushTypeSymbol == null)
                return null;
            TypeSyntax solidBrushType = SyntaxFactory.ParseTypeName(solidBrushTypeSymbol.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
            if (solidBrushType == null)
                return null;
            // Wraps the color expression as the single argument of New SolidBrush(...) and
            // normalizes its spacing with four-space indentation.
            expressionConstruct = SyntaxFactory.ObjectCreationExpression(solidBrushType)
                .WithArgumentList(
                    SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(SyntaxFactory.SimpleArgument(expressionConstruct))))
                .NormalizeWhitespace("    ");
            expressionConstruct = expressionConstruct.WithLeadingTrivia(contextNode.GetLeadingTrivia()).WithTrailingTrivia(contextNode.GetTrailingTrivia());
            return root.ReplaceNode(contextNode, expressionConstruct);
        }

        /// <summary>
        /// A name counts as valid only if it is a key of the reflected Brushes table.
        /// </summary>
        bool IsValidNamedColor(string colorName)
        {
            if (string.IsNullOrEmpty(colorName))
                return false;
            return GetColorFromName(colorName) != null;
        }
        /// <summary>
        /// Returns the rewritten root, the original root when nothing could be replaced, or null
        /// when no root or semantic model was available.
        /// </summary>
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor)
        {
            return GetRoot(doc, colorInfo, newColor);
        }
    }
}
