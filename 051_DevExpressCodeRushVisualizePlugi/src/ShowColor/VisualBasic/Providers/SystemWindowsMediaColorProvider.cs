/*
 * Recognizes Visual Basic calls to System.Windows.Media.Color.FromArgb and FromRgb whose arguments
 * are integer literals or integral constants, and rewrites such a call when a new color is chosen.
 * GetColor accepts only invocation nodes and passes them to VisitInvocationExpression. That method
 * has Evaluate resolve the called method, read the arguments by position or name, and build an
 * ArgbColor; the reported span covers just the method name. ChangeColor goes through GetRoot,
 * which replaces the node with a Colors member access when the new color matches a named WPF
 * color, and otherwise with a FromRgb or FromArgb call built from literal arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using InvocationExpressionSyntax = Microsoft.CodeAnalysis.VisualBasic.Syntax.InvocationExpressionSyntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [Export(typeof(ColorProvider))]
    sealed class SystemWindowsMediaColorProvider : BaseVisualBasicColorProvider {
        const string STR_SystemWindowsMediaColor = "System.Windows.Media.Color";
        public SystemWindowsMediaColorProvider() : base(STR_SystemWindowsMediaColor, STR_SystemWindowsMediaColor) {
        }
        /// <summary>
        /// Resolves the invoked expression through the semantic model and continues only for a
        /// static method whose full name is exactly FromArgb or FromRgb on
        /// System.Windows.Media.Color. Both names go to the same argument reader, which picks the
        /// overload shape by argument count rather than by method name. Anything else, including an
        /// unresolved symbol, yields null.
        /// </summary>
        ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression) {
            ExpressionSyntax methodExpression = expression.Expression;
            if(methodExpression == null)
                return null;
            var symbolInfo = semantic.GetSymbolInfo(methodExpression);
            var symbol = symbolInfo.Symbol;
            if(symbol == null || symbol.Kind != SymbolKind.Method || !symbol.IsStatic)
                return null;
            string fullMethodName = GetFullName(symbol);
            var invocationNode = expression;
            ArgumentListSyntax argumentList = invocationNode.ArgumentList;
            if(argumentList == null)
                return null;
            SeparatedSyntaxList<ArgumentSyntax> arguments = argumentList.Arguments;
            if(fullMethodName == "System.Windows.Media.Color.FromArgb" || fullMethodName == "System.Windows.Media.Color.FromRgb")
                return FromSystemDrawingColorFromArgb(semantic, arguments);
            return null;
        }
        /// <summary>
        /// Three arguments are read as r, g, b with alpha fixed at 255; four are read as a, r, g,
        /// b. Any other count, a missing argument, or an argument that is not a compile-time
        /// integer gives null. For example, FromArgb(128, 10, 20, 30) yields ArgbColor(128, 10, 20,
        /// 30), and FromRgb(10, 20, 30) yields ArgbColor(255, 10, 20, 30).
        /// </summary>
        ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments) {
            int count = arguments.Count;
            switch(count) {
                case 3: {
                    int red, green, blue;
                    var colorRed = GetArgumentValueByIndexOrName(arguments, 0, "r");
                    var colorGreen = GetArgumentValueByIndexOrName(arguments, 1, "g");
                    var colorBlue = GetArgumentValueByIndexOrName(arguments, 2, "b");
                    if(colorRed != null && colorGreen != null && colorBlue != null
                        && TryEvaluateIntegerValue(semantic, colorRed, out red)
                        && TryEvaluateIntegerValue(semantic, colorGreen, out green)
                        && TryEvaluateIntegerValue(semantic, colorBlue, out blue)) {
                        return new ArgbColor(255, red, green, blue);
                    }
                }
                break;
                case 4: {
                    int alpha, red, green, blue;
                    var colorAlpha = GetArgumentValueByIndexOrName(arguments, 0, "a");
                    var colorRed = GetArgumentValueByIndexOrName(arguments, 1, "r");
                    var colorGreen = GetArgumentValueByIndexOrName(arguments, 2, "g");
                    var colorBlue = GetArgumentValueByIndexOrName(arguments, 3, "b");
                    if(colorAlpha != null && colorRed != null && colorGreen != null && colorBlue != null
                        && TryEvaluateIntegerValue(semantic, colorAlpha, out alpha)
                        && TryEvaluateIntegerValue(semantic, colorRed, out red)
                        && TryEvaluateIntegerValue(semantic, colorGreen, out green)
                        && TryEvaluateIntegerValue(semantic, colorBlue, out blue)) {
                        return new ArgbColor(alpha, red, green, blue);
                    }
                }
                break;
            }
            return null;
        }
        /// <summary>
        /// A named argument whose name matches case-insensitively wins over position, so in
        /// FromRgb(b:=30, r:=10, g:=20) the lookup for "r" returns 10 even though it sits at index
        /// 1. When no named argument matches, the expression at the given index is returned. Only
        /// SimpleArgumentSyntax entries with a NameColonEquals name are considered as named.
        /// </summary>
        ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name) {
            for(int i = 0; i < arguments.Count; i++) {
                ArgumentSyntax arg = arguments[i];
                if(arg.IsNamed) {
                    var simpleArg = arg as SimpleArgumentSyntax;
                    if(simpleArg == null)
                        continue;
                    var nameColon = simpleArg.NameColonEquals;
                    if(nameColon == null)
                        continue;
                    var nameEquals = nameColon.Name;
                    if(nameEquals == null)
                        continue;
                    if(String.Equals(nameEquals.Identifier.ValueText, name, StringComparison.OrdinalIgnoreCase)) {
                        return arg.GetExpression();
                    }
                }
            }
            return arguments[index].GetExpression();
        }
        /// <summary>
        /// On failure argbValue is left at -1 and false is returned. A literal is accepted only
        /// when its token value is an int, short or ushort. Any other expression must have type
        /// Byte, SByte, UInt16, Int16 or Int32 and must bind to a constant field or a constant
        /// local; its constant value is then unboxed with the cast that matches that type.
        /// </summary>
        bool TryEvaluateIntegerValue(SemanticModel semantic, ExpressionSyntax expression, out int argbValue) {
            argbValue = -1;
            if(expression == null)
                return false;
            var literalExpression = expression as LiteralExpressionSyntax;
            if(literalExpression != null) {
                var value = literalExpression.Token.Value;
                if(value is int) {
                    argbValue = (int)value;
                    return true;
                }
                if(value is short) {
                    argbValue = (short)value;
                    return true;
                }
                if(value is ushort) {
                    argbValue = (ushort)value;
                    return true;
                }
                return false;
            }
            // Non-literal path: the expression's type filters out non-integral values before the
            // symbol is looked up, so an Integer variable that is not Const still fails at the
            // constant checks below.
            var typeSymbolInfo = semantic.GetTypeInfo(expression);
            var typeSymbol = typeSymbolInfo.Type;
            if(typeSymbol == null)
                return false;
            bool nonIntegralType = true;
            switch(typeSymbol.SpecialType) {
                case SpecialType.System_Byte:
                case SpecialType.System_SByte:
                case SpecialType.System_UInt16:
                case SpecialType.System_Int16:
                case SpecialType.System_Int32:
                    nonIntegralType = false;
                    break;
            }
            if(nonIntegralType)
                return false;
            object fieldValue = null;
            var symbol = semantic.GetSymbolInfo(expression);
            var constField = symbol.Symbol as IFieldSymbol;
            if(constField == null || constField.ConstantValue == null) {
                var localSymbol = symbol.Symbol as ILocalSymbol;
                if(localSymbol != null && localSymbol.ConstantValue != null) {
                    fieldValue = localSymbol.ConstantValue;
                }
                else
                    return false;
            }
            else
                fieldValue = constField.ConstantValue;
            // The boxed constant must be unboxed to its exact type before widening to int; this
            // switch pairs each accepted SpecialType with the matching cast.
            switch(typeSymbol.SpecialType) {
                case SpecialType.System_SByte:
                    argbValue = (sbyte)fieldValue;
                    break;
                case SpecialType.System_Byte:
                    argbValue = (byte)fieldValue;
                    break;
                case SpecialType.System_Int16:
                    argbValue = (short)fieldValue;
                    break;
                case SpecialType.System_UInt16:
                    argbValue = (ushort)fieldValue;
                    break;
                case SpecialType.System_Int32:
                    argbValue = (int)fieldValue;
                    break;
            }
            return true;
        }
        /// <summary>
        /// The span covers only the method name: for Color.FromRgb(...) it is "FromRgb", and for a
        /// bare FromRgb(...) call it is the identifier itself. Other callee shapes give null even
        /// when a color was evaluated.
        /// </summary>
        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node) {
            var color = Evaluate(semantic, node);
            if(color == null)
                return null;
            SimpleNameSyntax methodToken = null;
            if(node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
                methodToken = (node.Expression as MemberAccessExpressionSyntax).Name;
            }
            else if(node.Expression.IsKind(SyntaxKind.IdentifierName)) {
                methodToken = node.Expression as IdentifierNameSyntax;
            }
            if(methodToken == null)
                return null;
            var span = methodToken.Span;
            return new ColorInfo(color, span, Name);
        }
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null)
                return null;
            if(node.Kind() == SyntaxKind.InvocationExpression) {
                return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
            }
            return null;
        }
        /// <summary>
        /// Returns the name of the first Colors property, in reflection order, whose value equals
        /// the color, or String.Empty when none matches; GetRoot treats the empty result as having
        /// no named color.
        /// </summary>
        internal static string GetName(ArgbColor color) {
            foreach(var nci in GetNamedColors()) {
                if(color == nci.Color)
                    return nci.Name;
            }
            return String.Empty;
        }
        /// <summary>
        /// Reflects over the static properties of System.Windows.Media.Colors that have type Color
        /// and yields each one's name and converted value. The reflection runs again on every
        /// enumeration.
        /// </summary>
        private static IEnumerable<NamedColorInfo> GetNamedColors() {
            var properties = typeof(System.Windows.Media.Colors).GetProperties();
            foreach(var propertyInfo in properties) {
                if(propertyInfo.PropertyType == typeof(System.Windows.Media.Color)) {
                    yield return new NamedColorInfo {
                        Color = ArgbColor.FromWpfColor((System.Windows.Media.Color)propertyInfo.GetValue(null)),
                        Name = propertyInfo.Name
                    };
                }
            }
        }
        /// <summary>
        /// Returns null when the document has no syntax root, and returns the unchanged root when
        /// the target node cannot be located or the named-color type cannot be resolved.
        /// </summary>
        SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ArgbColor newColor) {
            SyntaxNode root;
            if(!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode nodeToReplace;
            ExpressionSyntax qualifier;
            if(!TryGetNodeToReplaceAndQualifier(root, colorInfo.ContainingTypeReferenceSpan, out nodeToReplace, out qualifier))
                return root;
            string colorName = GetName(newColor);
            SyntaxNode newNode = null;
            // No named match: emit a call on the original qualifier, e.g. Color.FromRgb(10, 20,
            // 30) for an opaque color.
            if(String.IsNullOrEmpty(colorName)) {
                newNode = GetInvocation(qualifier, GetArguments(newColor));
            }
            else {
                // Named match: find System.Windows.Media.Colors in the assembly that defines the
                // current expression's type. It is then written in its shortest form valid at the
                // reference position, so available imports can shorten it, for example to
                // Colors.Red.
                var semantic = doc.GetSemanticModelAsync().WaitForResult();
                if(semantic == null)
                    return root;
                var mediaColorExpression = nodeToReplace as ExpressionSyntax;
                var typeInfo = semantic.GetTypeInfo(mediaColorExpression);
                var typeSymbol = typeInfo.Type;
                if(typeSymbol == null || typeSymbol.Kind == SymbolKind.ErrorType)
                    return root;
                var typeContainingAssembly = typeSymbol.ContainingAssembly;
                if(typeContainingAssembly == null)
                    return root;
                var mediaColors = typeContainingAssembly.GetTypeByMetadataName("System.Windows.Media.Colors");
                if(mediaColors == null)
                    return root;
                newNode = BaseVisualBasicColorProvider.GetMemberAccess(SyntaxFactory.ParseTypeName(mediaColors.ToMinimalDisplayString(semantic, colorInfo.ContainingTypeReferenceSpan.Start)), colorName);
            }
            if(newNode == null || nodeToReplace == null)
                return root;
            // The original node's leading and trailing trivia are carried over so that surrounding
            // whitespace and comments survive the replacement.
            newNode = newNode.WithLeadingTrivia(nodeToReplace.GetLeadingTrivia()).WithTrailingTrivia(nodeToReplace.GetTrailingTrivia());
            return root.ReplaceNode(nodeToReplace, newNode);
        }
        /// <summary>
        /// Exactly three arguments select FromRgb, and any other count selects FromArgb. The
        /// generated call is whitespace-normalized with four-space indentation.
        /// </summary>
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args) {
            string name;
            if(args.Arguments.Count == 3)
                name = "FromRgb";
            else
                name = "FromArgb";
            return SyntaxFactory.InvocationExpression(BaseVisualBasicColorProvider.GetMemberAccess(memberAcces, name), args).NormalizeWhitespace("    ");
        }
        /// <summary>
        /// Alpha is emitted only when it differs from 255. So ArgbColor(255, 10, 20, 30) produces
        /// (10, 20, 30), which GetInvocation turns into FromRgb, while alpha 128 produces (128, 10,
        /// 20, 30) and FromArgb.
        /// </summary>
        internal static ArgumentListSyntax GetArguments(ArgbColor color) {
            List<ArgumentSyntax> arguments = new List<ArgumentSyntax>();
            if(color.Alpha != 255)
                arguments.Add(GetIntegerArgument(color.Alpha));
            arguments.Add(GetIntegerArgument(color.Red));
            arguments.Add(GetIntegerArgument(color.Green));
            arguments.Add(GetIntegerArgument(color.Blue));
            return SyntaxFactory.ArgumentList().AddArguments(arguments.ToArray());
        }
        /// <summary>
        /// Builds a numeric literal argument whose text is the decimal form of the number and whose
        /// value is the number itself, with no surrounding trivia.
        /// </summary>
        static ArgumentSyntax GetIntegerArgument(int number) {
            return SyntaxFactory.SimpleArgument(SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression,
                SyntaxFactory.Literal(SyntaxFactory.TriviaList(), number.ToString(), number, SyntaxFactory.TriviaList())));
        }
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            return GetRoot(doc, colorInfo, newColor.Color);
        }
    }
}
