/*
 * Supplies the C# syntax work for a refactoring that decomposes a method parameter, filling the
 * base helper's hooks with Roslyn SyntaxFactory calls that build identifiers, types, parameters,
 * named or positional arguments, local declarations and member access chains. GetParameterSymbol
 * and TryGetArgumentSyntax map between a caret position, a parameter declaration and the argument
 * passed for it at a call, asking the semantic model only when a symbol must be resolved.
 * AccessorOf combines FindNode, the two TryGetCorrespondingNode methods and
 * GetFullAccessExpression to split an access chain into the accessed member, its symbol, the path
 * before it and the tail after it. EnsureTypeNameIsCorrect turns type names spelled like Visual
 * Basic, such as Integer or List(Of String), into C# spelling.
 */
using System;
using System.Linq;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Threading;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    /// <summary>
    /// Holds no fields of its own, so each method works only from its arguments and from members of
    /// DecomposeParameterHelper.
    /// </summary>
    internal sealed class CSharpDecomposeParameterHelper : DecomposeParameterHelper {
        /// <summary>
        /// Gives the position just inside a block body: for a body whose '{' is at 120 the result
        /// is 121. A node that is not a BaseMethodDeclarationSyntax, or one with an expression body
        /// or no body, gives 0.
        /// </summary>
        public override int GetMethodBodySpanStart(SyntaxNode node) {
            var method = node as BaseMethodDeclarationSyntax;
            if(method is null || method.Body is null)
                return 0;

            // SpanStart of a block is its open brace, so adding one steps past that single
            // character.
            return method.Body.SpanStart + 1;
        }
        public override SyntaxNode GetStatement(SyntaxNode node) {
            return node.GetParentOrSelf<StatementSyntax>();
        }
        protected override SyntaxNodeOrToken CreateIdentifierInternal(string name) {
            return SyntaxFactory.Identifier(name);
        }
        protected override SyntaxNode CreateParameterSyntaxInternal(SyntaxNodeOrToken identifierToken, SyntaxNode typeSyntax) {
            // AsToken takes the token out of identifierToken; when typeSyntax is not a TypeSyntax
            // the cast yields null and the parameter is built with no type.
            return SyntaxFactory.Parameter(identifierToken.AsToken()).WithType(typeSyntax as TypeSyntax);
        }
        protected override SyntaxNode CreateTypeSyntaxInternal(string name) {
            // ParseTypeName reads the whole string, so qualified, generic, array or nullable names
            // such as List<int> or int[] become one type node instead of a single identifier.
            return SyntaxFactory.ParseTypeName(name);
        }
        /// <summary>
        /// With nameColon "count" and expression x the result is count: x; a null, empty or
        /// whitespace name leaves the argument positional.
        /// </summary>
        protected override SyntaxNode CreateArgumentSyntaxInternal(SyntaxNode expression, string nameColon) {
            var argument = SyntaxFactory.Argument(expression as ExpressionSyntax);
            if(!string.IsNullOrWhiteSpace(nameColon)) {
                var identifiearName = CreateIdentifierSyntax(nameColon) as IdentifierNameSyntax;
                argument = argument.WithNameColon(SyntaxFactory.NameColon(identifiearName));
            }
            return argument;
        }
        /// <summary>
        /// Builds a statement of the form Type name = creation; with one declarator and no
        /// bracketed argument list, e.g. identifier p, type Point and new Point(1, 2) give Point p
        /// = new Point(1, 2);.
        /// </summary>
        SyntaxNode CreateObjectDeclarationSyntax(SyntaxToken identifierToken, TypeSyntax type, ExpressionSyntax creation) {
            return SyntaxFactory.LocalDeclarationStatement(SyntaxFactory.VariableDeclaration(type, SyntaxFactory.SeparatedList<VariableDeclaratorSyntax>().Add(SyntaxFactory.VariableDeclarator(identifierToken, null, SyntaxFactory.EqualsValueClause(creation)))));
        }
        /// <summary>
        /// Builds the same statement shape as CreateObjectDeclarationSyntax for array creations,
        /// e.g. int[] a = new int[3];.
        /// </summary>
        SyntaxNode CreateaArrayDeclarationSyntax(SyntaxToken identifierToken, TypeSyntax type, ExpressionSyntax creation) {
            return SyntaxFactory.LocalDeclarationStatement(SyntaxFactory.VariableDeclaration(type, SyntaxFactory.SeparatedList<VariableDeclaratorSyntax>().Add(SyntaxFactory.VariableDeclarator(identifierToken, null, SyntaxFactory.EqualsValueClause(creation)))));
        }
        /// <summary>
        /// Takes the declared type from the creation expression itself and tags the name token with
        /// identifierAnnotations, so the declared name can be found later by those annotations. Any
        /// creation kind other than the three cases, such as an anonymous object or a target-typed
        /// new(), leaves the result null.
        /// </summary>
        protected override SyntaxNode CreateDeclarationSyntaxInternal(string name, SyntaxNode creation, params SyntaxAnnotation[] identifierAnnotations) {
            SyntaxNode declaration = null;
            var identifierToken = SyntaxFactory.Identifier(name).WithAdditionalAnnotations(identifierAnnotations);
            switch(creation.Kind()) {
                case SyntaxKind.ObjectCreationExpression:
                    var objectCreation = (ObjectCreationExpressionSyntax)creation;
                    declaration = CreateObjectDeclarationSyntax(identifierToken, objectCreation.Type, objectCreation);
                    break;
                case SyntaxKind.ArrayCreationExpression:
                    var arrayCreation = (ArrayCreationExpressionSyntax)creation;
                    declaration = CreateaArrayDeclarationSyntax(identifierToken, arrayCreation.Type, arrayCreation);
                    break;
                case SyntaxKind.ImplicitArrayCreationExpression:
                    var implicitCreation = (ImplicitArrayCreationExpressionSyntax)creation;
                    // An implicit array such as new[] { 1, 2 } has no written type, so the local
                    // is declared with var: var a = new[] { 1, 2 };.
                    declaration = CreateaArrayDeclarationSyntax(identifierToken, SyntaxFactory.IdentifierName("var"), implicitCreation);
                    break;
            }
            return declaration;
        }
        /// <summary>
        /// Folds the names onto the expression from left to right. For expression p, names A and B?
        /// and firstIsConditional true, the first step gives p?.A and the second wraps it in a
        /// plain member access, so the text reads p?.A.B; with firstIsConditional false it reads
        /// p.A.B. names must hold at least one item, since First throws on an empty sequence.
        /// </summary>
        protected override SyntaxNode CreateAccessSyntaxInternal(SyntaxNode expression, IEnumerable<string> names, bool firstIsConditional) {
            Func<SyntaxNode, string, bool, SyntaxNode> CreateAccessSyntaxCore = (expr,name,conditional) => {
                if(conditional)
                    return SyntaxFactory.ConditionalAccessExpression(expr as ExpressionSyntax, SyntaxFactory.MemberBindingExpression(CreateIdentifierSyntax(name) as IdentifierNameSyntax));
                return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, expr as ExpressionSyntax, CreateIdentifierSyntax(name) as IdentifierNameSyntax);
            };
            var count = names.Count();
            // Only the last name loses trailing question marks, e.g. B? becomes B; earlier names
            // are used as given. Select is lazy, so count is taken once here while the trimming
            // runs each time names is enumerated below.
            names = names.Select((x, i) => i == count - 1 ?  x.TrimEnd('?') : x);
            // Only the first link can be conditional; every later name becomes a plain member
            // access whose left side is the chain built so far.
            return names.Skip(1).Aggregate(CreateAccessSyntaxCore(expression,names.First(), firstIsConditional), (accumulator, x) => CreateAccessSyntaxCore(accumulator, x, false));
        }
        protected override SyntaxNode CreateIdentifierSyntaxInternal(string name) {
            return SyntaxFactory.IdentifierName(name);
        }
        public override SyntaxNode GetMethodDeclarationNode(SyntaxNode node) {
            return node.GetParent<BaseMethodDeclarationSyntax>();
        }
        /// <summary>
        /// The whole access chain that starts at the node: p in p.A.B gives p.A.B, and p in p?.A.B the conditional
        /// access that holds it all.
        /// </summary>
        static SyntaxNode GetFullAccessExpression(SyntaxNode node) {
            var current = node;
            // Only the left side climbs: starting at p in p.A.B reaches p.A.B, but starting at the
            // name B returns B, because B is not the Expression of its parent. The climb stops at
            // any other parent, such as the argument in Use(p.A).
            while(current.Parent is MemberAccessExpressionSyntax memberAccess && memberAccess.Expression == current
                || current.Parent is ConditionalAccessExpressionSyntax conditional && conditional.Expression == current)
                current = current.Parent;
            return current;
        }
        public override SyntaxNode GetInvocationSyntax(SyntaxNode node) {
            // A call of the method, or a constructor's call of another constructor (this(...), base(...)).
            return node?.AncestorsAndSelf().FirstOrDefault(x => x is InvocationExpressionSyntax || x is ConstructorInitializerSyntax);
        }
        public override TextSpan GetMethodDeclarationSpan(SyntaxNode node) {
            // A null node, or one with no BaseMethodDeclarationSyntax around it, gives
            // default(TextSpan), which starts at 0 with length 0.
            return node?.GetParentOrSelf<BaseMethodDeclarationSyntax>()?.Span ?? default(TextSpan);
        }
        public override bool CanIntroduceLocal(SyntaxNode node) {
            // A local goes before the statement of the call, so the call must stand in a statement of a block (not in
            // an expression body, a field initializer or a constructor initializer).
            var statement = node.GetParentOrSelf<StatementSyntax>();
            // Statements under a case label sit directly in the SwitchSectionSyntax rather than in
            // a block, so that parent is accepted as well.
            return statement != null && (statement.Parent is BlockSyntax || statement.Parent is SwitchSectionSyntax);
        }
        public override bool IsAccessSyntax(SyntaxNode node) {
            return node is MemberAccessExpressionSyntax || node is ConditionalAccessExpressionSyntax;
        }
        public override bool IsCreationSyntax(SyntaxNode node) {
            // BaseObjectCreationExpressionSyntax covers new T(...) and target-typed new(...);
            // array creations do not derive from it and are not matched.
            return node is BaseObjectCreationExpressionSyntax;
        }
        public override SyntaxNode GetExpressionSyntax(SyntaxNode node) {
            // Gives the expression of the argument that holds the node, e.g. p.A for a node inside
            // Use(p.A); outside any argument the result is null.
            return node.GetParentOrSelf<ArgumentSyntax>()?.Expression;
        }
        /// <summary>
        /// Resolves a node near the caret to a parameter symbol. The switch acts as a small state
        /// machine: each case narrows fromNode to a parameter, an argument or a member access and
        /// jumps with goto case, until the Parameter case asks the semantic model for the declared
        /// symbol or the Argument case matches the argument to a parameter of the called method.
        /// Any branch that cannot narrow further breaks out, and the result stays null.
        /// </summary>
        public override async Task<IParameterSymbol> GetParameterSymbol(TextSpan span, SyntaxNode fromNode, Solution solution, CancellationToken cancellationToken) {
            IParameterSymbol parameterSymbol = null;
            // Picks the list entry whose span covers the caret span, used when the caret lands on
            // a whole parameter or argument list.
            Func<SyntaxNode, bool> predicate = x => x.Span.Contains(span);
            SemanticModel semantic;
            switch (fromNode.Kind()) {
                default: {
                        // Member access is tried first, so with the caret in p.A inside Use(p.A)
                        // the result is parameter p of the enclosing method, not the parameter of
                        // Use that receives the argument; if p is no parameter the result is null
                        // and the argument is not tried.
                        var memberAccess = fromNode.GetParentOrSelf<MemberAccessExpressionSyntax>();
                        if (memberAccess is not null) {
                            fromNode = memberAccess;
                            goto case SyntaxKind.SimpleMemberAccessExpression;
                        }
                        var parameter = fromNode.GetParentOrSelf<ParameterSyntax>();
                        if (parameter is not null) {
                            fromNode = parameter;
                            goto case SyntaxKind.Parameter;
                        }
                        var argument = fromNode.GetParentOrSelf<ArgumentSyntax>();
                        if (argument is not null) {
                            fromNode = argument;
                            goto case SyntaxKind.Argument;
                        }
                        break;
                    }
                case SyntaxKind.Parameter: {
                        var parameterSyntax = fromNode as ParameterSyntax;
                        SemanticModel semanticModel = await GetSemanticModelAsync(parameterSyntax, solution, cancellationToken).ConfigureAwait(false);
                        semantic = semanticModel;
                        parameterSymbol = semantic.GetDeclaredSymbol(parameterSyntax);
                        break;
                    }
                case SyntaxKind.ParameterList: {
                        // For (int a, int b) and a span inside b, b is chosen; a span over the
                        // opening parenthesis lies in no parameter and gives null.
                        fromNode = ((fromNode as ParameterListSyntax) as BaseParameterListSyntax).Parameters.FirstOrDefault(predicate);
                        if(fromNode is not null) 
                            goto case SyntaxKind.Parameter;
                       break;    
                    }
                case SyntaxKind.Argument: {
                        var argument = fromNode as ArgumentSyntax;
                        // GetInvocationSyntax may return a constructor initializer; the cast turns
                        // that into null, so arguments of this(...) or base(...) give no symbol
                        // here.
                        var invocationExpr = GetInvocationSyntax(argument) as InvocationExpressionSyntax;
                        if(invocationExpr is null || invocationExpr.ArgumentList is null)
                            break;
                        var args = invocationExpr.ArgumentList.Arguments;
                        // The nearest invocation above an argument need not own it: in Use(new
                        // Point(x)) the argument x belongs to the object creation, and Use's
                        // argument list does not contain it, so no symbol is given.
                        if(!args.Contains(argument))
                            break;
                        SemanticModel semanticModel = await GetSemanticModelAsync(invocationExpr, solution, cancellationToken).ConfigureAwait(false);
                        semantic = semanticModel;
                        var id = semantic.GetSymbolInfo(invocationExpr);
                        // Symbol is null when the call does not bind to exactly one method, as
                        // after a failed or ambiguous overload resolution, and the search stops.
                        if(!(id.Symbol is IMethodSymbol method))
                            break;
                        // A named argument is matched by its written name, so in M(b: 2, a: 1) the
                        // argument b: 2 gives parameter b whatever its position.
                        if(argument.NameColon is not null) {
                            var argumentNameText = argument.NameColon.Name.GetText();
                            parameterSymbol = method.Parameters.FirstOrDefault(x => SourceText.From(x.Name).ContentEquals(argumentNameText));
                            break;
                        }
                        args = invocationExpr.ArgumentList.Arguments;
                        var index = args.IndexOf(argument);
                        // Positional arguments map by index: for M(params int[] xs) called as M(1,
                        // 2, 3) the first argument gives xs, while index 2 is not below
                        // Parameters.Length 1 and gives null.
                        if(index < 0 || index >= method.Parameters.Length)
                            break;
                        parameterSymbol = method.Parameters[index];
                        break;
                    }
                case SyntaxKind.ArgumentList: {
                        fromNode = ((fromNode as ArgumentListSyntax) as BaseArgumentListSyntax).Arguments.FirstOrDefault(predicate);
                        if (fromNode is not null)
                            goto case SyntaxKind.Argument;
                        break;
                    }
                // Climbs to the outermost plain member access and requires its left side to be a
                // simple identifier, such as p in p.A; a left side like this or Get() gives null.
                case SyntaxKind.SimpleMemberAccessExpression: {
                        var memberAccess = fromNode as MemberAccessExpressionSyntax;
                        if (memberAccess is null)
                            break;
                        while (memberAccess.Parent.IsKind(SyntaxKind.SimpleMemberAccessExpression))
                            memberAccess = memberAccess.Parent as MemberAccessExpressionSyntax;
                        var identifier = memberAccess.Expression as IdentifierNameSyntax;
                        if (identifier is null)
                            break;
                        // Only a MethodDeclarationSyntax ancestor is searched, and parameters are
                        // matched by identifier text, so inside a constructor or operator body no
                        // parameter is found this way.
                        var methodDeclaration = memberAccess.GetParentOrSelf<MethodDeclarationSyntax>();
                        if (methodDeclaration is null)
                            break;
                        var identifierName = identifier.Identifier.Text;
                        fromNode = methodDeclaration.ParameterList.Parameters.FirstOrDefault(x => x.Identifier.Text.Equals(identifierName));
                        if (fromNode is not null)
                            goto case SyntaxKind.Parameter;
                        break;
                    }
            }
            return parameterSymbol;
        }
        /// <summary>
        /// Reads the argument list of either a call or a constructor initializer. parameterIndex
        /// must be below the number of written arguments; among those, a named argument for the
        /// parameter wins over position, so for parameter b at index 1 in M(b: 2, a: 1) the
        /// argument b: 2 is returned, not a: 1. Otherwise both outputs are null and the result is
        /// false.
        /// </summary>
        public override bool TryGetArgumentSyntax(int parameterIndex, IParameterSymbol parameterSymbol, SyntaxNode invocation, out SyntaxNode argument, out SyntaxNode expression) {
            var argumentListSyntax = (invocation as InvocationExpressionSyntax)?.ArgumentList ?? (invocation as ConstructorInitializerSyntax)?.ArgumentList;
            if(argumentListSyntax is not null) {
                var arguments = argumentListSyntax.Arguments;
                if(arguments.Count > parameterIndex) {
                    var parameterName = parameterSymbol.Name;
                    // The written name is compared by content through SourceText, the same way
                    // GetParameterSymbol matches named arguments.
                    argument = arguments.FirstOrDefault(x => x.NameColon is not null && x.NameColon.Name.GetText().ContentEquals(SourceText.From(parameterName)));
                    if(argument is null)
                        argument = arguments[parameterIndex];
                    if(argument is not null) {
                        expression = ((ArgumentSyntax)argument).Expression;
                        return true;
                    }
                }
            }
            argument = null;
            expression = null;
            return false;
        }
        /// <summary>
        /// Gives the first member name to the right of the node's left side. For a member access it
        /// is the node's own Name, B for p.A.B. For a conditional access it comes from WhenNotNull:
        /// p?.A?.B gives the binding .A, p?.A.B walks down to the name A, and p?.M() gives the
        /// binding .M. Any other node gives null.
        /// </summary>
        public override SyntaxNode GetFirstRightSyntaxOrDefault(SyntaxNode node) {
            ExpressionSyntax initial = null;
            if(node is ConditionalAccessExpressionSyntax) {
                var conditionalAccess = node as ConditionalAccessExpressionSyntax;
                if(conditionalAccess.WhenNotNull is not null && conditionalAccess.WhenNotNull is ConditionalAccessExpressionSyntax) {
                    initial = ((ConditionalAccessExpressionSyntax)conditionalAccess.WhenNotNull).Expression;
                }
                else {
                    initial = conditionalAccess.WhenNotNull;
                }
            }
            if (node is MemberAccessExpressionSyntax) {
                initial = (node as MemberAccessExpressionSyntax).Name;
            }

            if(initial is InvocationExpressionSyntax) {
                // A call such as .A.M() is looked at through its callee, so the name is searched
                // in .A.M.
                initial = ((InvocationExpressionSyntax)initial).Expression;
            }
            if(initial is MemberAccessExpressionSyntax) {
                var access = initial as MemberAccessExpressionSyntax;
                // Walks down the left sides to the innermost member access; its left side is
                // either a binding such as .A, whose name is taken, or a plain expression taken as
                // it is.
                while(access.Expression is not null && access.Expression is MemberAccessExpressionSyntax) {
                    access = access.Expression as MemberAccessExpressionSyntax;
                }
                if (access is not null && access.Expression is not null) {
                    if (access.Expression is MemberBindingExpressionSyntax) {
                        initial = ((MemberBindingExpressionSyntax)access.Expression).Name;
                    }
                    else {
                        initial = access.Expression;
                    }
                }
            }
            return initial;
        }
        /// <summary>
        /// Walks a conditional access to pick the node that stands for the accessed member, asking
        /// IsPropertyOfFieldAccessNode where the choice depends on it. In x?.M() the result is x;
        /// in x?.A.B it is the binding .A when IsPropertyOfFieldAccessNode accepts it, else x.
        /// Returns false when nothing is chosen, as for a null expression.
        /// </summary>
        bool TryGetCorrespondingNodeFromConditionalAccessExpression(ConditionalAccessExpressionSyntax expression, SemanticModel semantic, out SyntaxNode node) {
            node = null;
            while (expression is not null && expression.Expression is not null) {
                if(expression.Expression.IsKind(SyntaxKind.InvocationExpression)) {
                    var invocation = expression.Expression as InvocationExpressionSyntax;
                    if(invocation.Expression.IsKind(SyntaxKind.SimpleMemberAccessExpression))
                        node = invocation.Expression;
                    break;
                }
                node = expression.Expression;
                if (expression.WhenNotNull.IsKind(SyntaxKind.MemberBindingExpression)) {
                    expression = expression.WhenNotNull as ConditionalAccessExpressionSyntax;
                    continue;
                }
                if (expression.WhenNotNull.IsKind(SyntaxKind.InvocationExpression)) {
                    node = expression.Expression;
                    break;
                }
                if(expression.WhenNotNull.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
                    var memberAccess = expression.WhenNotNull as MemberAccessExpressionSyntax;
                    if (!IsPropertyOfFieldAccessNode(memberAccess.Expression, semantic))
                        break;
                    node = memberAccess.Expression;
                    break;
                }
                node = expression.WhenNotNull;
                break;
            }
            if (node is null)
                return false;
            // When the chosen node is a plain member access, its left sides are tried from the
            // outside in and the first accepted by IsPropertyOfFieldAccessNode replaces it: for
            // p.A.B?.C with p.A accepted, node becomes p.A; if none is accepted the node stays as
            // chosen.
            if (node.IsKind(SyntaxKind.SimpleMemberAccessExpression)) {
                for (var access = node as MemberAccessExpressionSyntax; access  is not null; access = access.Expression as MemberAccessExpressionSyntax) {
                    if (IsPropertyOfFieldAccessNode(access.Expression, semantic)) {
                        node = access.Expression;
                        break;
                    }
                 }
            }
            return node is not null;
        }
        /// <summary>
        /// A member access directly inside a conditional access first goes through the conditional
        /// path; if that yields nothing, it climbs through parents accepted by
        /// IsPropertyOfFieldAccessNode, so from p.A in p.A.B.C it reaches p.A.B.C when both p.A.B
        /// and p.A.B.C are accepted and stops at the first rejected parent.
        /// </summary>
        bool TryGetCorrespondingNodeFromMemberAccessExpression(MemberAccessExpressionSyntax expression, SemanticModel semantic, out SyntaxNode node) {
            node = null;
            if(expression is null) { return false; }
            if (expression.Parent is ConditionalAccessExpressionSyntax && TryGetCorrespondingNodeFromConditionalAccessExpression((ConditionalAccessExpressionSyntax)expression.Parent, semantic, out node)) {
                return node is not null;
            }
            while(expression.Parent is MemberAccessExpressionSyntax && IsPropertyOfFieldAccessNode(expression.Parent, semantic)) {
                expression = expression.Parent as MemberAccessExpressionSyntax;
            }
            node = expression;
            return node is not null;
        }
        /// <summary>
        /// Looks at the node itself or its parent: a conditional access is tried first, then a
        /// member access, and a node with neither gives null. For the identifier p in p.A.B the
        /// parent p.A starts the member access search.
        /// </summary>
        SyntaxNode FindNode(SyntaxNode from, SemanticModel semantic) {
            SyntaxNode node;
            var conditionalExpr = from as ConditionalAccessExpressionSyntax ?? from.Parent as ConditionalAccessExpressionSyntax;
            if (TryGetCorrespondingNodeFromConditionalAccessExpression(conditionalExpr, semantic, out node)) {
                return node;
            }
            var memberAccessExpr = from as MemberAccessExpressionSyntax ?? from.Parent as MemberAccessExpressionSyntax;
            if (TryGetCorrespondingNodeFromMemberAccessExpression(memberAccessExpr, semantic, out node)) {
                return node;
            }
            return null;
        }
        /// <summary>
        /// Describes the access chain that starts at node, or returns null when no member node or
        /// no property or field symbol is found. Full is the whole chain, Node the chosen access
        /// inside it, Tail the text after Node, and Path the member names up to Node without the
        /// root.
        /// </summary>
        public override Expression AccessorOf(SyntaxNode node, SemanticModel semantic) {
            if(node is null || semantic is null) {
                return null;
            }
            var results = new Expression(node);
            results.Node = FindNode(node, semantic);
            if (results.Node is null)
                return null;
            results.Symbol = GetPropertyOrFieldSymbol(results.Node, semantic);
            if(results.Symbol is null)
                return null;
            results.Full = GetFullAccessExpression(node);
            var fullExprString = results.Full.ToString();
            var nodeExprString = results.Node.ToString();
            // With Full p.Address.City and Node p.Address, Node is found at 0 with length 9, so
            // Tail is .City trimmed to City, and Path below is p and Address without the root,
            // i.e. Address.
            results.Tail = fullExprString.Substring(fullExprString.IndexOf(nodeExprString) + nodeExprString.Length).TrimStart('.','?');
            // Splitting on '.' keeps a '?' on its segment, so a prefix p?.A?.B gives A? and B once
            // the root is skipped.
            results.Path = fullExprString.Substring(0, fullExprString.IndexOf(nodeExprString) + nodeExprString.Length).Split(new []{ '.'}, StringSplitOptions.RemoveEmptyEntries).Skip(1);
            results.IsConditional = results.Full is ConditionalAccessExpressionSyntax;
            // Needs both a conditional chain and some text left after Node; an empty or blank Tail
            // leaves it false.
            results.FirstIsConditionalAccess = results.IsConditional && !string.IsNullOrWhiteSpace(results.Tail);
            return results;
        }
        public override bool IsArgumentSyntax(SyntaxNode node) {
            // A caret on the name of a named argument (x in x: value) is mapped up to the whole
            // argument. IsNamedArgumentSyntax maps the name up the same way before its cast.
            if(node.IsKind(SyntaxKind.IdentifierName) && node.Parent.IsKind(SyntaxKind.NameColon))
                node = node.Parent.Parent;
            return node.IsKind(SyntaxKind.Argument);
        }
        public override bool IsNamedArgumentSyntax(SyntaxNode node) {
            return IsArgumentSyntax(node) && ((node as ArgumentSyntax) ?? (ArgumentSyntax)node.Parent.Parent).NameColon is not null;
        }
        public override bool IsAssignmentSyntax(SyntaxNode node) {
            return node.IsKind(SyntaxKind.SimpleAssignmentExpression);
        }
        public override bool IsIdentifierSyntax(SyntaxNode node) {
            return node.IsKind(SyntaxKind.IdentifierName);
        }
        /// <summary>
        /// Nodes are compared by reference, so left must be the very node from this tree: for p.A =
        /// 5 only that p.A node counts, not p or an equal copy built elsewhere. A node outside any
        /// assignment gives false.
        /// </summary>
        public override bool IsLeftPartOfAssignmentSyntax(SyntaxNode assignment, SyntaxNode left) {
            var assignmentExpr = assignment.GetParentOrSelf<AssignmentExpressionSyntax>();
            if(assignmentExpr is null) {
                return false;
            }
            return assignmentExpr.Left == left;
        }
        /// <summary>
        /// C# members have no Implements clause, so no node counts as one.
        /// </summary>
        public override bool IsImplementsClause(SyntaxNode node) {
            return false;
        }
        /// <summary>
        /// Accepts an ordinary method with exactly two parameters whose first type has no base type
        /// and whose second passes Is("System.EventArgs"), e.g. void OnClick(object sender,
        /// EventArgs e). Interfaces also have a null BaseType, so an interface-typed first
        /// parameter passes too. Constructors and other declarations give false.
        /// </summary>
        public override bool IsEventHandler(SemanticModel semantic, SyntaxNode node) {
            var method = node as MethodDeclarationSyntax;
            if(method is null || method.ParameterList?.Parameters is null || method.ParameterList.Parameters.Count != 2)
                return false;
            var parameters = method.ParameterList.Parameters;
            var param1 = semantic.GetTypeInfo(parameters[0].Type).Type;
            var param2 = semantic.GetTypeInfo(parameters[1].Type).Type;
            if(param1 is null || param2 is null)
                return false;
            return param1.BaseType is null && param2.Is("System.EventArgs");
        }
        /// <summary>
        /// Maps keyword-like words to C# spelling, then generic parentheses to angle brackets:
        /// Dictionary(Of String, Integer) becomes Dictionary(Of string, int) after the first step
        /// and Dictionary&lt;string, int&gt; after the second; Date and DateTime both become
        /// DateTime.
        /// </summary>
        protected override string EnsureTypeNameIsCorrect(string typeName) {
            // Only whole words match, so a keyword inside a longer identifier such as
            // "StringBuilder" stays as it is. Matching ignores case.
            typeName = Regex.Replace(typeName, @"\b(?:object|datetime|date|boolean|bool|byte|char|decimal|double|short|integer|int|long|sbyte|float|single|string|ushort|uinteger|uint|ulong)\b", x => {
                if (x is null)
                    return String.Empty;
                if(String.IsNullOrWhiteSpace(x.Value))
                    return String.Empty;
                // Keys are lowercase because the regex ignores case.
                switch(x.Value.ToLower()) {
                    case "object":
                        return "object";
                    case "date":
                    case "datetime":
                        return "DateTime";
                    case "bool":
                    case "boolean":
                        return "bool";
                    case "byte":
                        return "byte";
                    case "char":
                        return "char";
                    case "decimal":
                        return "decimal";
                    case "double":
                        return "double";
                    case "short":
                        return "short";
                    case "int":
                    case "integer":
                        return "int";
                    case "long":
                        return "long";
                    case "sbyte":
                        return "sbyte";
                    case "float":
                    case "single":
                        return "float";
                    case "string":
                        return "string";
                    case "ushort":
                        return "ushort";
                    case "uint":
                    case "uinteger":
                        return "uint";
                    case "ulong":
                        return "ulong";
                    default:
                        return x.Value;
                }
            }, RegexOptions.IgnoreCase);
            // Unlike the keywords, Of is matched only with the case written here; each ')' becomes
            // '>', closing the list opened where '(Of ' became '<'.
            return Regex.Replace(Regex.Replace(typeName, @"\(\s*Of\s*", "<"), @"\)", ">");
        }
    }
}
