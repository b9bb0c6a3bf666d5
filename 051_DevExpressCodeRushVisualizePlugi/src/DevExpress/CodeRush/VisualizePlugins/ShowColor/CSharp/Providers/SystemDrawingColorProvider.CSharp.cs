/*
 * Finds System.Drawing.Color values in C# syntax and rewrites them. GetColor accepts an identifier
 * or an invocation. An identifier that names a field or property of System.Drawing.Color is turned
 * into a color through ColorConverter. A static call to Color.FromArgb or Color.FromName is
 * evaluated from its literal or constant arguments. The resulting ArgbColor is wrapped in a
 * ColorInfo with the span of the identifier or method name. ChangeColor goes the other way: it
 * finds the identifier at the ColorInfo's ContainingTypeReferenceSpan, widens it to the whole
 * color expression, and replaces that with a named member such as Color.Blue when a named Color
 * property has exactly the new ARGB value, or with a FromArgb call otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers {
    /// <summary>
    /// Exported through MEF under the ColorProvider contract.
    /// </summary>
    [Export(typeof(ColorProvider))]
    internal sealed class SystemDrawingColorProvider : BaseColorProvider {
        /// <summary>
        /// Fully qualified name that GetFullName of a member's containing type must equal, so only
        /// members declared on System.Drawing.Color itself count.
        /// </summary>
        private const string STR_SystemDrawingColor = "System.Drawing.Color";

        public SystemDrawingColorProvider()
            : base(STR_SystemDrawingColor, STR_SystemDrawingColor) { }

        /// <summary>
        /// Walks a member-access chain from the outermost access inward, testing each right-hand
        /// name and finally the leftmost simple name against type. For System.Drawing.Color.Red
        /// with type Color, Red fails, then Color matches and its identifier span is returned. With
        /// no match, or when expression is not a member access, the default empty TextSpan is
        /// returned.
        /// </summary>
        TextSpan GetColorSpan(SemanticModel semantic, ExpressionSyntax expression, ITypeSymbol type) {
            var a = expression as MemberAccessExpressionSyntax;
            while (a != null) {
                var name = a.Name;
                if (IsColorTypeReference(semantic, name, type)) {
                    return name.Identifier.Span;
                }
                var innerA = a.Expression as MemberAccessExpressionSyntax;
                if (innerA == null) {
                    var name2 = a.Expression as SimpleNameSyntax;
                    if (IsColorTypeReference(semantic, name2, type)) {
                        return name2.Identifier.Span;
                    }
                }
                a = innerA;
            }
            return new TextSpan();
        }
        /// <summary>
        /// Resolves name through the semantic model and compares the bound symbol with type, so a
        /// null name or an unresolved symbol gives false.
        /// </summary>
        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if (name == null)
                return false;
            var a = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(a);
        }
        /// <summary>
        /// Dispatches on the runtime syntax kind, because FromArgb's baseColor argument arrives as
        /// a plain ExpressionSyntax. Only invocations and member accesses are handled, so a bare
        /// identifier gives null here.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, ExpressionSyntax expression) {
            if (expression is InvocationExpressionSyntax)
                return Evaluate(semantic, expression as InvocationExpressionSyntax);
            if (expression is MemberAccessExpressionSyntax)
                return Evaluate(semantic, expression as MemberAccessExpressionSyntax);
            return null;
        }
        /// <summary>
        /// Accepts Color.X only when X binds to a field or property whose containing type's full
        /// name is System.Drawing.Color. The member's own identifier text is then looked up as a
        /// color name.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, MemberAccessExpressionSyntax expression) {
            var symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null)
                return null;
            if (!(symbol.Kind == SymbolKind.Field || symbol.Kind == SymbolKind.Property))
                return null;
            var containingType = symbol.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            if (GetFullName(containingType) != STR_SystemDrawingColor)
                return null;
            var name = expression.Name;
            if (name == null)
                return null;
            string colorName = name.Identifier.ValueText;
            return GetColorFromName(colorName);
        }

        /// <summary>
        /// Runs the same checks as the member-access overload and is reached from GetColor for each
        /// identifier. In Color.Red the identifier Red passes, while Color binds to a type and
        /// FromArgb to a method, so both give null.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            var symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null)
                return null;
            if (!(symbol.Kind == SymbolKind.Field || symbol.Kind == SymbolKind.Property))
                return null;
            var containingType = symbol.ContainingType;
            if (containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;
            if (GetFullName(containingType) != STR_SystemDrawingColor)
                return null;
            var colorName = expression.Identifier.ValueText;
            return GetColorFromName(colorName);
        }
        /// <summary>
        /// Maps a member name to ARGB through ColorConverter with the invariant culture. Empty is
        /// excluded up front, and a trailing Color suffix is cut, so a name like AbcColor is
        /// converted as Abc. Any exception from the converter or the cast yields null.
        /// </summary>
        private ArgbColor GetColorFromName(string colorName) {
            try {
                if (colorName == "Empty")
                    return null;
                if (colorName.EndsWith("Color"))
                    colorName = colorName.Substring(0, colorName.Length - "Color".Length);
                var colorConverter = new System.Drawing.ColorConverter();
                var value = colorConverter.ConvertFromInvariantString(colorName);
                if (value == null)
                    return null;
                var color = (System.Drawing.Color)value;
                return new ArgbColor(color.A, color.R, color.G, color.B);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Joins the symbol's default display parts up to the first opening parenthesis, which
        /// drops a method's parameter list. For example, System.Drawing.Color.FromArgb(int, int,
        /// int) becomes System.Drawing.Color.FromArgb, the form the comparisons here expect.
        /// </summary>
        private static string GetFullName(ISymbol symbol) {
            var p = symbol.ToDisplayParts();
            var sb = new System.Text.StringBuilder(p.Length);
            for (int i = 0; i < p.Length; i++) {
                var s = p[i].ToString();
                if (s == "(") break;
                sb.Append(s);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Accepts only static methods with a nonempty argument list, then picks the evaluator by
        /// the method's full name. All FromArgb overloads share one branch and are told apart by
        /// argument count.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression) {
            var memberAccess = expression.Expression;
            if (memberAccess == null)
                return null;
            var symbol = semantic.GetSymbolInfo(memberAccess).Symbol;
            if (symbol == null || symbol.Kind != SymbolKind.Method || !symbol.IsStatic)
                return null;
            string fullName = GetFullName(symbol);
            var argList = expression.ArgumentList;
            if (argList == null)
                return null;
            var args = argList.Arguments;
            if (args.Count == 0)
                return null;
            switch (fullName) {
            case "System.Drawing.Color.FromArgb":
                return FromSystemDrawingColorFromArgb(semantic, args);
            case "System.Drawing.Color.FromName":
                return FromSystemDrawingColorFromName(semantic, args);
            default:
                return null;
            }
        }
        /// <summary>
        /// Reads the single argument as a string literal, or as a string-typed constant field or
        /// constant local. Any other expression leaves the name empty and gives null. The name goes
        /// to Color.FromName, and its components are used as returned, without checking that the
        /// name is known.
        /// </summary>
        ArgbColor FromSystemDrawingColorFromName(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> args) {
            if (args.Count != 1)
                return null;
            var value = args[0].Expression;
            if (value == null)
                return null;
            string colorName = string.Empty;
            if (value.IsKind(SyntaxKind.StringLiteralExpression)) {
                colorName = ((value as LiteralExpressionSyntax).Token.ValueText);
            } else {
                var type = semantic.GetTypeInfo(value).Type;
                if (type == null || type.SpecialType != SpecialType.System_String)
                    return null;
                var symbol = semantic.GetSymbolInfo(value).Symbol;
                var fieldSymbol = symbol as IFieldSymbol;
                if (fieldSymbol != null && fieldSymbol.ConstantValue != null) {
                    colorName = fieldSymbol.ConstantValue.ToString();
                } else {
                    var localSymbol = symbol as ILocalSymbol;
                    if (localSymbol != null && localSymbol.ConstantValue != null) {
                        colorName = localSymbol.ConstantValue.ToString();
                    }
                }
            }
            if (string.IsNullOrEmpty(colorName))
                return null;
            var color = System.Drawing.Color.FromName(colorName);
            return new ArgbColor(color.A, color.R, color.G, color.B);
        }

        private ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments) {
            var argCount = arguments.Count;
            // Branches on argument count to match the FromArgb overloads. Each branch falls
            // through to null when any argument cannot be read as an integer constant.
            switch (argCount) {
            case 1:
                int argbColorValue;
                // A single int packs ARGB from the high byte down: 0x7FFF8000 gives alpha 127, red
                // 255, green 128 and blue 0. The masks keep each shifted byte in range even for a
                // negative value.
                if (TryEvaluateIntegerValue(semantic, arguments[0].Expression, out argbColorValue))
                    return new ArgbColor((byte)((argbColorValue >> 24) & 0xFF), (byte)((argbColorValue >> 16) & 0xFF), (byte)((argbColorValue >> 8) & 0xFF), (byte)(argbColorValue & 0xFF));
                break;
            case 2:
                var alphaExpression = GetArgumentValueByIndexOrName(arguments, 0, "alpha");
                int alphaValue;
                // Alpha must lie in 0 to 255. baseColor is evaluated as a Color member access or a
                // nested FromArgb or FromName call, and only its red, green and blue are kept.
                if (TryEvaluateIntegerValue(semantic, alphaExpression, out alphaValue) && alphaValue <= 255 && alphaValue >= 0) {
                    var baseColorExpression = GetArgumentValueByIndexOrName(arguments, 1, "baseColor");
                    var baseColor = Evaluate(semantic, baseColorExpression);
                    if (baseColor != null) {
                        return new ArgbColor(alphaValue, baseColor.Red, baseColor.Green, baseColor.Blue);
                    }
                }
                break;
            case 3:
                var redExpression = GetArgumentValueByIndexOrName(arguments, 0, "red");
                var greenExpression = GetArgumentValueByIndexOrName(arguments, 1, "green");
                var blueExpression = GetArgumentValueByIndexOrName(arguments, 2, "blue");
                int r, g, b;
                // The result is opaque, with alpha fixed at 255. The components are not
                // range-checked here, so constants outside 0 to 255 pass through as they are.
                if (redExpression != null && greenExpression != null && blueExpression != null
                    && TryEvaluateIntegerValue(semantic, redExpression, out r)
                    && TryEvaluateIntegerValue(semantic, greenExpression, out g)
                    && TryEvaluateIntegerValue(semantic, blueExpression, out b))
                    return new ArgbColor(255, r, g, b);
                break;
            case 4:
                var alphaArgument = GetArgumentValueByIndexOrName(arguments, 0, "alpha");
                var redArgument = GetArgumentValueByIndexOrName(arguments, 1, "red");
                var greenArgument = GetArgumentValueByIndexOrName(arguments, 2, "green");
                var blueArgument = GetArgumentValueByIndexOrName(arguments, 3, "blue");
                // Argument names are matched first, so FromArgb(blue: 3, alpha: 0, green: 2, red:
                // 1) is read as alpha 0, red 1, green 2, blue 3.
                if (alphaArgument != null && redArgument != null && greenArgument != null && blueArgument != null) {
                    int a;
                    if (TryEvaluateIntegerValue(semantic, alphaArgument, out a)
                        && TryEvaluateIntegerValue(semantic, redArgument, out r)
                        && TryEvaluateIntegerValue(semantic, greenArgument, out g)
                        && TryEvaluateIntegerValue(semantic, blueArgument, out b))
                        return new ArgbColor(a, r, g, b);
                }
                break;
            }
            return null;
        }
        /// <summary>
        /// Returns the expression of the argument written with the given parameter name, if there
        /// is one, otherwise the argument at index. The index must be below the count, which each
        /// caller keeps by choosing it within its branch's argument count.
        /// </summary>
        ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name) {
            for (int i = 0; i < arguments.Count; i++) {
                var arg = arguments[i];
                var nameSyntax = arg?.NameColon?.Name;
                if (nameSyntax != null && nameSyntax.Identifier.ValueText == name)
                    return arg.Expression;
            }
            return arguments[index].Expression;
        }
        /// <summary>
        /// Produces an integer from a literal, or from a constant field or constant local of byte,
        /// sbyte, short, ushort or int type. argbValue is -1 whenever false is returned.
        /// </summary>
        bool TryEvaluateIntegerValue(SemanticModel semantic, ExpressionSyntax expression, out int argbValue) {
            argbValue = -1;
            if (expression == null)
                return false;
            var literalExpression = expression as LiteralExpressionSyntax;
            if (literalExpression != null) {
                var token = literalExpression.Token;
                var tokenValue = token.Value;
                // Only int, short and ushort token values are taken, so a literal such as 1L or
                // 2.0 returns false.
                if (tokenValue is int) {
                    argbValue = (int)tokenValue;
                    return true;
                } else if (tokenValue is short) {
                    argbValue = (short)tokenValue;
                    return true;
                } else if (tokenValue is ushort) {
                    argbValue = (ushort)tokenValue;
                    return true;
                }
                return false;
            }
            // A non-literal expression must have one of the small integral types below and bind to
            // a constant field or constant local. Any other expression, such as an arithmetic one
            // whose symbol is an operator, returns false.
            var type = semantic.GetTypeInfo(expression).Type;
            if (type == null)
                return false;
            bool ok = true;
            switch (type.SpecialType) {
            case SpecialType.System_Byte:
            case SpecialType.System_Int16:
            case SpecialType.System_Int32:
            case SpecialType.System_SByte:
            case SpecialType.System_UInt16:
                break;
            default:
                ok = false;
                break;
            }
            if (!ok)
                return false;
            object value = null;
            var symbol = semantic.GetSymbolInfo(expression).Symbol;
            var fieldSymbol = symbol as IFieldSymbol;
            if (fieldSymbol != null && fieldSymbol.ConstantValue != null) {
                value = fieldSymbol.ConstantValue;
            } else {
                var localSymbol = symbol as ILocalSymbol;
                if (localSymbol != null && localSymbol.ConstantValue != null) {
                    value = localSymbol.ConstantValue;
                } else {
                    return false;
                }
            }
            // The boxed constant has the expression's own type, so it is unboxed with the matching
            // cast before widening to int.
            switch (type.SpecialType) {
            case SpecialType.System_SByte:
                argbValue = (sbyte)value;
                break;
            case SpecialType.System_Byte:
                argbValue = (byte)value;
                break;
            case SpecialType.System_Int16:
                argbValue = (short)value;
                break;
            case SpecialType.System_UInt16:
                argbValue = (ushort)value;
                break;
            case SpecialType.System_Int32:
                argbValue = (int)value;
                break;
            }
            return true;
        }
        /// <summary>
        /// Evaluates the call first, then reports the span of the method name, taken from the
        /// member access or from the bare identifier of an unqualified call. Any other callee shape
        /// gives null.
        /// </summary>
        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node) {
            var color = Evaluate(semantic, node);
            if (color == null)
                return null;
            SimpleNameSyntax colorName = null;
            if (node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
                colorName = (node.Expression as MemberAccessExpressionSyntax).Name;
            } else if (node.Expression.IsKind(SyntaxKind.IdentifierName)) {
                colorName = node.Expression as IdentifierNameSyntax;
            }
            if (colorName == null)
                return null;
            var colorNameSpan = colorName.Span;
            return new ColorInfo(color, colorNameSpan, Name);
        }
        /// <summary>
        /// The reported span covers just the identifier, such as Red in Color.Red.
        /// </summary>
        public ColorInfo VisitIdentifierNameExpression(SemanticModel semantic, IdentifierNameSyntax node) {
            var color = Evaluate(semantic, node);
            if (color == null)
                return null;
            var colorNameSpan = node.Span;
            return new ColorInfo(color, colorNameSpan, Name);
        }
        /// <summary>
        /// Only invocation and identifier nodes are considered; other kinds and a null node give
        /// null.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, Microsoft.CodeAnalysis.SyntaxNode node) {
            if (node == null)
                return null;
            var kind = node.Kind();
            if (kind == SyntaxKind.InvocationExpression)
                return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
            else if (kind == SyntaxKind.IdentifierName)
                return VisitIdentifierNameExpression(semantic, node as IdentifierNameSyntax);
            return null;
        }
        /// <summary>
        /// Returns the name of the first Color property, in reflection order, whose four components
        /// all equal the given color, so of two names with the same value only the first is
        /// returned. No match gives an empty string, which makes GetRoot write a FromArgb call.
        /// </summary>
        internal static string GetName(ArgbColor color) {
            foreach (var namedColorInfo in GetNamedColors()) {
                var systemColor = namedColorInfo.Color;
                if (color.Alpha == systemColor.A && color.Red == systemColor.R && color.Green == systemColor.G && color.Blue == systemColor.B)
                    return namedColorInfo.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Lazily pairs each public property of type System.Drawing.Color with its value, read with
        /// a null target, and its name. The sequence is rebuilt by reflection on every call.
        /// </summary>
        static IEnumerable<NamedColorInfo> GetNamedColors() {
            var properties = typeof(System.Drawing.Color).GetProperties();
            foreach (var property in properties) {
                if (property.PropertyType == typeof(System.Drawing.Color)) {
                    yield return new NamedColorInfo() { Color = (System.Drawing.Color)property.GetValue(null), Name = property.Name };
                }
            }
        }
        class NamedColorInfo {
            public System.Drawing.Color Color { get; set; }
            public string Name { get; set; }
        }
        /// <summary>
        /// Rewrites the tree with newColor. The node at the stored span must be an identifier,
        /// otherwise the root comes back unchanged. Its parent member access, when present, is the
        /// node to replace and supplies the qualifier, such as Color in Color.Red, which is carried
        /// into the new expression.
        /// </summary>
        Microsoft.CodeAnalysis.SyntaxNode GetRoot(Microsoft.CodeAnalysis.SyntaxNode root, ColorInfo colorInfo, ArgbColor newColor) {
            var newRoot = root;
            var colorNode = newRoot.FindNode(colorInfo.ContainingTypeReferenceSpan);
            var identifier = colorNode as IdentifierNameSyntax;
            if (identifier == null)
                return root;
            var memberAccess = colorNode.Parent as MemberAccessExpressionSyntax;
            var source = (SyntaxNode)memberAccess ?? colorNode;
            ExpressionSyntax qualifier = null;
            if (memberAccess != null) {
                qualifier = memberAccess.Expression;
                if (memberAccess.Expression == colorNode)
                    qualifier = memberAccess.Expression;
            }

            // Climbs to the whole expression: "Color.Red" or "Color.FromArgb(...)", including the
            // invocation when there is one, so the full expression is replaced. A member used on
            // the color, as in "Color.Red.ToArgb()", stays.
            if (source.Parent is InvocationExpressionSyntax) {
                source = source.Parent;
                if (source.Parent is InvocationExpressionSyntax)
                    source = source.Parent;
            }

            // TrackNodes returns a new tree, so the old source node is found again in it through
            // GetCurrentNode before the replacement.
            newRoot = newRoot.TrackNodes(colorNode, source);
            string colorDescription = GetName(newColor);
            SyntaxNode replaceNode = null;
            // A named match becomes a member access such as Color.Blue. Otherwise a FromArgb call
            // with three or four numeric arguments is built on the same qualifier.
            if (string.IsNullOrEmpty(colorDescription)) {
                replaceNode = GetInvocation(qualifier, GetArguments(newColor));
            } else {
                replaceNode = GetMemberAccess(qualifier, colorDescription);
            }
            if (replaceNode == null || source == null)
                return root;
            // Copying the old expression's leading and trailing trivia keeps the surrounding
            // whitespace and comments in place.
            replaceNode = replaceNode.WithLeadingTrivia(source.GetLeadingTrivia())
                .WithTrailingTrivia(source.GetTrailingTrivia());
            return newRoot.ReplaceNode(newRoot.GetCurrentNode(source), replaceNode);
        }

        /// <summary>
        /// With no qualifier the name is written bare, matching an unqualified reference.
        /// </summary>
        SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName) {
            if (qualifier == null)
                return Microsoft.CodeAnalysis.CSharp.SyntaxFactory.IdentifierName(colorName);
            return Microsoft.CodeAnalysis.CSharp.SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
                qualifier, Microsoft.CodeAnalysis.CSharp.SyntaxFactory.IdentifierName(colorName));
        }

        /// <summary>
        /// Builds methodName(args), qualified by memberAcces when it is given. NormalizeWhitespace
        /// gives the generated call standard spacing.
        /// </summary>
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args, string methodName = "FromArgb") {
            ExpressionSyntax method = Microsoft.CodeAnalysis.CSharp.SyntaxFactory.IdentifierName(methodName);
            if (memberAcces != null)
                method = Microsoft.CodeAnalysis.CSharp.SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, memberAcces, method as SimpleNameSyntax);
            var invocation = Microsoft.CodeAnalysis.CSharp.SyntaxFactory.InvocationExpression(method, args);
            return invocation.NormalizeWhitespace();
        }
        /// <summary>
        /// Alpha is emitted only when it is not 255 or addAlfa is set. So (255, 10, 20, 30) gives
        /// (10, 20, 30) and (128, 10, 20, 30) gives all four, matching the three- and four-argument
        /// FromArgb overloads.
        /// </summary>
        internal static ArgumentListSyntax GetArguments(ArgbColor color, bool addAlfa = false) {
            var argList = Microsoft.CodeAnalysis.CSharp.SyntaxFactory.ArgumentList();
            var arguments = new List<ArgumentSyntax>();
            if (color.Alpha != 255 || addAlfa)
                arguments.Add(GetIntegerArgument(color.Alpha));
            arguments.Add(GetIntegerArgument(color.Red));
            arguments.Add(GetIntegerArgument(color.Green));
            arguments.Add(GetIntegerArgument(color.Blue));
            return argList.AddArguments(arguments.ToArray());
        }
        /// <summary>
        /// Creates an int literal whose text is the decimal form of number.
        /// </summary>
        private static ArgumentSyntax GetIntegerArgument(int number) {
            return Microsoft.CodeAnalysis.CSharp.SyntaxFactory.Argument(Microsoft.CodeAnalysis.CSharp.SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression,
                Microsoft.CodeAnalysis.CSharp.SyntaxFactory.Literal(Microsoft.CodeAnalysis.CSharp.SyntaxFactory.TriviaList(), number.ToString(), number, Microsoft.CodeAnalysis.CSharp.SyntaxFactory.TriviaList()))
            );
        }
        /// <summary>
        /// TryGetSyntaxRoot succeeds only when the root is already available; otherwise null is
        /// returned without parsing the document.
        /// </summary>
        public override SyntaxNode ChangeColor(Microsoft.CodeAnalysis.Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            Microsoft.CodeAnalysis.SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            return GetRoot(root, colorInfo, newColor.Color);
        }
    }
}
