/*
 * Finds System.Drawing.Color usages in Visual Basic syntax, turns them into ARGB values, and
 * rewrites them when a new color is picked. GetColor takes either of two forms. The first is an
 * identifier bound to a field or property of Color, which is resolved by name through
 * ColorConverter. The second is a call to Color.FromArgb or Color.FromName, whose compile-time
 * constant arguments are folded into components; FromArgb(alpha, baseColor) recurses into the base
 * color expression. The resulting ColorInfo carries the span of the color name or method name.
 * ChangeColor finds the node to replace through the base class, then writes a named member access
 * when the new color matches a static Color property, and otherwise a FromArgb call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    /// <summary>
    /// Exported through MEF under the ColorProvider contract so the host can discover it as a color
    /// provider.
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(ColorProvider))]
    internal sealed class SystemDrawingColorProvider : BaseVisualBasicColorProvider {
        /// <summary>
        /// Full type name compared against GetFullName results; the method cases in the invocation
        /// overload of Evaluate append .FromArgb or .FromName to it.
        /// </summary>
        const string STR_SystemDrawingColor = "System.Drawing.Color";

         public SystemDrawingColorProvider()
            : base(STR_SystemDrawingColor, STR_SystemDrawingColor) { }

        /// <summary>
        /// True only when the name binds to exactly the given type symbol; a null name, or a name
        /// that binds to nothing, gives false.
        /// </summary>
        private bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if (name == null) return false;
            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
            return type.Equals(symbol);
        }

        /// <summary>
        /// Dispatch used for the baseColor argument of FromArgb(alpha, baseColor): only invocations
        /// and member accesses such as Color.Red are evaluated, so any other expression, including
        /// a bare identifier, yields null.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, ExpressionSyntax expression) {
            if(expression is InvocationExpressionSyntax)
                 return Evaluate(semantic, expression as InvocationExpressionSyntax);
            if (expression is MemberAccessExpressionSyntax)
                return Evaluate(semantic, expression as MemberAccessExpressionSyntax);
            return null;
        }

        /// <summary>
        /// Handles a lone identifier, such as the Red part of Color.Red. The symbol must be a field
        /// or property declared on System.Drawing.Color, and the identifier's text is then
        /// converted by name.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, IdentifierNameSyntax expression) {
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null) return null;
            if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;

            INamedTypeSymbol memberParentType = symbol.ContainingType;
            if (memberParentType == null || memberParentType.Kind == SymbolKind.ErrorType) return null;

            // A member of another type that merely shares a color's name, such as a Red property
            // on some other class, is rejected here.
            if (GetFullName(memberParentType) != STR_SystemDrawingColor)
                return null;
            // ValueText omits VB bracket escaping, so [Red] is looked up as Red.
            string colorName = expression.Identifier.ValueText;
            return GetColorFromName(colorName);
        }

        /// <summary>
        /// Same checks as the identifier overload, applied to a qualified access; the name to the
        /// right of the dot supplies the color name.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, MemberAccessExpressionSyntax expression) {
            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
            if (symbol == null) return null;
            if (symbol.Kind != SymbolKind.Field && symbol.Kind != SymbolKind.Property)
                return null;

            INamedTypeSymbol memberParentType = symbol.ContainingType;
            if (memberParentType == null || memberParentType.Kind == SymbolKind.ErrorType) return null;

            if (GetFullName(memberParentType) != STR_SystemDrawingColor) return null;
            var name = expression.Name;
            if (name == null) return null;
            string colorName = name.Identifier.ValueText;
            return GetColorFromName(colorName);
        }

        /// <summary>
        /// Resolves the invoked member to a static method and switches on its fully qualified name,
        /// so only Color.FromArgb and Color.FromName are folded. An instance method, an unresolved
        /// call or any other static method gives null.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression) {
            ExpressionSyntax member = expression.Expression;
            if (member == null) return null;
            ISymbol symbol = semantic.GetSymbolInfo(member).Symbol;
            if (symbol == null || symbol.Kind != SymbolKind.Method || !symbol.IsStatic) return null;
            string methodName = GetFullName(symbol);
            ArgumentListSyntax arguments = expression.ArgumentList;
            if (arguments == null) return null;
            var results = arguments.Arguments;

            ArgbColor ret = null;
            switch (methodName) {
                case STR_SystemDrawingColor + ".FromArgb":
                    ret = FromSystemDrawingColorFromArgb(semantic, results);
                    break;
                case STR_SystemDrawingColor + ".FromName":
                    ret = FromSystemDrawingColorFromName(semantic, results);
                    break;
                default:
                    return null;
            }
            return ret;
        }

        /// <summary>
        /// Converts a color name with ColorConverter using invariant culture. A trailing Color
        /// suffix is stripped first, so RedColor is looked up as Red. Any conversion exception,
        /// such as one for an unknown name, is caught and turned into null.
        /// </summary>
        private ArgbColor GetColorFromName(string colorName) {
            try {
                if (colorName.EndsWith("Color"))
                    colorName = colorName.Substring(0, colorName.Length - "Color".Length);
                var colorConverter = new ColorConverter();
                object converted = colorConverter.ConvertFromInvariantString(colorName);
                if (converted == null) return null;
                var color = (Color)converted;
                return new ArgbColor(color.A, color.R, color.G, color.B);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Folds Color.FromName(x) only for exactly one argument whose value is known at compile
        /// time: a string literal, or a constant field or constant local of type String. Anything
        /// else returns early or leaves colorName empty, and an empty name returns null.
        /// </summary>
        private ArgbColor FromSystemDrawingColorFromName(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> args) {
            if (args.Count != 1) return null;
            ExpressionSyntax arg = args[0].GetExpression();
            if (arg == null) return null;
            string colorName = string.Empty;
            if (arg.IsKind(SyntaxKind.StringLiteralExpression))
                colorName = (arg as LiteralExpressionSyntax).Token.ValueText;
            else {
                ITypeSymbol argType = semantic.GetTypeInfo(arg).Type;
                if (argType == null || argType.SpecialType != SpecialType.System_String) return null;
                ISymbol argSymbol = semantic.GetSymbolInfo(arg).Symbol;
                var fieldSymbol = argSymbol as IFieldSymbol;
                if (fieldSymbol != null && fieldSymbol.ConstantValue != null)
                    colorName = fieldSymbol.ConstantValue.ToString();
                else {
                    var localSymbol = argSymbol as ILocalSymbol;
                    if (localSymbol != null && localSymbol.ConstantValue != null)
                        colorName = localSymbol.ConstantValue.ToString();
                }
            }

            if (string.IsNullOrEmpty(colorName)) return null;
            var color = Color.FromName(colorName);
            return new ArgbColor(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Picks the overload by argument count and returns null whenever a needed argument is not
        /// a compile-time integer; counts other than 1 to 4 return null directly.
        /// </summary>
        private ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments) {
            int count = arguments.Count;
            int argbValue;
            switch (count) {
                case 1:
                    // The single argument is a packed ARGB integer: for 0x7F00FF00 the shifts give
                    // alpha 0x7F, red 0, green 0xFF and blue 0.
                    if (TryEvaluateIntegerValue(semantic, arguments[0].GetExpression(), out argbValue))
                        return new ArgbColor((byte)((argbValue >> 24) & 0xFF), (byte)((argbValue >> 16) & 0xFF), (byte)((argbValue >> 8) & 0xFF), (byte)(argbValue & 0xFF));
                    break;
                case 2:
                    // Overload FromArgb(alpha, baseColor): alpha must lie in 0 to 255, and the
                    // base color's red, green and blue are kept while its alpha is replaced.
                    ExpressionSyntax alpha = GetArgumentValueByIndexOrName(arguments, 0, "alpha");
                    int value;
                    if (TryEvaluateIntegerValue(semantic, alpha, out value)) {
                        if (value > 255 || value < 0) break;
                        ExpressionSyntax color = GetArgumentValueByIndexOrName(arguments, 1, "baseColor");
                        ArgbColor evaluated = Evaluate(semantic, color);
                        if (evaluated != null)
                            return new ArgbColor(value, evaluated.Red, evaluated.Green, evaluated.Blue);
                    }
                    break;
                case 3:
                    // Three components describe an opaque color, so alpha is fixed at 255.
                    ExpressionSyntax red = GetArgumentValueByIndexOrName(arguments, 0, "red");
                    ExpressionSyntax green = GetArgumentValueByIndexOrName(arguments, 1, "green");
                    ExpressionSyntax blue = GetArgumentValueByIndexOrName(arguments, 2, "blue");
                    int redVal, greenVal, blueVal;
                    if (red != null && green != null && blue != null
                         && TryEvaluateIntegerValue(semantic, red, out redVal) && TryEvaluateIntegerValue(semantic, green, out greenVal) && TryEvaluateIntegerValue(semantic, blue, out blueVal))
                        return new ArgbColor(255, redVal, greenVal, blueVal);
                    break;
                case 4:
                    // Each lookup honours named arguments, so FromArgb(blue:=1, red:=2, green:=3,
                    // alpha:=4) still maps each value to its own component.
                    ExpressionSyntax a = GetArgumentValueByIndexOrName(arguments, 0, "alpha");
                    ExpressionSyntax r = GetArgumentValueByIndexOrName(arguments, 1, "red");
                    ExpressionSyntax g = GetArgumentValueByIndexOrName(arguments, 2, "green");
                    ExpressionSyntax b = GetArgumentValueByIndexOrName(arguments, 3, "blue");
                    int alphaVal, redValue, greenValue, blueValue;
                    if (a != null && r != null && g != null && b != null
                         && TryEvaluateIntegerValue(semantic, a, out alphaVal) && TryEvaluateIntegerValue(semantic, r, out redValue) && TryEvaluateIntegerValue(semantic, g, out greenValue)
                         && TryEvaluateIntegerValue(semantic, b, out blueValue))
                        return new ArgbColor(alphaVal, redValue, greenValue, blueValue);
                    break;
                default:
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the argument whose name matches case-insensitively, as VB names do, wherever it
        /// sits in the list; with no match it falls back to the positional argument at index.
        /// Callers pass an index below the argument count they switched on, so the indexer stays in
        /// range.
        /// </summary>
        private ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name) {
            for (int i = 0; i < arguments.Count; i++) {
                ArgumentSyntax arg = arguments[i];
                if (arg.IsNamed) {
                    var simple = arg as SimpleArgumentSyntax;
                    if (simple != null && simple.NameColonEquals != null && simple.NameColonEquals.Name != null) {
                        if (string.Equals(simple.NameColonEquals.Name.Identifier.ValueText, name, StringComparison.OrdinalIgnoreCase))
                            return arg.GetExpression();
                    }
                }
            }
            return arguments[index].GetExpression();
        }

        /// <summary>
        /// Yields an Int32 for a literal whose value is Integer, Short or UShort, or for a constant
        /// field or constant local of type Byte, SByte, Short, UShort or Integer. Other literals,
        /// non-constant symbols and other types return false with argbValue left at -1.
        /// </summary>
        private bool TryEvaluateIntegerValue(SemanticModel semantic, ExpressionSyntax expression, out int argbValue) {
            argbValue = -1;
            if (expression == null) return false;
            var literal = expression as LiteralExpressionSyntax;
            if (literal != null) {
                object value = literal.Token.Value;
                if (value is int) {
                    argbValue = (int)value;
                    return true;
                }
                if (value is short) {
                    argbValue = (short)value;
                    return true;
                }
                if (value is ushort) {
                    argbValue = (ushort)value;
                    return true;
                }
                return false;
            }
            // Non-literals are checked by type first so that the unboxing casts below match the
            // exact type of the boxed constant.
            ITypeSymbol argType = semantic.GetTypeInfo(expression).Type;
            if (argType == null) return false;
            bool numeric = true;
            switch (argType.SpecialType) {
                case SpecialType.System_Byte:
                case SpecialType.System_SByte:
                case SpecialType.System_Int16:
                case SpecialType.System_UInt16:
                case SpecialType.System_Int32:
                    break;
                default:
                    numeric = false;
                    break;
            }
            if (!numeric) return false;
            object constantValue = null;
            ISymbol argSymbol = semantic.GetSymbolInfo(expression).Symbol;
            var fieldSymbol = argSymbol as IFieldSymbol;
            // Constant fields are tried before constant locals; a symbol that is neither, such as
            // a parameter or a non-constant variable, fails.
            if (fieldSymbol == null || fieldSymbol.ConstantValue == null) {
                var localSymbol = argSymbol as ILocalSymbol;
                if (localSymbol != null && localSymbol.ConstantValue != null) {
                    constantValue = localSymbol.ConstantValue;
                }
                else return false;
            } else
                constantValue = fieldSymbol.ConstantValue;

            switch (argType.SpecialType) {
                case SpecialType.System_SByte:
                    argbValue = (sbyte)constantValue;
                    break;
                case SpecialType.System_Byte:
                    argbValue = (byte)constantValue;
                    break;
                case SpecialType.System_Int16:
                    argbValue = (short)constantValue;
                    break;
                case SpecialType.System_UInt16:
                    argbValue = (ushort)constantValue;
                    break;
                case SpecialType.System_Int32:
                    argbValue = (int)constantValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The color span is the method name, for example FromArgb in Color.FromArgb(1, 2, 3), not
        /// the whole call. A call whose target is neither a simple member access nor an identifier
        /// gives null even after a successful evaluation.
        /// </summary>
        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if (color == null) return null;
            SimpleNameSyntax name = null;
            if (node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression))
                name = (node.Expression as MemberAccessExpressionSyntax).Name;
            else if (node.Expression.IsKind(SyntaxKind.IdentifierName))
                name = node.Expression as IdentifierNameSyntax;
            if (name == null) return null;
            TextSpan span = name.Span;
            return new ColorInfo(color, span, this.Name);
        }
        /// <summary>
        /// Covers both a standalone color identifier and the Red in Color.Red, since the member
        /// name is itself an IdentifierName node; the Color qualifier binds to a type and is
        /// rejected by Evaluate.
        /// </summary>
        public ColorInfo VisitIdentifierName(SemanticModel semantic, IdentifierNameSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if (color == null) return null;
            TextSpan span = node.Span;
            return new ColorInfo(color, span, this.Name);
        }

        /// <summary>
        /// Only invocations and identifiers are examined; every other node kind returns null.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if (node == null) return null;
            SyntaxKind kind = node.Kind();
            switch (kind) {
                case SyntaxKind.InvocationExpression:
                    return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
                case SyntaxKind.IdentifierName:
                    return VisitIdentifierName(semantic, node as IdentifierNameSyntax);
                default:
                    return null;
            }
        }

        /// <summary>
        /// True when all four components equal the current value of some KnownColor member.
        /// </summary>
        private bool IsNamedColor(ArgbColor color) {
            var values = Enum.GetValues(typeof(KnownColor));
            foreach (KnownColor value in values as KnownColor[]) {
                Color item = Color.FromKnownColor(value);
                if (color.Alpha == item.A && color.Red == item.R && color.Green == item.G && color.Blue == item.B)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the name of the first Color property whose value equals the color, or an empty
        /// string. When several properties share a value, the order in which reflection returns
        /// them decides which name is used.
        /// </summary>
        internal static string GetName(ArgbColor color) {
            foreach (NamedColorInfo field in GetNamedColors()) {
                var known = field.Color;
                if (color.Equals(known))
                    return field.Name;
            }
            return string.Empty;
        }

        /// <summary>
        /// Enumerates the properties of Color whose type is Color and reads each one with a null
        /// target; the reflection runs again on every call.
        /// </summary>
        private static IEnumerable<NamedColorInfo> GetNamedColors() {
            PropertyInfo[] props = typeof(Color).GetProperties();
            foreach (PropertyInfo prop in props) {
                if (prop.PropertyType == typeof(Color)) {
                    yield return new NamedColorInfo() {
                        Color = ArgbColor.FromGdiColor((Color)prop.GetValue(null)),
                        Name = prop.Name
                    };
                }
            }
        }

        /// <summary>
        /// Returns the input root unchanged when no node to replace is found or no replacement is
        /// built. Otherwise the replacement is a named member such as Color.Red when GetName finds
        /// a match, or else a FromArgb call on the same qualifier.
        /// </summary>
        private SyntaxNode GetRoot(SyntaxNode root, ColorInfo colorInfo, ArgbColor newColor) {
            ExpressionSyntax memberExpression;
            SyntaxNode nodeToReplace;
            if (!this.TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out memberExpression))
                return root;

            string colorName = GetName(newColor);
            SyntaxNode replaceNode = null;
            if (string.IsNullOrEmpty(colorName))
                replaceNode = GetInvocation(memberExpression, GetArguments(newColor, false));
            else
                replaceNode = GetMemberAccess(memberExpression, colorName);
            if (replaceNode == null || nodeToReplace == null)
                return root;
            // Copying the old node's leading and trailing trivia keeps the surrounding spaces,
            // line breaks and comments in place after the replacement.
            replaceNode = replaceNode.WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            replaceNode = replaceNode.WithLeadingTrivia(nodeToReplace.GetLeadingTrivia()).WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            return root.ReplaceNode(nodeToReplace, replaceNode);
        }

        /// <summary>
        /// Builds qualifier.methodName(args) and normalizes its whitespace with four-space
        /// indentation.
        /// </summary>
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args, string methodName = "FromArgb") {
            return SyntaxFactory.InvocationExpression(GetMemberAccess(memberAcces, methodName), args).NormalizeWhitespace("    ", false);
        }

        /// <summary>
        /// Alpha is written only when it differs from 255 or keepAlpha is set, so (255, 10, 20, 30)
        /// becomes (10, 20, 30) for the three-argument overload, while (128, 10, 20, 30) keeps all
        /// four.
        /// </summary>
        internal static ArgumentListSyntax GetArguments(ArgbColor color, bool keepAlpha = false) {
            ArgumentListSyntax empty = SyntaxFactory.ArgumentList();
            List<ArgumentSyntax> arguments = new List<ArgumentSyntax>();
            if (color.Alpha != 255 || keepAlpha)
                arguments.Add(GetIntegerArgument(color.Alpha));
            arguments.Add(GetIntegerArgument(color.Red));
            arguments.Add(GetIntegerArgument(color.Green));
            arguments.Add(GetIntegerArgument(color.Blue));
            return empty.AddArguments(arguments.ToArray());
        }

        /// <summary>
        /// Creates a numeric literal whose text is the decimal form of the number.
        /// </summary>
        private static ArgumentSyntax GetIntegerArgument(int number) {
            return SyntaxFactory.SimpleArgument(SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression,
                SyntaxFactory.Literal(SyntaxFactory.TriviaList(), number.ToString(), number, SyntaxFactory.TriviaList())));
        }

        /// <summary>
        /// Returns null when the document has no syntax root already available, rather than parsing
        /// it; otherwise returns the root, rewritten if a replacement was made.
        /// </summary>
        public override SyntaxNode ChangeColor(Microsoft.CodeAnalysis.Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            return GetRoot(root, colorInfo, newColor.Color);
        }
    }
}
