/*
 * Supplies the Visual Basic pieces for building and inspecting Roslyn syntax trees. The Extensions
 * class picks which token or node of a declaration to hand to NavLinkInfo, and filters statement
 * lists. VisualBasicTypeExpressionSyntaxBuilder maps special, pointer and dynamic types to Visual
 * Basic type syntax, and swaps in concrete generic arguments through a small rewriter.
 * VisualBasicExpressionSyntaxBuilder answers shape questions about Visual Basic expressions,
 * either as kind tests or by splitting a node into its parts through out parameters that are null
 * when the test fails. Both builders pass the given SyntaxBuilder to their bases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic {
    static class Extensions {
        /// <summary>
        /// Returns the identifier text only for a plain IdentifierNameSyntax. Any other node,
        /// including a GenericNameSyntax or a qualified name, gives null.
        /// </summary>
        public static string GetIdentifierName(this SyntaxNode node) {
            var identifier = node as IdentifierNameSyntax;
            return identifier?.Identifier.Text;
        }

        /// <summary>
        /// Checks node kinds in a fixed order, and the first kind that matches decides which token
        /// or node is wrapped in NavLinkInfo. Type, property, method, delegate and generic-name
        /// nodes use their Identifier token. Sub New has no identifier, so its New keyword is used
        /// instead. Anything unmatched ends at the final fallback, which wraps the node itself.
        /// </summary>
        public static bool HasNavAnnotation(this SyntaxNode node, out NavLinkInfo navlinkInfo) {
            var typeDecl = node as TypeStatementSyntax;
            if (typeDecl != null) {
                navlinkInfo = new NavLinkInfo(typeDecl.Identifier);
                return navlinkInfo.HasAnnotation;
            }

            var propertyDecl = node as PropertyStatementSyntax;
            if (propertyDecl != null) {
                navlinkInfo = new NavLinkInfo(propertyDecl.Identifier);
                return navlinkInfo.HasAnnotation;
            }

            var methodDecl = node as MethodStatementSyntax;
            if (methodDecl != null) {
                navlinkInfo = new NavLinkInfo(methodDecl.Identifier);
                return navlinkInfo.HasAnnotation;
            }

            var ctorStmt = node as SubNewStatementSyntax;
            if (ctorStmt != null) {
                navlinkInfo = new NavLinkInfo(ctorStmt.NewKeyword);
                return navlinkInfo.HasAnnotation;
            }

            var delegateDecl = node as DelegateStatementSyntax;
            if (delegateDecl != null) {
                navlinkInfo = new NavLinkInfo(delegateDecl.Identifier);
                return navlinkInfo.HasAnnotation;
            }

            var generic = node as GenericNameSyntax;
            if (generic != null) {
                navlinkInfo = new NavLinkInfo(generic.Identifier);
                return navlinkInfo.HasAnnotation;
            }

            var accessorDecl = node as AccessorStatementSyntax;
            // Unlike the cases above, an accessor is taken here only when its keyword already
            // reports a nav annotation. Otherwise the accessor falls through to the parent checks
            // and the final fallback.
            if (accessorDecl != null && accessorDecl.AccessorKeyword.HasNavAnnotation()) {
                navlinkInfo = new NavLinkInfo(accessorDecl.AccessorKeyword);
                return navlinkInfo.HasAnnotation;
            }

            SyntaxNode parent;
            // For a node under a simple Imports clause or a namespace statement, as found by
            // IsParentedBy with IsDeclaration, the first child node of that parent is wrapped
            // rather than the node itself.
            if (node.IsParentedBy<SimpleImportsClauseSyntax>(IsDeclaration, out parent)) {
                navlinkInfo = new NavLinkInfo(parent.ChildNodes().First());
                return navlinkInfo.HasAnnotation;
            }

            if (node.IsParentedBy<NamespaceStatementSyntax>(IsDeclaration, out parent)) {
                navlinkInfo = new NavLinkInfo(parent.ChildNodes().First());
                return navlinkInfo.HasAnnotation;
            }

            navlinkInfo = new NavLinkInfo(node);
            return navlinkInfo.HasAnnotation;
        }

        /// <summary>
        /// Predicate handed to IsParentedBy in the Imports and namespace lookups above.
        /// </summary>
        public static bool IsDeclaration(SyntaxNode node) {
            return node is DeclarationStatementSyntax;
        }

        /// <summary>
        /// Drops only Continue statements; Exit and other statements pass through unchanged. The
        /// filter is lazy and runs when the result is enumerated.
        /// </summary>
        public static IEnumerable<SyntaxNode> FilterOutFlowBreaks(this IEnumerable<SyntaxNode> nodes) {
            return nodes.Where(n => !(n is ContinueStatementSyntax));
        }
    }

    public class VisualBasicTypeExpressionSyntaxBuilder : TypeExpressionSyntaxBuilder {

        public VisualBasicTypeExpressionSyntaxBuilder(SyntaxBuilder builder)
            : base(builder) {
        }

        /// <summary>
        /// Visual Basic has no pointer type syntax, so a pointer becomes a generic name
        /// __Pointer(Of T); for example int* is rendered as __Pointer(Of Integer). The argument
        /// must be a TypeSyntax, or the cast throws.
        /// </summary>
        public override SyntaxNode PointerTypeExpression(SyntaxNode type) {
            return SyntaxFactory.GenericName("__Pointer", SyntaxFactory.TypeArgumentList((TypeSyntax)type));
        }

        /// <summary>
        /// Visual Basic has no dynamic type, so dynamic is rendered as Object.
        /// </summary>
        public override SyntaxNode DynamicTypeExpression() {
            return TypeExpression(SpecialType.System_Object);
        }

        /// <summary>
        /// Void, IntPtr and UIntPtr are emitted as plain identifiers. Every other special type goes
        /// to CodeGenerator.TypeExpression.
        /// </summary>
        public override SyntaxNode TypeExpression(SpecialType specialType) {
            if (specialType == SpecialType.System_Void) {
                return SyntaxFactory.IdentifierName("Void");
            }
            if (specialType == SpecialType.System_IntPtr) {
                return CodeGenerator.IdentifierName("IntPtr");
            }
            if (specialType == SpecialType.System_UIntPtr) {
                return CodeGenerator.IdentifierName("UIntPtr");
            }
            return CodeGenerator.TypeExpression(specialType);
        }

        protected override SyntaxNode ReplaceTypeParamsByGenericArguments(SyntaxNode typeSyntax, IList<SyntaxNode> typeArguments) {
            // The arguments are stored on a new rewriter for each call, so no substitution state
            // carries over between calls.
            var rewriter = new GenericNameRewriter() { TypeArguments = typeArguments };
            return rewriter.Visit(typeSyntax);
        }

        internal class GenericNameRewriter : VisualBasicSyntaxRewriter {
            public IList<SyntaxNode> TypeArguments { get; set; }

            /// <summary>
            /// Yields one supplied argument per existing type argument, taken by position from
            /// index 0. For example, List(Of T) with TypeArguments [Integer] becomes List(Of
            /// Integer). If the node has more type arguments than were supplied, the indexer
            /// throws.
            /// </summary>
            IEnumerable<TypeSyntax> Args(GenericNameSyntax node) {
                int i = 0;
                foreach (var n in node.TypeArgumentList.ChildNodes()) {
                    yield return (TypeSyntax)TypeArguments[i++];
                }
            }

            /// <summary>
            /// Replaces the whole type argument list without visiting its children. Nested generic
            /// names inside the old list are therefore discarded, not rewritten.
            /// </summary>
            public override SyntaxNode VisitGenericName(GenericNameSyntax node) {
                return node.WithTypeArgumentList(SyntaxFactory.TypeArgumentList(SyntaxFactory.SeparatedList(Args(node))));
            }

            /// <summary>
            /// For a nullable type such as T?, the element type becomes the only supplied argument.
            /// Single throws unless exactly one argument was given.
            /// </summary>
            public override SyntaxNode VisitNullableType(NullableTypeSyntax node) {
                return node.WithElementType((TypeSyntax)TypeArguments.Single());
            }
        }
    }

    public class VisualBasicExpressionSyntaxBuilder : ExpressionSyntaxBuilder {
        public VisualBasicExpressionSyntaxBuilder(SyntaxBuilder builder)
            : base(builder) {
        }

        public override bool IsLiteralExpression(SyntaxNode node) {
            return node is LiteralExpressionSyntax;
        }

        /// <summary>
        /// In Visual Basic the And operator is the bitwise/non-short-circuit form, while AndAlso is
        /// a separate kind that does not match here.
        /// </summary>
        public override bool IsBitwiseAndExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.AndExpression);
        }

        /// <summary>
        /// Visual Basic writes null as the Nothing literal.
        /// </summary>
        public override bool IsNullLiteralExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.NothingLiteralExpression);
        }

        public override bool IsFalseLiteralExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.FalseLiteralExpression);
        }

        public override bool IsInvocationExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.InvocationExpression);
        }

        public override bool IsObjectCreationExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.ObjectCreationExpression);
        }

        public override bool IsMemberAccessExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.SimpleMemberAccessExpression);
        }

        /// <summary>
        /// Me is the Visual Basic counterpart of this.
        /// </summary>
        public override bool IsThisExpression(SyntaxNode node) {
            return node.IsKind(SyntaxKind.MeExpression);
        }

        /// <summary>
        /// Casts without checking, so a node that is not a binary expression throws; this also
        /// applies to GetBinaryExpressionRight.
        /// </summary>
        public override SyntaxNode GetBinaryExpressionLeft(SyntaxNode binaryExpression) {
            return ((BinaryExpressionSyntax)binaryExpression).Left;
        }

        public override SyntaxNode GetBinaryExpressionRight(SyntaxNode binaryExpression) {
            return ((BinaryExpressionSyntax)binaryExpression).Right;
        }

        /// <summary>
        /// Token.Value is the parsed value of the literal, so the literal 5 gives a boxed int 5
        /// rather than the text "5".
        /// </summary>
        public override object GetLiteralExpressionValue(SyntaxNode literaExpression) {
            return ((LiteralExpressionSyntax)literaExpression).Token.Value;
        }

        /// <summary>
        /// Strips any depth of parentheses, for example ((x)) down to x.
        /// </summary>
        public override SyntaxNode RemoveParenthesizedExpressions(SyntaxNode node) {
            while (node is ParenthesizedExpressionSyntax) {
                node = ((ParenthesizedExpressionSyntax)node).Expression;
            }
            return node;
        }

        /// <summary>
        /// TryCast(expr, T) is the Visual Basic as-style cast; both outs are null when the node is
        /// something else.
        /// </summary>
        public override bool IsTryCastExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode typeNode) {
            var e = node as TryCastExpressionSyntax;
            if (e == null) {
                expression = typeNode = null;
                return false;
            }
            expression = e.Expression;
            typeNode = e.Type;
            return true;
        }

        /// <summary>
        /// Matches only the three-operand If(c, a, b) form. The two-operand If(a, b) is a different
        /// node type and returns false.
        /// </summary>
        public override bool IsConditionalExpression(SyntaxNode node, out SyntaxNode condition, out SyntaxNode whenTrue, out SyntaxNode whenFalse) {
            condition = whenTrue = whenFalse = null;
            var e = node as TernaryConditionalExpressionSyntax;
            if (e == null) {
                return false;
            }
            condition = e.Condition;
            whenTrue = e.WhenTrue;
            whenFalse = e.WhenFalse;
            return true;
        }

        /// <summary>
        /// Visual Basic assignment is a statement, so AssignmentStatementSyntax is what carries the
        /// left and right sides here.
        /// </summary>
        public override bool IsAssignment(SyntaxNode node, out SyntaxNode left, out SyntaxNode right) {
            left = right = null;
            var a = node as AssignmentStatementSyntax;
            if (a == null) {
                return false;
            }
            left = a.Left;
            right = a.Right;
            return true;
        }

        public override bool IsParenthesizedExpression(SyntaxNode node, out SyntaxNode expression) {
            expression = null;
            var p = node as ParenthesizedExpressionSyntax;
            if (p == null) {
                return false;
            }
            expression = p.Expression;
            return true;
        }

        /// <summary>
        /// The Visual Basic type test is written TypeOf x Is T, which Roslyn models as
        /// TypeOfExpressionSyntax.
        /// </summary>
        public override bool IsIsExpression(SyntaxNode node, out SyntaxNode expression, out SyntaxNode type) {
            expression = type = null;
            var e = node as TypeOfExpressionSyntax;
            if (e == null) {
                return false;
            }
            expression = e.Expression;
            type = e.Type;
            return true;
        }

        public override bool IsArrayCreationExpression(SyntaxNode node) {
            // A null node returns false instead of throwing.
            return node != null && node.Kind() == SyntaxKind.ArrayCreationExpression;
        }

        /// <summary>
        /// Lets callers pass a node that is still wrapped as a simple argument of an invocation.
        /// </summary>
        SyntaxNode UnwrapArgumentIfNeeded(SyntaxNode node) {
            var arg = node as SimpleArgumentSyntax;
            return (arg == null) ? node : arg.Expression;
        }

        /// <summary>
        /// Succeeds only for a single bound given as a simple argument. For example, New Integer(9)
        /// {} gives type Integer and size 9, passed on as written. New Integer() {1, 2} has no
        /// bounds and returns false. New Integer(2, 3) {} has two bounds and returns false. A range
        /// bound such as (0 To 9) is not a SimpleArgumentSyntax and returns false.
        /// </summary>
        public override bool IsArrayCreationExpression(SyntaxNode node, out SyntaxNode type, out SyntaxNode size) {
            type = size = null;
            var e = UnwrapArgumentIfNeeded(node) as ArrayCreationExpressionSyntax;
            if (e == null) {
                return false;
            }
            if (e.Type == null) {
                return false;
            }
            var args = e.ArrayBounds;
            if (args == null || args.Arguments.Count != 1) {
                return false;
            }
            var arg = args.Arguments[0] as SimpleArgumentSyntax;
            if (arg == null) {
                return false;
            }
            type = e.Type;
            size = arg.Expression;
            return true;
        }

        /// <summary>
        /// Compares the identifier text exactly with ==, so a name written in different case does
        /// not match.
        /// </summary>
        public override bool IsIdentifierName(SyntaxNode node, string name) {
            var id = node as IdentifierNameSyntax;
            if (id != null) {
                return id.Identifier.Text == name;
            }
            return false;
        }

        public override bool IsAddressOfExpression(SyntaxNode node) {
            return node != null && node.Kind() == SyntaxKind.AddressOfExpression;
        }

        /// <summary>
        /// Matches only a unary AddressOf expression, and then exposes the method expression it
        /// refers to as the operand.
        /// </summary>
        public override bool IsAddressOfExpression(SyntaxNode node, out SyntaxNode operand) {
            operand = null;

            var unary = node as UnaryExpressionSyntax;
            if (unary == null || unary.Kind() != SyntaxKind.AddressOfExpression) {
                return false;
            }

            operand = unary.Operand;
            return true;
        }

        public override string GetIdentifierName(SyntaxNode node) {
            return node.GetIdentifierName();
        }

        /// <summary>
        /// The cast requires an ExpressionSyntax; any other node throws before simplification.
        /// </summary>
        public override SyntaxNode Simplify(SyntaxNode expression) {
            return ((ExpressionSyntax)expression).Simplify();
        }

        /// <summary>
        /// A method reference is rendered in Visual Basic as AddressOf followed by the given node.
        /// </summary>
        public override SyntaxNode MethodReferenceExpression(SyntaxNode node) {
            return CodeGenerator.AddressOfExpression(node);
        }
    }
}
