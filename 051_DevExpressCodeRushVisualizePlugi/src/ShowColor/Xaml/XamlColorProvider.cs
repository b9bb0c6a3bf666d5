/*
 * Finds and edits color literals in XAML documents. GetColors walks the syntax nodes inside a span
 * and keeps XML text and XML string nodes whose text parses as a standard color name or a
 * #RRGGBB/#AARRGGBB value. It reports only those whose node or parent resolves to a symbol typed
 * as one of the names in colorNames. TryParseColor serves both detection and ChangeColor, which
 * rewrites a reported span with the dialog's color name or a generated hex string inside one undo
 * unit. The provider is exported through MEF and receives XamlServices by import, so that field is
 * set only after composition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Xaml;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.Xaml
{
    [Export(typeof(ColorProvider))]
    sealed class XamlColorProvider : ColorProvider
    {
        /// <summary>
        /// Full type names, as produced by GetFullName(true, false), that count as colors; both the
        /// System.Windows.Media and Windows.UI names are listed, including their
        /// Nullable&lt;Color&gt; forms, and matching is exact and case-sensitive.
        /// </summary>
        HashSet<string> colorNames;

        /// <summary>
        /// Filled by MEF composition; GetColors dereferences it without a null check, so the
        /// provider must be created through the container.
        /// </summary>
        [Import]
        IXamlLanguageServices XamlServices;

        public XamlColorProvider() : base("WpfColor", "WpfColor")
        {
            colorNames = new HashSet<string>();

            colorNames.Add("System.Windows.Media.Brush");
            colorNames.Add("System.Windows.Media.Color");
            colorNames.Add("System.Windows.Media.SolidColorBrush");
            colorNames.Add("System.Nullable<System.Windows.Media.Color>");

            colorNames.Add("Windows.UI.Xaml.Media.Brush");
            colorNames.Add("Windows.UI.Xaml.Media.SolidColorBrush");
            colorNames.Add("Windows.UI.Color");
            colorNames.Add("System.Nullable<Windows.UI.Color>");
        }

        /// <summary>
        /// Accepts a standard color name (after trimming) or a '#' followed by 6 or 8 hex digits;
        /// color is null whenever false is returned.
        /// </summary>
        bool TryParseColor(string s, out ArgbColor color)
        {
            color = null;

            if (string.IsNullOrWhiteSpace(s))
                return false;

            string colorName = s.Trim();

            if (StandardNamedColors.TryGetValue(colorName, out color))
                return true;

            if (!s.StartsWith("#"))
                return false;

            int len = s.Length;

            // The length includes the '#': 7 means RRGGBB and 9 means AARRGGBB; any other length,
            // such as a short #RGB form, is rejected.
            if (len != 7 && len != 9)
                return false;

            s = s.Substring(1);

            int iColor = 0;

            // Eight hex digits can exceed int.MaxValue; HexNumber parsing keeps them as a
            // two's-complement bit pattern, so #80FF0000 gives a negative int whose top byte is
            // still 0x80.
            if (!int.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iColor))
                return false;

            var netColor = Color.FromArgb(iColor);

            // With six digits the top byte of iColor is 0, which Color.FromArgb reads as alpha 0,
            // so alpha is forced to 255: #FF0000 becomes (255, 255, 0, 0).
            if (len == 7)
                color = new ArgbColor(255, netColor.R, netColor.G, netColor.B);
            else
                color = new ArgbColor(netColor.A, netColor.R, netColor.G, netColor.B);

            return true;
        }

        /// <summary>
        /// Keeps the dialog's color name when TryParseColor accepts it, so a named color stays a
        /// name, and otherwise writes the color as #AARRGGBB.
        /// </summary>
        public override void ChangeColor(ITextDocument doc, ColorInfo colorInfo, ColorDialogResult newColor)
        {
            string s = newColor.ColorName;
            ArgbColor c = newColor.Color;

            ArgbColor argbColorDummy;
            // Only the success of the parse matters; the parsed value is discarded. Example: Alpha
            // 255, Red 0, Green 128, Blue 255 gives "#FF0080FF".
            if (!TryParseColor(s, out argbColorDummy))
                s = "#" + c.Alpha.ToString("X2") + c.Red.ToString("X2") + c.Green.ToString("X2") + c.Blue.ToString("X2");

            TextSpan containingTypeReferenceSpan = colorInfo.ContainingTypeReferenceSpan;
            ITextBuffer textBuffer2 = doc.TextBuffer;
            // Delete and Insert are grouped under one parent undo so the whole replacement reverts
            // in a single undo step; CloseParentUndo must be paired with this call.
            var undo = textBuffer2.OpenParentUndo("ShowColor");

            // Deleting first and then inserting at the same Start places the new text exactly
            // where the old value began.
            doc.TextBuffer.Delete(containingTypeReferenceSpan.Start, containingTypeReferenceSpan.Length);
            doc.TextBuffer.Insert(containingTypeReferenceSpan.Start, s);

            textBuffer2.CloseParentUndo(undo);
        }

        /// <summary>
        /// Iterator method: nothing runs until enumeration, and each step blocks synchronously on
        /// the async semantic lookups. A null document, XAML document, syntax root or semantic
        /// model yields an empty sequence.
        /// </summary>
        public override IEnumerable<ColorInfo> GetColors(TextSpan span, ITextDocument document, string projectName)
        {
            if (document == null)
                yield break;

            XamlDocument doc = XamlServices.GetXamlDocument(document.FilePath, projectName);
            var root = doc?.GetSyntaxRoot();

            if (root == null)
                yield break;

            var semantic = doc.GetSemanticModelAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            if (semantic == null)
                yield break;

            foreach (var node in root.DescendantNodesAndSelf(span))
            {
                SyntaxTokenList tokens;

                // The XAML tree uses Visual Basic XML node kinds, so only XmlText and XmlString
                // nodes are candidates; every other node is skipped.
                switch (Microsoft.CodeAnalysis.VisualBasic.VisualBasicExtensions.Kind(node))
                {
                    case Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.XmlText:
                        tokens = ((Microsoft.CodeAnalysis.VisualBasic.Syntax.XmlTextSyntax)node).TextTokens;
                        break;
                    case Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.XmlString:
                        tokens = ((Microsoft.CodeAnalysis.VisualBasic.Syntax.XmlStringSyntax)node).TextTokens;
                        break;
                    default:
                        continue;
                }

                ArgbColor argbColor = null;

                // Nodes with no text tokens, such as an empty quoted value, are skipped before
                // parsing.
                if (!tokens.Any())
                    continue;

                string tokensStr = tokens.ToString();

                if (!TryParseColor(tokensStr, out argbColor))
                    continue;

                // The parent must resolve to some declaration before the type test runs; the
                // symbol itself is not used further.
                var parentDeclaration = semantic.FindDeclarationAsync(node.Parent).ConfigureAwait(false).GetAwaiter().GetResult();

                if (parentDeclaration == null)
                    continue;

                // The node is accepted if either it or its parent resolves to a type whose full
                // name is in colorNames.
                if (!IsColor(node, semantic) && !IsColor(node.Parent, semantic))
                    continue;

                // The reported span covers the text tokens, not the whole node.
                yield return new ColorInfo(argbColor, tokens.Span, Name);
            }
        }

        /// <summary>
        /// Resolves node to its declaration, takes the declared type through GetTypeFromSymbol and
        /// tests its full name against colorNames; an unresolved symbol, a null type or an empty
        /// name returns false.
        /// </summary>
        bool IsColor(SyntaxNode node, DevExpress.CodeAnalysis.Xaml.DocumentSemanticModel semantic)
        {
            var parentDeclaration = semantic.FindDeclarationAsync(node).ConfigureAwait (false).GetAwaiter().GetResult();

            if (parentDeclaration == null)
                return false;

            var parentType = GetTypeFromSymbol(parentDeclaration);
            var parentFullName = parentType?.GetFullName(true, false);

            return !string.IsNullOrEmpty(parentFullName) && colorNames.Contains(parentFullName);
        }

        /// <summary>
        /// A named type is returned as itself and a property yields its declared type. A property
        /// without a containing type is accepted only when it is an error property symbol, and
        /// every other symbol kind gives null.
        /// </summary>
        static Microsoft.CodeAnalysis.ITypeSymbol GetTypeFromSymbol(ISymbol parentDeclaration)
        {
            switch (parentDeclaration.Kind)
            {
                case Microsoft.CodeAnalysis.SymbolKind.NamedType:
                    return parentDeclaration as Microsoft.CodeAnalysis.ITypeSymbol;
                case Microsoft.CodeAnalysis.SymbolKind.Property:
                    Microsoft.CodeAnalysis.IPropertySymbol propSymbol = parentDeclaration as Microsoft.CodeAnalysis.IPropertySymbol;
                    if (propSymbol != null && (propSymbol.ContainingType != null || propSymbol.IsErrorPropertySymbol()))
                        return propSymbol.Type;
                    else
                        return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same string that XamlColorSearcher passes to ColorServices.GetProviders.
        /// </summary>
        public override string Language { get { return @"XAML"; } }
    }
}
