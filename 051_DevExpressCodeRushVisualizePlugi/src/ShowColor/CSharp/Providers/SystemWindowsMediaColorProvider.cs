/*
 * Detects calls to System.Windows.Media.Color.FromRgb and FromArgb whose arguments are integer
 * literals or integer constants, turns them into an ArgbColor, and reports the span of the called
 * method's name; it later rewrites such a call when a new color is chosen. GetColor is the
 * detection entry point: it hands invocation nodes to VisitInvocationExpression, which relies on
 * Evaluate to check the target method and on FromSystemDrawingColorFromArgb with
 * TryEvaluateIntegerValue to read each channel. ChangeColor goes through GetRoot, which finds the
 * call at the recorded span and replaces it. The replacement is either a
 * System.Windows.Media.Colors member whose ARGB value matches exactly, found by reflection in
 * GetName, or a new FromRgb/FromArgb call built by GetInvocation and GetArguments. The result is a
 * new syntax root, since Roslyn trees are immutable and the document itself is not changed.
 */
using DevExpress.CodeRush.Platform;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Task = System.Threading.Tasks.Task;

namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp.Providers
{
    /// <summary>
    /// Exported through MEF under the ColorProvider contract, so it is discovered by import rather
    /// than constructed directly by callers.
    /// </summary>
    [Export(typeof(ColorProvider))]
    internal sealed class SystemWindowsMediaColorProvider : BaseColorProvider
    {
        /// <summary>
        /// Qualified WPF color type name, passed to the base constructor for both of its
        /// parameters.
        /// </summary>
        private const string STR_SystemWindowsMediaColor = "System.Windows.Media.Color";

        public SystemWindowsMediaColorProvider() :
            base(STR_SystemWindowsMediaColor, STR_SystemWindowsMediaColor)
        {
        }

        bool IsColorTypeReference(SemanticModel semantic, SimpleNameSyntax name, ITypeSymbol type)
        {
            if (name == null) return false;

            ISymbol symbol = semantic.GetSymbolInfo(name).Symbol;

            return type.Equals(symbol);
        }

        /// <summary>
        /// Concatenates the symbol's default display parts up to the first "(" part, so for a
        /// method the parameter list is dropped and the qualified name remains, e.g.
        /// "System.Windows.Media.Color.FromArgb".
        /// </summary>
        private static string GetFullName(ISymbol symbol)
        {
            var displayParts = symbol.ToDisplayParts();
            var length = displayParts.Length;
            var result = new System.Text.StringBuilder(length);
            for (var i = 0; i < length; i++)
            {
                var str = displayParts[i].ToString();
                if (str == "(")
                    break;
                result.Append(str);
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns null unless the invoked expression binds to a static method whose qualified name
        /// is FromArgb or FromRgb on System.Windows.Media.Color. Both names share one argument
        /// reader, which tells them apart only by argument count.
        /// </summary>
        private ArgbColor Evaluate(SemanticModel semantic, InvocationExpressionSyntax expression)
        {
            ExpressionSyntax expr = expression.Expression;
            if (expr == null) return null;

            // The symbol is null when binding fails or is ambiguous, which also ends detection
            // here.
            ISymbol symbol = semantic.GetSymbolInfo(expr).Symbol;
            if (symbol == null || (symbol.Kind != SymbolKind.Method) || (!symbol.IsStatic))
                return null;

            var fullName = GetFullName(symbol);

            ArgumentListSyntax args = expression.ArgumentList;
            if (args == null)
                return null;

            var argumentList = args.Arguments;
            if (fullName == "System.Windows.Media.Color.FromArgb" ||
                fullName == "System.Windows.Media.Color.FromRgb")
                return FromSystemDrawingColorFromArgb(semantic, argumentList);

            return null;
        }

        /// <summary>
        /// Three arguments are read as r, g, b with alpha fixed at 255, and four as a, r, g, b. Any
        /// other count, or any channel that cannot be read as an integer, yields null. For example
        /// FromRgb(200, 100, 50) gives ArgbColor(255, 200, 100, 50). Values are not clamped to
        /// 0..255 here.
        /// </summary>
        private ArgbColor FromSystemDrawingColorFromArgb(SemanticModel semantic, SeparatedSyntaxList<ArgumentSyntax> arguments)
        {
            switch (arguments.Count)
            {
                case 3:
                    {
                        ExpressionSyntax r, g, b;
                        r = GetArgumentValueByIndexOrName(arguments, 0, "r");
                        g = GetArgumentValueByIndexOrName(arguments, 1, "g");
                        b = GetArgumentValueByIndexOrName(arguments, 2, "b");

                        int rVal, gVal, bVal;
                        if (
                            (r != null)
                            &&
                            (g != null)
                            &&
                            (b != null)
                            &&
                            TryEvaluateIntegerValue(semantic, r, out rVal)
                            &&
                            TryEvaluateIntegerValue(semantic, g, out gVal)
                            &&
                            TryEvaluateIntegerValue(semantic, b, out bVal))
                        {
                            return new ArgbColor(255, rVal, gVal, bVal);
                        }
                        break;
                    }
                case 4:
                    {
                        ExpressionSyntax a, r, g, b;
                        a = GetArgumentValueByIndexOrName(arguments, 0, "a");
                        r = GetArgumentValueByIndexOrName(arguments, 1, "r");
                        g = GetArgumentValueByIndexOrName(arguments, 2, "g");
                        b = GetArgumentValueByIndexOrName(arguments, 3, "b");

                        int aVal, rVal, gVal, bVal;
                        if (
                            (a != null)
                            &&
                            (r != null)
                            &&
                            (g != null)
                            &&
                            (b != null)
                            &&
                            TryEvaluateIntegerValue(semantic, a, out aVal)
                            &&
                            TryEvaluateIntegerValue(semantic, r, out rVal)
                            &&
                            TryEvaluateIntegerValue(semantic, g, out gVal)
                            &&
                            TryEvaluateIntegerValue(semantic, b, out bVal))
                        {
                            return new ArgbColor(aVal, rVal, gVal, bVal);
                        }
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// A named argument whose name equals name wins regardless of its position, so FromRgb(b:
        /// 1, r: 2, g: 3) gives r=2, g=3, b=1. Otherwise the argument at index is used. The callers
        /// checked the count first, so index is always below it.
        /// </summary>
        ExpressionSyntax GetArgumentValueByIndexOrName(SeparatedSyntaxList<ArgumentSyntax> arguments, int index, string name)
        {
            for (int i = 0; i < arguments.Count; i++)
            {
                ArgumentSyntax arg = arguments[i];
                // Null-conditional access covers positional arguments, which have no NameColon.
                IdentifierNameSyntax nameSyntax = arg?.NameColon?.Name;
                if (nameSyntax != null)
                    if (nameSyntax.Identifier.ValueText == name)
                        return arg.Expression;
            }

            return arguments[index].Expression;
        }

        /// <summary>
        /// Accepts two forms: a literal whose token value is int, short or ushort, and a reference
        /// to a const field or const local whose type is byte, sbyte, short, ushort or int.
        /// Anything else, such as casts, arithmetic, negated literals or non-const variables,
        /// returns false and leaves argbValue at -1.
        /// </summary>
        private bool TryEvaluateIntegerValue(
            SemanticModel semantic,
            ExpressionSyntax expression,
            out int argbValue)
        {
            argbValue = -1;
            if (expression == null)
                return false;

            LiteralExpressionSyntax literalExpression = expression as LiteralExpressionSyntax;
            if (literalExpression != null)
            {
                // An integer literal token such as 255 carries a boxed int. A suffixed literal
                // such as 255u carries another type and is rejected below.
                object valueObject = literalExpression.Token.Value;
                
                if (valueObject is int)
                {
                    argbValue = (int)valueObject;
                    return true;
                }

                if (valueObject is short)
                {
                    argbValue = (short)valueObject;
                    return true;
                }

                if (valueObject is ushort)
                {
                    argbValue = (ushort)valueObject;
                    return true;
                }

                return false;
            }

            // Only integral types no wider than int pass this switch. The value must then come
            // from the symbol's compile-time constant.
            ITypeSymbol expressionType = semantic.GetTypeInfo(expression).Type;
            if (expressionType == null)
                return false;

            switch (expressionType.SpecialType)
            {
                case SpecialType.System_Byte:
                case SpecialType.System_SByte:
                case SpecialType.System_Int16:
                case SpecialType.System_UInt16:
                case SpecialType.System_Int32:
                    break;
                default:
                    return false;
            }

            object constantValue = null;

            ISymbol symbol = semantic.GetSymbolInfo(expression).Symbol;
            IFieldSymbol fieldSymbol = symbol as IFieldSymbol;
            // Field constants are checked first, then local constants. A readonly field has no
            // ConstantValue and so fails.
            if (fieldSymbol == null || fieldSymbol.ConstantValue == null)
            {
                ILocalSymbol localSymbol = symbol as ILocalSymbol;
                if (localSymbol != null && localSymbol.ConstantValue != null)
                    constantValue = localSymbol.ConstantValue;
                else
                    return false;
            }
            else
                constantValue = fieldSymbol.ConstantValue;

            // Unboxing needs the exact boxed type, so the cast follows the expression's type. For
            // example, const byte Level = 10 holds a boxed byte and gives argbValue 10.
            switch (expressionType.SpecialType)
            {
                case SpecialType.System_SByte:
                    argbValue = (sbyte)constantValue;
                    break;
                case SpecialType.System_Byte:
                    argbValue = (byte)constantValue;
                    break;
                case SpecialType.System_Int16:
                    argbValue = (Int16)constantValue;
                    break;
                case SpecialType.System_UInt16:
                    argbValue = (UInt16)constantValue;
                    break;
                case SpecialType.System_Int32:
                    argbValue = (int)constantValue;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Produces a ColorInfo only when the call evaluated to a color and its method symbol has a
        /// valid containing type. The reported span covers just the method name, such as FromRgb in
        /// Color.FromRgb(1, 2, 3), or the bare identifier when the call has no qualifier.
        /// </summary>
        public ColorInfo VisitInvocationExpression(SemanticModel semantic, InvocationExpressionSyntax node)
        {
            ArgbColor argbColor = Evaluate(semantic, node);
            if (argbColor == null)
                return null;

            ISymbol symbol = semantic.GetSymbolInfo(node).Symbol;
            if (symbol == null)
                return null;

            INamedTypeSymbol containingType = symbol.ContainingType;
            if ((containingType == null) || (containingType.Kind == SymbolKind.ErrorType))
                return null;

            SimpleNameSyntax name = null;

            // Callee forms other than a simple member access or a plain identifier leave name null
            // and produce no result.
            if (node.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression))
            {
                name = ((MemberAccessExpressionSyntax)node.Expression).Name;
            }
            else if (node.Expression.IsKind(SyntaxKind.IdentifierName))
            {
                name = node.Expression as IdentifierNameSyntax;
            }

            if (name == null)
                return null;
            var sp = name.Span;
            return new ColorInfo(argbColor, sp, Name);
        }

        /// <summary>
        /// Any null node or any node other than an invocation expression yields null.
        /// </summary>
        public override ColorInfo GetColor(SemanticModel semantic, SyntaxNode node)
        {
            if (node == null) return null;

            if (node.Kind() == SyntaxKind.InvocationExpression)
            {
                return VisitInvocationExpression(semantic, node as InvocationExpressionSyntax);
            }

            return null;
        }

        /// <summary>
        /// Compares all four channels against every Color property of System.Windows.Media.Colors
        /// and returns the first exact match, e.g. (255, 255, 0, 0) gives "Red". It returns an
        /// empty string when nothing matches. When names share a value, such as Aqua and Cyan, the
        /// name returned depends on the order GetProperties yields.
        /// </summary>
        internal static string GetName(ArgbColor color)
        {
            foreach(var system in GetNamedColors())
            {
                var c = system.Color;
                if ((color.Alpha == c.A) && (color.Red == c.R) && (color.Green == c.G) && (color.Blue == c.B))
                {
                    return system.Name;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Pairs a color value read from Colors with the name of the property it came from.
        /// </summary>
        class NamedColorInfo
        {
            public System.Windows.Media.Color Color { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Re-runs the reflection lazily on every enumeration and skips properties of other types.
        /// The static properties are read with a null target.
        /// </summary>
        private static IEnumerable<NamedColorInfo> GetNamedColors()
        {
            PropertyInfo[] properties = typeof(System.Windows.Media.Colors).GetProperties();
            foreach (PropertyInfo info in properties)
            {
                if (info.PropertyType == typeof(System.Windows.Media.Color))
                    yield return new NamedColorInfo
                    {
                        Color = (System.Windows.Media.Color)info.GetValue(null),
                        Name = info.Name
                    };
            }
        }

        /// <summary>
        /// Returns a new root with the call replaced, or the unchanged root when the node at the
        /// span is not an identifier. It returns the original root when a replacement cannot be
        /// built or resolved, and null when the document has no syntax root available.
        /// </summary>
        private SyntaxNode GetRoot(Document doc, ColorInfo colorInfo, ArgbColor newColor)
        {
            SyntaxNode root;
            if (!doc.TryGetSyntaxRoot(out root))
                return null;

            SyntaxNode oldRoot = root;
            SyntaxNode typeReference = root.FindNode(colorInfo.ContainingTypeReferenceSpan);
            if (!(typeReference is IdentifierNameSyntax))
                return root;

            // Traced for Color.FromRgb(1, 2, 3) with the span on FromRgb: memberAccess is
            // Color.FromRgb, qualifier becomes Color, and oldNode climbs to the whole invocation.
            MemberAccessExpressionSyntax memberAccess = typeReference.Parent as MemberAccessExpressionSyntax;

            SyntaxNode oldNode = memberAccess;
            if (oldNode == null)
                oldNode = typeReference;

            // When the identifier is the member name, the qualifier is the expression to its left.
            // With no member access it stays null and the rebuilt call is unqualified.
            ExpressionSyntax qualifier = memberAccess;
            if ((memberAccess != null) && (memberAccess.Name == typeReference))
                qualifier = memberAccess.Expression;

            // Climbs at most two levels so that oldNode ends on the enclosing invocation, the
            // whole call to replace.
            if ((oldNode.Parent is InvocationExpressionSyntax) || (oldNode.Parent is MemberAccessExpressionSyntax))
            {
                oldNode = oldNode.Parent;
                if (oldNode.Parent is InvocationExpressionSyntax)
                    oldNode = oldNode.Parent;
            }

            // Tracking is needed because TrackNodes returns a new root that no longer contains the
            // original node instances, so they must be found again by annotation.
            root = root.TrackNodes(typeReference, oldNode);

            string colorName = GetName(newColor);

            SyntaxNode newNode = null;
            // With no exact named match, the call is rebuilt with literal arguments under the same
            // qualifier.
            if (string.IsNullOrEmpty(colorName))
                newNode = GetInvocation(qualifier, GetArguments(newColor));
            else
            {
                // Blocks on the document's semantic model, which binds oldNode from the original
                // tree of that same document.
                SemanticModel model = doc.GetSemanticModelAsync().WaitForResult();
                if (model == null)
                    return oldRoot;

                ExpressionSyntax expression = oldNode as ExpressionSyntax;
                ITypeSymbol type = model.GetTypeInfo(expression).Type;
                if ((type == null) || (type.Kind == SymbolKind.ErrorType))
                    return oldRoot;

                var assembly = type.ContainingAssembly;
                if (assembly == null)
                    return oldRoot;

                // Colors is looked up in the assembly that defines the call's result type, so the
                // replacement refers to that assembly. ToMinimalDisplayString then shortens the
                // name to what the usings at the call position allow, e.g. Colors instead of the
                // full name.
                var namedSymbol = assembly.GetTypeByMetadataName("System.Windows.Media.Colors");
                if (namedSymbol == null)
                    return oldRoot;

                TypeSyntax name = SyntaxFactory.ParseTypeName(namedSymbol.ToMinimalDisplayString(model, colorInfo.ContainingTypeReferenceSpan.Start));

                newNode = GetMemberAccess(name, colorName);
            }

            if ((newNode == null) || (oldNode == null)) return oldRoot;

            // Trivia is copied so surrounding spacing and comments stay in place after
            // NormalizeWhitespace stripped them from the new node.
            newNode = newNode.WithLeadingTrivia(oldNode.GetLeadingTrivia()).WithTrailingTrivia(oldNode.GetTrailingTrivia());
            // GetCurrentNode maps the original oldNode to its tracked counterpart in the new root.
            return root.ReplaceNode(root.GetCurrentNode(oldNode), newNode);
        }

        /// <summary>
        /// Builds qualifier.colorName, e.g. Colors.Red, with normalized spacing.
        /// </summary>
        private SyntaxNode GetMemberAccess(ExpressionSyntax qualifier, string colorName)
        {
            return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
                qualifier,
                SyntaxFactory.IdentifierName(colorName)).NormalizeWhitespace();
        }

        /// <summary>
        /// Three arguments select FromRgb and any other count selects FromArgb. A null qualifier
        /// gives an unqualified call such as FromRgb(1, 2, 3).
        /// </summary>
        internal static InvocationExpressionSyntax GetInvocation(ExpressionSyntax memberAcces, ArgumentListSyntax args)
        {
            string name;
            if (args.Arguments.Count == 3)
                name = "FromRgb";
            else
                name = "FromArgb";

            ExpressionSyntax expr = null;
            IdentifierNameSyntax fromArgb = SyntaxFactory.IdentifierName(name);
            if (memberAcces == null)
                expr = fromArgb;
            else
                expr = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, memberAcces, fromArgb);
            return SyntaxFactory.InvocationExpression(expr, args).NormalizeWhitespace();
        }

        /// <summary>
        /// Alpha 255 is dropped, so (255, 10, 20, 30) becomes (10, 20, 30) and later FromRgb. By
        /// contrast, (128, 10, 20, 30) keeps four arguments for FromArgb.
        /// </summary>
        internal static ArgumentListSyntax GetArguments(ArgbColor color)
        {
            ArgumentListSyntax list = SyntaxFactory.ArgumentList();

            List<ArgumentSyntax> argList = new List<ArgumentSyntax>();

            if (color.Alpha != 255)
                argList.Add(GetIntegerArgument(color.Alpha));
            argList.Add(GetIntegerArgument(color.Red));
            argList.Add(GetIntegerArgument(color.Green));
            argList.Add(GetIntegerArgument(color.Blue));

            return list.AddArguments(argList.ToArray());
        }

        /// <summary>
        /// Creates a numeric literal whose source text is number.ToString() and whose token value
        /// is number.
        /// </summary>
        private static ArgumentSyntax GetIntegerArgument(int number)
        {
            return SyntaxFactory.Argument(
                SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression,
                SyntaxFactory.Literal(SyntaxFactory.TriviaList(), number.ToString(), number, SyntaxFactory.TriviaList())));
        }

        /// <summary>
        /// Uses only the Color part of the dialog result and returns whatever root GetRoot
        /// produces, including null or the unchanged root.
        /// </summary>
        public override SyntaxNode ChangeColor(Document doc, ColorInfo colorInfo, ColorDialogResult newColor)
        {
            return GetRoot(doc, colorInfo, newColor.Color);
        }
    }
}
