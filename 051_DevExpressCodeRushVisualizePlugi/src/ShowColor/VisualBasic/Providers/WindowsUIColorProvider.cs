/*
 * Finds Visual Basic calls to a static method whose full name is Windows.UI.Color.FromArgb with
 * four constant integer arguments, turns them into an ArgbColor, and rewrites the call when a new
 * color is picked. GetColor sends invocation nodes to VisitInvocationExpression, and then to
 * Evaluate and FromSystemDrawingColorFromArgb. The resulting ColorInfo spans the method name.
 * ChangeColor goes through GetRoot, which widens that name to the whole call. GetRoot then
 * replaces the call with a Colors member when GetName finds a name, and otherwise with a new
 * FromArgb call built by GetInvocation and GetArguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic.Providers {
    [Export(typeof(ColorProvider))]
    internal sealed class WindowsUIColorProvider : BaseVisualBasicColorProvider {
        /// <summary>
        /// The constant holds the Windows.UI.Color type name, despite its name. It is passed as
        /// both base arguments and also forms the expected method name Windows.UI.Color.FromArgb.
        /// </summary>
        private const string STR_SystemWindowsMediaColor = "Windows.UI.Color";
        public WindowsUIColorProvider() : base(STR_SystemWindowsMediaColor, STR_SystemWindowsMediaColor) { }

        private bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type) {
            if(name == null)
                return false;
            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;
            // A call that resolves to no symbol compares against null and yields false.
            return type.Equals(symbol);
        }

        private ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression) {
            ExpressionSyntax expr = expression.Expression;
            if(expr == null)
                return null;
            ISymbol symbol = semantic.GetSymbolInfo(expr).Symbol;
            // Only static methods qualify, so an instance method with the same name is ignored.
            if(symbol == null || symbol.Kind != SymbolKind.Method || !symbol.IsStatic)
                return null;
            string methodName = GetFullName(symbol);
            ArgumentListSyntax argumentList = expression.ArgumentList;
            if(argumentList == null)
                return null;
            var arguments = argumentList.Arguments;
            // Any static method other than Windows.UI.Color.FromArgb, including overloads under
            // other names, produces no color.
            if (methodName == STR_SystemWindowsMediaColor + ".FromArgb")
                return FromSystemDrawingColorFromArgb(semantic, arguments);
            return null;
        }

        private ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments) {
            // Exactly four arguments are required. This also keeps the positional fallback indexes
            // 0 to 3 in range.
            if (arguments.Count != 4)
                return null;
            // Each channel is taken by name if given, otherwise by position. For FromArgb(r:=1,
            // g:=2, b:=3, a:=4), alpha is 4, red 1, green 2 and blue 3.
            ExpressionSyntax alpha = GetArgumentValueByIndexOrName(arguments, 0, "a");
            ExpressionSyntax red = GetArgumentValueByIndexOrName(arguments, 1, "r");
            ExpressionSyntax green = GetArgumentValueByIndexOrName(arguments, 2, "g");
            ExpressionSyntax blue = GetArgumentValueByIndexOrName(arguments, 3, "b");
            if (alpha == null || red == null || green == null || blue == null)
                return null;
            int a, r, g, b;
            // Every channel must be a compile-time constant. A variable argument, for example,
            // stops the color from being shown.
            if (!TryEvaluateIntegerValue(semantic, alpha, out a) ||
                !TryEvaluateIntegerValue(semantic, red, out r) ||
                !TryEvaluateIntegerValue(semantic, green, out g) ||
                !TryEvaluateIntegerValue(semantic, blue, out b))
                return null;
            return new ArgbColor(a, r, g, b);
        }
        private ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name) {
            for(int i = 0; i < arguments.Count; i++) {
                ArgumentSyntax argument = arguments[i];
                if(argument.IsNamed) {
                    SimpleArgumentSyntax simpleArg = argument as SimpleArgumentSyntax;
                    if(simpleArg != null && simpleArg.NameColonEquals != null && simpleArg.NameColonEquals.Name != null) {
                        // Names are compared case-insensitively, as Visual Basic treats
                        // identifiers, so A:= and a:= both match.
                        if(string.Equals(simpleArg.NameColonEquals.Name.Identifier.ValueText, name, StringComparison.OrdinalIgnoreCase))
                            return argument.GetExpression();
                    }
                }
            }
            // No matching named argument was found, so the argument at the channel's position is
            // used.
            return arguments[index].GetExpression();
        }
        private bool TryEvaluateIntegerValue(SemanticModel semantic, ExpressionSyntax expression, out int argbValue) {
            // -1 is the value left behind on every failure path.
            argbValue = -1;
            if(expression == null)
                return false;
            var result = semantic.GetConstantValue(expression);
            if(!result.HasValue)
                return false;
            object value = result.Value;
            if(value == null)
                return false;
            // Only SByte, Byte, Short, UShort and Integer constants are accepted. A Long,
            // UInteger, Double or String constant returns false. For example, the Integer literal
            // &HFF gives 255.
            switch(Type.GetTypeCode(value.GetType())) {
                case TypeCode.SByte:
                argbValue = (sbyte)value;
                return true;
                case TypeCode.Byte:
                argbValue = (byte)value;
                return true;
                case TypeCode.Int16:
                argbValue = (short)value;
                return true;
                case TypeCode.UInt16:
                argbValue = (ushort)value;
                return true;
                case TypeCode.Int32:
                argbValue = (int)value;
                return true;
            }
            return false;
        }

        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node) {
            ArgbColor color = Evaluate(semantic, node);
            if(color == null)
                return null;
            // The invocation is resolved again to confirm its method has a valid containing type
            // before a ColorInfo is built.
            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if(symbol == null)
                return null;

            INamedTypeSymbol containingType = symbol.ContainingType;
            if(containingType == null || containingType.Kind == SymbolKind.ErrorType)
                return null;

            SimpleNameSyntax type = null;
            // The span is taken from the method name. For Color.FromArgb(...) it covers FromArgb;
            // for a bare FromArgb(...) it covers that identifier.
            if (node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression))
                type = (node.Expression as MemberAccessExpressionSyntax).Name;
            else if (node.Expression.IsKind(SyntaxKind.IdentifierName))
                type = node.Expression as IdentifierNameSyntax;
            if (type == null)
                return null;
            TextSpan span = type.Span;
            return new ColorInfo(color, span, Name);
        }

        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node) {
            if(node == null)
                return null;
            // Only invocation expressions are examined; all other node kinds give no color.
            switch(node.Kind()) {
                case SyntaxKind.InvocationExpression:
                    return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
            }
            return null;
        }

        internal static string GetName(ArgbColor color) {
            // Names come from the public Color-typed properties of System.Windows.Media.Colors,
            // checked in reflection order with ==. An empty string means no name was found.
            foreach (NamedColorInfo namedColor in GetNamedColors()) {
                ArgbColor namedArgbColor = namedColor.Color;
                if (color == namedArgbColor)
                    return namedColor.Name;
            }
            return string.Empty;
        }
        static IEnumerable<NamedColorInfo> GetNamedColors() {
            Type systemColorsType = typeof(System.Windows.Media.Colors);
            System.Reflection.PropertyInfo[] properties = systemColorsType.GetProperties();
            foreach(var prop in properties) {
                if (prop.PropertyType == typeof(System.Windows.Media.Color))
                    yield return new NamedColorInfo { Color = ArgbColor.FromWpfColor((System.Windows.Media.Color)prop.GetValue(null)), Name = prop.Name };
            }
        }
        private SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ArgbColor newColor) {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;
            SyntaxNode tmpRoot = root;
            SyntaxNode node = tmpRoot.FindNode(colorInfo.ContainingTypeReferenceSpan);
            // The span is expected to land on the method-name identifier recorded by
            // VisitInvocationExpression. Anything else leaves the tree unchanged.
            if (!(node is IdentifierNameSyntax))
                return root;

            MemberAccessExpressionSyntax memberAccessExpression = node.Parent as MemberAccessExpressionSyntax;
            SyntaxNode replaceNode = memberAccessExpression ?? node;
            ExpressionSyntax qualifier = memberAccessExpression;
            // When the identifier is the Name of a member access, the qualifier is the part before
            // the dot. For Windows.UI.Color.FromArgb it is Windows.UI.Color.
            if (memberAccessExpression != null && memberAccessExpression.Name == node)
                qualifier = memberAccessExpression.Expression;
            // Widens the node to be replaced up to the enclosing call. For Color.FromArgb(255, 0,
            // 128, 0), the member access Color.FromArgb becomes the full invocation.
            if (replaceNode.Parent is InvocationExpressionSyntax || replaceNode.Parent is MemberAccessExpressionSyntax) {
                replaceNode = replaceNode.Parent;
                if (replaceNode.Parent is InvocationExpressionSyntax)
                    replaceNode = replaceNode.Parent;
            }
            // TrackNodes returns a new tree. The later ReplaceNode must therefore map replaceNode
            // into that tree with GetCurrentNode, because a node from the old tree is not found
            // there.
            tmpRoot = root.TrackNodes(node, replaceNode);

            string colorName = GetName(newColor);
            SyntaxNode newNode = null;
            if (string.IsNullOrEmpty(colorName))
                newNode = GetInvocation(qualifier, GetArguments(newColor));
            else {
                SemanticModel semanticModel = TaskExt.WaitForResult(doc.GetSemanticModelAsync(), CancellationToken.None);
                if (semanticModel == null)
                    return root;
                var parsed = replaceNode as ExpressionSyntax;
                // The expression's type only gates the rewrite here: an unresolved or error type
                // leaves the source unchanged.
                ITypeSymbol type = semanticModel.GetTypeInfo(parsed).Type;
                if (type == null || type.Kind == SymbolKind.ErrorType) return root;
                if (type.ContainingAssembly == null)
                    return root;

                // Windows.UI.Colors is looked up in the whole compilation, waiting synchronously
                // for it. If it is not found, no rewrite is made.
                INamedTypeSymbol expressionType = TaskExt.WaitForResult(doc.Project.GetCompilationAsync(), CancellationToken.None)?.GetTypeByMetadataName("Windows.UI.Colors");
                if (expressionType == null)
                    return root;

                // The Colors type is displayed as briefly as the code at the original position
                // allows, then used as the qualifier of the color name.
                TypeSyntax parsedType = SyntaxFactory.ParseTypeName(expressionType.ToMinimalDisplayString(semanticModel, colorInfo.ContainingTypeReferenceSpan.Start));
                newNode = GetMemberAccess(parsedType, colorName);
            }

            if (newNode == null || replaceNode == null)
                return root;

            // Copies trivia from the replaced call, so text around the new expression keeps its
            // spacing.
            newNode = newNode.WithLeadingTrivia(replaceNode.GetLeadingTrivia()).WithTrailingTrivia(replaceNode.GetTrailingTrivia());
            root = tmpRoot.ReplaceNode(tmpRoot.GetCurrentNode(replaceNode), newNode);
            return root;
        }
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args, string methodName = "FromArgb") {
            // NormalizeWhitespace gives the generated call standard spacing, such as
            // Color.FromArgb(255, 0, 128, 0). GetRoot then replaces the outer trivia with the
            // original's.
            return SyntaxFactory.InvocationExpression(GetMemberAccess(memberAcces, methodName), args)
                    .NormalizeWhitespace(elasticTrivia: false);
        }
        internal static ArgumentListSyntax GetArguments(ArgbColor color) {
            ArgumentListSyntax arguments = SyntaxFactory.ArgumentList();

            var arguementsArray = new List<ArgumentSyntax>();
            // Always four arguments, in alpha, red, green, blue order, matching the positions
            // FromSystemDrawingColorFromArgb reads back.
            arguementsArray.Add(GetIntegerArgument(color.Alpha));
            arguementsArray.Add(GetIntegerArgument(color.Red));
            arguementsArray.Add(GetIntegerArgument(color.Green));
            arguementsArray.Add(GetIntegerArgument(color.Blue));
            return arguments.AddArguments(arguementsArray.ToArray());
        }
        static ArgumentSyntax GetIntegerArgument(int number) {
            // The literal's text is the decimal form of the number, and its value is the same
            // integer.
            return SyntaxFactory.SimpleArgument(
                SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression,
                    SyntaxFactory.Literal(SyntaxFactory.TriviaList(), number.ToString(), number, SyntaxFactory.TriviaList())));
        }
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor) {
            // Only the dialog's Color is used; any name it carries is ignored, and GetRoot derives
            // the name itself via GetName.
            return GetRoot(doc, colorInfo, newColor.Color);
        }
    }
}
