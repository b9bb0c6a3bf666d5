/*
 * Recognizes C# calls to the static Windows.UI.Color.FromArgb whose four arguments are
 * compile-time integer constants, and reports the color together with the span of the called
 * method's name; it can also rewrite such a call to a newly chosen color. GetColor passes
 * invocations to VisitInvocationExpression, which uses Evaluate to resolve the method by display
 * name, pick the arguments by name or position, and turn each constant into an int. ChangeColor
 * relies on GetRoot, which finds the node again from the stored span and widens it to the whole
 * call. It then swaps that call for a Windows.UI.Colors member when the ARGB matches a named
 * System.Windows.Media.Colors property, or otherwise for a new FromArgb call with literal
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using DevExpress.CodeRush.Platform;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;


namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    /// <summary>
    /// The MEF export makes this class discoverable as a ColorProvider.
    /// </summary>
    [Export(typeof(ColorProvider))]
    sealed class WindowsUIColorProvider : BaseColorProvider {
        const string STR_SystemWindowsMediaColor = "Windows.UI.Color";
        public WindowsUIColorProvider()
            : base("Windows.UI.Color", "Windows.UI.Color") {
        }

        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if(name == null)
                return false;
            var symbol = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(symbol);
        }

        /// <summary>
        /// Joins the symbol's display parts up to the first "(", so a method display of the form
        /// Type.Method(params) yields just the qualified Type.Method text used for matching.
        /// </summary>
        static string GetFullName(ISymbol symbol) {
            var parts = symbol.ToDisplayParts();
            var builder = new System.Text.StringBuilder(parts.Length);
            for(int i = 0; i < parts.Length; i++) {
                string part = parts[i].ToString();
                if(part == "(")
                    break;
                builder.Append(part);
            }
            return builder.ToString();
        }

        ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression) {
            var methodExpression = expression.Expression;
            if(methodExpression == null)
                return null;
            var symbol = semantic.GetSymbolInfo(methodExpression).Symbol;
            // Unresolved symbols, non-methods and instance methods all yield null, so only static
            // factory calls are considered.
            if(symbol == null || symbol.Kind != SymbolKind.Method || symbol.IsStatic == false)
                return null;
            string name = GetFullName(symbol);
            var arguments = expression.ArgumentList;
            if(arguments == null)
                return null;
            var args = arguments.Arguments;
            // Only this exact qualified name is evaluated; any other static method returns null.
            if(name == "Windows.UI.Color.FromArgb")
                return FromSystemDrawingColorFromArgb(semantic, args);
            return null;
        }

        ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments) {
            // Exactly four arguments are required. This check also guarantees that the positional
            // fallback indexes 0 to 3 in GetArgumentValueByIndexOrName stay in range.
            if(arguments.Count != 4)
                return null;
            // Channel order is a, r, g, b, so FromArgb(255, 10, 20, 30) gives alpha 255, red 10,
            // green 20 and blue 30.
            var alpha = GetArgumentValueByIndexOrName(arguments, 0, "a");
            var red = GetArgumentValueByIndexOrName(arguments, 1, "r");
            var green = GetArgumentValueByIndexOrName(arguments, 2, "g");
            var blue = GetArgumentValueByIndexOrName(arguments, 3, "b");
            if(alpha == null || red == null || green == null || blue == null)
                return null;
            int argbValueAlpha, argbValueRed, argbValueGreen, argbValueBlue;
            // Any argument that is not an accepted integer constant makes the whole color unknown.
            if(TryEvaluateIntegerValue(semantic, alpha, out argbValueAlpha) == false ||
                TryEvaluateIntegerValue(semantic, red, out argbValueRed) == false ||
                TryEvaluateIntegerValue(semantic, green, out argbValueGreen) == false ||
                TryEvaluateIntegerValue(semantic, blue, out argbValueBlue) == false)
                return null;
            return new ArgbColor(argbValueAlpha, argbValueRed, argbValueGreen, argbValueBlue);
        }

        /// <summary>
        /// A named argument matching the parameter name wins wherever it sits. In FromArgb(r: 1, a:
        /// 2, g: 3, b: 4), the lookup for "a" returns the second argument's expression, 2. Without
        /// a matching name, the argument at the given position is used.
        /// </summary>
        ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name) {
            for(int i = 0; i < arguments.Count; i++) {
                var arg = arguments[i];
                var nameColon = arg?.NameColon?.Name;
                if(nameColon == null)
                    continue;
                if(nameColon.Identifier.ValueText == name)
                    return arg.Expression;
            }
            return arguments[index].Expression;
        }

        /// <summary>
        /// Succeeds only for constants whose boxed type is sbyte, byte, short, ushort or int.
        /// Constants of other types, such as long, uint, char or double, and non-constant
        /// expressions return false with argbValue left at -1.
        /// </summary>
        bool TryEvaluateIntegerValue(SemanticModel semantic, ExpressionSyntax expression, out int argbValue) {
            argbValue = -1;
            if(expression == null)
                return false;
            var optionalConstantValue = semantic.GetConstantValue(expression);
            if(optionalConstantValue.HasValue == false)
                return false;
            object constantValue = optionalConstantValue.Value;
            if(constantValue == null)
                return false;
            // The switch reads the runtime type code of the boxed constant, and each cast unboxes
            // that exact type before widening to int.
            switch(Type.GetTypeCode(constantValue.GetType())) {
                case TypeCode.SByte:
                    argbValue = (sbyte)constantValue; return true;
                case TypeCode.Byte:
                    argbValue = (byte)constantValue; return true;
                case TypeCode.Int16:
                    argbValue = (short)constantValue; return true;
                case TypeCode.UInt16:
                    argbValue = (ushort)constantValue; return true;
                case TypeCode.Int32:
                    argbValue = (int)constantValue; return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The color is evaluated first, and then the call must resolve to a method whose
        /// containing type is not an error type. The reported span covers only the method's simple
        /// name: "FromArgb" in Color.FromArgb(...) or in a bare FromArgb(...). Any other callee
        /// shape returns null.
        /// </summary>
        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node) {
            var argbValue = Evaluate(semantic, node);
            if(argbValue == null)
                return null;
            var symbolInfo = semantic.GetSymbolInfo(node).Symbol;
            if(symbolInfo == null)
                return null;
            var containingType = symbolInfo.ContainingType;
            if(containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            SimpleNameSyntax finalName = null;
            if(node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression))
                finalName = ((MemberAccessExpressionSyntax)node.Expression).Name;
            else if(node.Expression.IsKind(SyntaxKind.IdentifierName))
                finalName = node.Expression as IdentifierNameSyntax;
            if(finalName == null) return null;
            var span = finalName.Span;
            return new ColorInfo(argbValue, span, Name);
        }
        /// <summary>
        /// Entry point for each syntax node; only invocation expressions can produce a color.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null) return null;
            if(node.Kind() == SyntaxKind.InvocationExpression)
                return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
            return null;
        }
        /// <summary>
        /// Scans the named colors in the order reflection returns them and compares all four
        /// channels, including alpha. The first match wins, and no match gives string.Empty, which
        /// GetRoot treats as "emit FromArgb".
        /// </summary>
        internal static string GetName(ArgbColor color) {
            foreach(var namedColor in GetNamedColors()) {
                var knowColor = namedColor.Color;
                if(color.Alpha == knowColor.A && color.Red == knowColor.R && color.Green == knowColor.G && color.Blue == knowColor.B)
                    return namedColor.Name;
            }
            return string.Empty;
        }
        /// <summary>
        /// Reflects over the public properties of System.Windows.Media.Colors on every call. It
        /// keeps only those typed as Color and reads each static value with a null target.
        /// </summary>
        static System.Collections.Generic.IEnumerable<NamedColorInfo> GetNamedColors() {
            var colors = typeof(System.Windows.Media.Colors).GetProperties();
            foreach(var field in colors)
                if(field.PropertyType == typeof(System.Windows.Media.Color))
                    yield return new NamedColorInfo {
                        Color = (System.Windows.Media.Color)field.GetValue(null, null),
                        Name = field.Name
                    };
        }
        /// <summary>
        /// Returns the new document root. It returns the unchanged root when the node at the stored
        /// span is not an identifier or a named-color lookup cannot be resolved, and null when the
        /// document has no syntax root.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ArgbColor newColor) {
            SyntaxNode root;
            if(doc.TryGetSyntaxRoot(out root) == false)
                return null;
            var tracker = root;
            SyntaxNode colorIdentifierNode = tracker.FindNode(colorInfo.ContainingTypeReferenceSpan, false, false);
            if(colorIdentifierNode is IdentifierNameSyntax == false)
                return root;
            // When the identifier is the Name of a member access, as with FromArgb in
            // Color.FromArgb, the qualifier becomes the left side (Color). A bare identifier
            // leaves the qualifier null.
            var memberAccess = colorIdentifierNode.Parent as MemberAccessExpressionSyntax;
            SyntaxNode invocationNode = memberAccess ?? colorIdentifierNode;
            ExpressionSyntax qualifier = memberAccess;
            if(memberAccess != null && memberAccess.Name == colorIdentifierNode)
                qualifier = memberAccess.Expression;
            // Widens to the full call. For Color.FromArgb(1, 2, 3, 4), the path goes from FromArgb
            // to Color.FromArgb and then to the invocation; the second step covers an identifier
            // whose parent chain goes through a member access first.
            var parent = invocationNode.Parent;
            if(parent is InvocationExpressionSyntax || parent is MemberAccessExpressionSyntax) {
                invocationNode = parent;
                if(invocationNode.Parent is InvocationExpressionSyntax)
                    invocationNode = invocationNode.Parent;
            }
            // TrackNodes returns a new root, so the invocation must be looked up again with
            // GetCurrentNode before replacing it.
            tracker = root.TrackNodes(colorIdentifierNode, invocationNode);
            var colorName = GetName(newColor);
            SyntaxNode newNode = null;
            // With no named match, a new FromArgb call with literal ARGB arguments is built on the
            // same qualifier.
            if(string.IsNullOrEmpty(colorName)) {
                newNode = GetInvocation(qualifier, GetArguments(newColor));
            } else {
                // The semantic model is fetched and waited for here, because only the named-color
                // branch needs it.
                var semantic = doc.GetSemanticModelAsync().WaitForResult();
                if(semantic == null)
                    return root;
                var expression = invocationNode as ExpressionSyntax;
                var symbol = semantic.GetTypeInfo(expression).Type;
                if(symbol == null || symbol.Kind == SymbolKind.ErrorType)
                    return root;
                if(symbol.ContainingAssembly == null)
                    return root;
                // Without Windows.UI.Colors in the project's compilation, the document is left
                // unchanged even though a named color matched.
                var colorType = doc.Project.GetCompilationAsync().WaitForResult()?.GetTypeByMetadataName("Windows.UI.Colors");
                if(colorType == null)
                    return root;
                // The minimal display string at the call's position gives the shortest type name
                // that the surrounding usings allow, for example "Colors" instead of
                // "Windows.UI.Colors".
                var typeName = SyntaxFactory.ParseTypeName(colorType.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start));
                newNode = GetMemberAccess(typeName, colorName);
            }
            if(newNode == null || invocationNode == null)
                return root;
            // Copying the old call's leading and trailing trivia keeps the surrounding
            // indentation, line breaks and comments.
            newNode = newNode
                .WithLeadingTrivia(invocationNode.GetLeadingTrivia())
                .WithTrailingTrivia(invocationNode.GetTrailingTrivia());
            var oldNode = tracker.GetCurrentNode(invocationNode);
            return tracker.ReplaceNode(oldNode, newNode);
        }

        /// <summary>
        /// Builds qualifier.ColorName and normalizes its whitespace, since SyntaxFactory output
        /// carries no formatting.
        /// </summary>
        SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            var name = SyntaxFactory.IdentifierName(colorName);
            var memberAccess = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, qualifier, name);
            return memberAccess.NormalizeWhitespace();
        }

        /// <summary>
        /// A null qualifier produces a bare FromArgb(...) call; otherwise it produces
        /// qualifier.FromArgb(...).
        /// </summary>
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args) {
            ExpressionSyntax expression = null;
            var name = SyntaxFactory.IdentifierName("FromArgb");
            if(memberAcces == null)
                expression = name;
            else
                expression = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, memberAcces, name);
            var insertObjectInvocation = SyntaxFactory.InvocationExpression(expression, args);
            return insertObjectInvocation.NormalizeWhitespace();
        }

        /// <summary>
        /// Arguments are emitted in a, r, g, b order, matching the positional order that
        /// FromSystemDrawingColorFromArgb reads.
        /// </summary>
        internal static ArgumentListSyntax GetArguments(ArgbColor color) {
            var empty = SyntaxFactory.ArgumentList();
            var args = new List<ArgumentSyntax>();
            args.Add(GetIntegerArgument(color.Alpha));
            args.Add(GetIntegerArgument(color.Red));
            args.Add(GetIntegerArgument(color.Green));
            args.Add(GetIntegerArgument(color.Blue));
            return empty.AddArguments(args.ToArray());
        }
        /// <summary>
        /// The literal's text is the number's ToString(), so 255 becomes the token "255" with no
        /// surrounding trivia.
        /// </summary>
        static ArgumentSyntax GetIntegerArgument(int number) {
            return SyntaxFactory.Argument(
                       SyntaxFactory.LiteralExpression(
                           SyntaxKind.NumericLiteralExpression,
                           SyntaxFactory.Literal(SyntaxFactory.TriviaList(), number.ToString(), number, SyntaxFactory.TriviaList())));
        }
        /// <summary>
        /// The color picked in the dialog replaces the call located by colorInfo.
        /// </summary>
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor.Color);
        }
        /// <summary>
        /// Pairs a reflected Colors property value with its property name for GetName.
        /// </summary>
        class NamedColorInfo {
            public System.Windows.Media.Color Color { get; set; }
            public string Name { get; set; }
        }
    }
}
