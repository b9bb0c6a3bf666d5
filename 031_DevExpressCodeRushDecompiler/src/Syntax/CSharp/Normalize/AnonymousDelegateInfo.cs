/*
 * Collects facts about one local variable, given its declarator and a root node: the method that
 * holds it, the type its initializer creates or reads a field from, every reference to its name,
 * the values assigned through it and the if statement that tests it. Each public property computes
 * its value on first read from other properties and stores it in a backing field, so results
 * depend on which property is read first. A null result is not stored, so it is computed again on
 * every read. Reading References can replace the variable name and the reference list through
 * CorrectTempVariableReferencesIfNeed, which itself reads CachingFieldExpression and
 * NullCacheCheckingStatement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Threading;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp;
using DevExpress.CodeRush.Core;
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
    class AnonymousDelegateInfo {
        /// <summary>
        /// Null until VarName fills it from the declarator; CorrectTempVariableReferencesIfNeed may
        /// later replace it with the name of a variable that receives the cached value.
        /// </summary>
        string varName;
        string parentMethodName;
        string anonymousTypeName;
        string anonymousTypeFullName;
        SimpleNameSyntax anonymousTypeIdentifier;
        IEnumerable<SyntaxNode> references;
        /// <summary>
        /// Keys are the values assigned through the variable (or a matching declarator), and values
        /// are the assignment nodes (or that declarator again).
        /// </summary>
        IDictionary<SyntaxNode, SyntaxNode> ingoingReferences;
        IList<MemberAccessExpressionSyntax> otherReferences;
        MemberAccessExpressionSyntax delegateAccessExpression;
        MemberAccessExpressionSyntax cachingFieldExpression;
        string cachingFieldName;
        IfStatementSyntax nullCacheCheckingStatement;

        string GetParentMethodName() {
            if(Root is MethodDeclarationSyntax) {
                return ((MethodDeclarationSyntax)Root).Identifier.Text;
            }
            return null;
        }
        /// <summary>
        /// A reference inside the left side of an assignment, as in x.f = value or x = value, maps
        /// value to the whole assignment. A reference that is the target of a member access, as in
        /// x.g, goes to the other list instead. Dictionary.Add throws if the same key comes up
        /// twice.
        /// </summary>
        IDictionary<SyntaxNode, SyntaxNode> GetIngoingReferences(out IList<MemberAccessExpressionSyntax> other) {
            other = new List<MemberAccessExpressionSyntax>();
            Dictionary<SyntaxNode, SyntaxNode> result = new Dictionary<SyntaxNode, SyntaxNode>();
            foreach(SyntaxNode nameNode in References) {
                AssignmentExpressionSyntax assignment;
                MemberAccessExpressionSyntax memberAccess;
                if(nameNode.IsParentedBy(out assignment) && nameNode.IsParentedBy(assignment.Left)) {
                    result.Add(assignment.Right, assignment);
                } else if(nameNode.IsParentedBy(out memberAccess) && memberAccess.Expression == nameNode) {
                    other.Add(memberAccess);
                }
            }
            // The names differ only when the correction step swapped in another variable.
            // References was read above, so varName is already set when HasVarName compares
            // against it.
            if(Declarator?.Identifier.Text != varName) {
                VariableDeclaratorSyntax exVarDeclator = Root.DescendantNodesAndSelf().OfType<VariableDeclaratorSyntax>().FirstOrDefault(HasVarName);
                if(exVarDeclator != null) {
                    result.Add(exVarDeclator, exVarDeclator);
                }
            }
            return result;
        }
        /// <summary>
        /// Fills ingoingReferences as a side effect, so whichever of IngoingReferences or
        /// OtherReferences is read first sets both fields.
        /// </summary>
        IList<MemberAccessExpressionSyntax> GetOtherReferences() {
            IList<MemberAccessExpressionSyntax> other;
            ingoingReferences = GetIngoingReferences(out other);
            return other;
        }
        /// <summary>
        /// Handles two initializer forms. For new T(...), it returns the first NavLink-annotated
        /// node or token whose text starts with "&lt;&gt;c__". For N.T.f, where the target is a
        /// qualified name, it returns T and reports N.T.f as the caching field.
        /// </summary>
        SimpleNameSyntax GetAnonymousTypeIdentifier(out MemberAccessExpressionSyntax cachingField) {
            cachingField = null;
            if(Declarator.Initializer == null) {
                return null;
            }
            ExpressionSyntax exp = Declarator.Initializer?.Value;
            if(exp == null) {
                return null;
            }
            if(exp is ObjectCreationExpressionSyntax) {
                SyntaxNodeOrToken? navLink = (exp as ObjectCreationExpressionSyntax).GetAnnotatedNodesAndTokens("NavLink").FirstOrDefault(n => {
                    if(n.IsToken) {
                        return n.AsToken().Text.StartsWith("<>c__");
                    } else {
                        IdentifierNameSyntax ins = n.AsNode() as IdentifierNameSyntax;
                        return ins != null && ins.Identifier.Text.StartsWith("<>c__");
                    }
                });
                if(navLink.Value.IsNode) {
                    return (SimpleNameSyntax)navLink.Value.AsNode();
                } else if(navLink.Value.IsToken) {
                    return (SimpleNameSyntax)navLink.Value.AsToken().Parent;
                }
                return null;
            }
            MemberAccessExpressionSyntax memberAccess = exp as MemberAccessExpressionSyntax;
            if(memberAccess != null && memberAccess.Expression is QualifiedNameSyntax) {
                cachingField = memberAccess;
                return ((QualifiedNameSyntax)(memberAccess.Expression)).Right;
            }
            return null;
        }
        /// <summary>
        /// Runs the lookup again only for its out value; reading AnonymousTypeIdentifier also fills
        /// cachingFieldExpression through the same out parameter.
        /// </summary>
        MemberAccessExpressionSyntax GetCachingFieldExpression() {
            MemberAccessExpressionSyntax field;
            GetAnonymousTypeIdentifier(out field);
            return field;
        }
        /// <summary>
        /// Looks at the last statement of a block, or at the statement itself when it is not a
        /// block. An empty block gives null because LastOrDefault has nothing to return.
        /// </summary>
        AssignmentExpressionSyntax GetLastAssignment(StatementSyntax statement) {
            if(statement == null) {
                return null;
            }
            BlockSyntax nCCBlockSyntax = statement as BlockSyntax;
            var nCCStatementSyntax = nCCBlockSyntax == null ? statement : nCCBlockSyntax.Statements.LastOrDefault();
            ExpressionStatementSyntax nCCStatement = nCCStatementSyntax as ExpressionStatementSyntax;
            if(nCCStatement == null) {
                return null;
            }
            return nCCStatement.Expression as AssignmentExpressionSyntax;
        }
        /// <summary>
        /// Both branches must end by assigning to the same simple name. For example, if (...) { t =
        /// a; } else t = b; gives "t". A missing else or a member-access target gives null.
        /// </summary>
        string GetLastAssignmentVariableName() {
            AssignmentExpressionSyntax nCCStatementAssigment = GetLastAssignment(NullCacheCheckingStatement.Statement);
            AssignmentExpressionSyntax nCCStatementElseAssigment = GetLastAssignment(NullCacheCheckingStatement.Else?.Statement);
            if(nCCStatementAssigment == null || nCCStatementElseAssigment == null) {
                return null;
            }
            IdentifierNameSyntax nCCLeftIndetifierName = nCCStatementAssigment.Left as IdentifierNameSyntax;
            IdentifierNameSyntax nCCElseLeftIndetifierName = nCCStatementElseAssigment.Left as IdentifierNameSyntax;
            if(nCCLeftIndetifierName == null || nCCElseLeftIndetifierName == null) {
                return null;
            }
            if(nCCLeftIndetifierName.Identifier.Text != nCCElseLeftIndetifierName.Identifier.Text) {
                return null;
            }
            return nCCLeftIndetifierName.Identifier.Text;
        }
        void CorrectTempVariableReferencesIfNeed() {
            // The correction runs only when the initializer reads a caching field and some if
            // statement tests the variable.
            if(CachingFieldExpression == null || NullCacheCheckingStatement == null || CachingFieldName == null) {
                return;
            }
            // The first choice is the shared target of both branches, and its references are then
            // searched across the whole root.
            string name = GetLastAssignmentVariableName();
            if(!String.IsNullOrEmpty(name)) {
                varName = name;
                references = CSharpNormalizeRule.FindReferencesByName(Root, name, CancellationToken);
                return;
            }
            // The fallback looks inside the if statement for assignments of the form field = name.
            // The last match wins, and references are then limited to that statement. With no
            // match, varName and references stay unchanged.
            foreach(SyntaxNode nameNode in CSharpNormalizeRule.FindReferencesByName(NullCacheCheckingStatement, CachingFieldName, CancellationToken)) {
                AssignmentExpressionSyntax assignment;
                if(nameNode.IsParentedBy(out assignment) && assignment.Right is IdentifierNameSyntax && nameNode.IsParentedBy(assignment.Left)) {
                    name = ((IdentifierNameSyntax)assignment.Right).Identifier.Text;
                }
            }
            if(!String.IsNullOrEmpty(name)) {
                varName = name;
                references = CSharpNormalizeRule.FindReferencesByName(NullCacheCheckingStatement, name, CancellationToken);
                return;
            }
        }
        /// <summary>
        /// Builds the member-name prefix from the method name. For Run it gives "&lt;Run&gt;b__".
        /// For "&lt;Run&gt;b__0" it keeps everything up to and including "&gt;b__", giving
        /// "&lt;Run&gt;b__". IsValid reads ParentMethodName first, so from there this runs only
        /// when a name exists.
        /// </summary>
        MemberAccessExpressionSyntax GetDelegateAccessExpression() {
            string methodMarker = ">b__";
            int dollarIndex = ParentMethodName.IndexOf(methodMarker);
            if(dollarIndex < 0) {
                return GetDelegateAccessExpression(String.Format("<{0}>b__", ParentMethodName), References);
            } else {
                return GetDelegateAccessExpression(ParentMethodName.Substring(0, dollarIndex + methodMarker.Length), References);
            }
        }
        MemberAccessExpressionSyntax GetValidMemberAccess(MemberAccessExpressionSyntax memberAccess, string delegatePrefix) {
            if(memberAccess == null || memberAccess.Name == null) {
                return null;
            }
            if(memberAccess.Name.Identifier.Text.StartsWith(delegatePrefix)) {
                return memberAccess;
            }
            return null;
        }
        /// <summary>
        /// Walks backwards through the statements before the one that holds the assignment. It
        /// returns the right side of the first earlier assignment whose member name has the prefix.
        /// The walk does not start unless the assignment's parent is itself a statement, and it
        /// stops once statement becomes null.
        /// </summary>
        MemberAccessExpressionSyntax GetMemberAccessFromPrevStatements(AssignmentExpressionSyntax assignment, string delegatePrefix) {
            if(assignment == null || assignment.Parent == null) {
                return null;
            }
            StatementSyntax statement = assignment.Parent as StatementSyntax;
            while(statement != null) {
                statement = statement.GetPreviousSiblingStatement();
                ExpressionStatementSyntax exprStatement = statement as ExpressionStatementSyntax;
                if(exprStatement != null) {
                    assignment = exprStatement.Expression as AssignmentExpressionSyntax;
                    if(assignment != null) {
                        MemberAccessExpressionSyntax result = GetValidMemberAccess(assignment.Right as MemberAccessExpressionSyntax, delegatePrefix);
                        if(result != null) {
                            return result;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Each reference is tested in order. First it checks for a member access on it with the
        /// prefix, as in x.&lt;Run&gt;b__0. Next it checks whether it is the left side of an
        /// assignment whose right side has the prefix. Last, it searches earlier statements before
        /// its enclosing assignment. The first hit across all references is returned.
        /// </summary>
        MemberAccessExpressionSyntax GetDelegateAccessExpression(string delegatePrefix, IEnumerable<SyntaxNode> references) {
            foreach(SyntaxNode nameNode in references) {
                MemberAccessExpressionSyntax memberAccess;
                if(nameNode.IsParentedBy(out memberAccess)) {
                    memberAccess = GetValidMemberAccess(memberAccess, delegatePrefix);
                    if(memberAccess != null) {
                        return memberAccess;
                    }
                }
                AssignmentExpressionSyntax assignment;
                if(nameNode.IsParentedBy(out assignment) && assignment.Left == nameNode) {
                    memberAccess = GetValidMemberAccess(assignment.Right as MemberAccessExpressionSyntax, delegatePrefix);
                    if(memberAccess != null) {
                        return memberAccess;
                    }
                }
                // This uses whatever assignment encloses the reference, even when the reference is
                // not its left side.
                memberAccess = GetMemberAccessFromPrevStatements(assignment, delegatePrefix);
                if(memberAccess != null) {
                    return memberAccess;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first if statement whose condition contains a reference, as in if (x ==
        /// null).
        /// </summary>
        IfStatementSyntax GetNullCacheCheckingStatement() {
            foreach(SyntaxNode nameNode in References) {
                IfStatementSyntax ics = null;
                if(nameNode.IsParentedBy<IfStatementSyntax>(out ics) && nameNode.IsParentedBy(ics.Condition)) {
                    return ics;
                }
            }
            return null;
        }
        /// <summary>
        /// Prefers the annotation on the identifier token and falls back to the node's annotation.
        /// A constructor target is cut at the last "..ctor(", so "N.T..ctor()" becomes "N.T". A new
        /// NavLink to that type is then built for the same assembly.
        /// </summary>
        SyntaxAnnotation GetNavAnnotation() {
            SyntaxAnnotation result = AnonymousTypeIdentifier?.Identifier.GetNavAnnotation() ?? AnonymousTypeIdentifier?.GetNavAnnotation();
            if(result == null) {
                return null;
            }
            string metadataFullName = result.GetMetadataFullName();
            int ctorIndex = metadataFullName.LastIndexOf("..ctor(");
            if(ctorIndex < 0) {
                return result;
            }
            metadataFullName = metadataFullName.Substring(0, ctorIndex);
            return Annotations.NavLinkAnnotation(result.GetTargetAssemblyFullName(), metadataFullName);
        }
        /// <summary>
        /// Only stores its inputs; all analysis waits until a property is read.
        /// </summary>
        public AnonymousDelegateInfo(VariableDeclaratorSyntax declarator, SyntaxNode root, CancellationToken token) {
            Declarator = declarator;
            Root = root;
            CancellationToken = token;
        }
        public bool IsValid {
            // The && order matters, because DelegateAccessExpression needs a non-null
            // ParentMethodName.
            get { return ParentMethodName != null && AnonymousTypeFullName != null && DelegateAccessExpression != null; }
        }
        public CancellationToken CancellationToken { get; }
        public VariableDeclaratorSyntax Declarator { get; }
        public SyntaxNode Root { get; }
        public string VarName {
            get { return varName ?? (varName = Declarator.Identifier.Text); }
        }
        public string ParentMethodName {
            get { return parentMethodName ?? (parentMethodName = GetParentMethodName()); }
        }
        public SimpleNameSyntax AnonymousTypeIdentifier {
            // The out argument also overwrites cachingFieldExpression, with null when the
            // initializer is an object creation.
            get { return anonymousTypeIdentifier ?? (anonymousTypeIdentifier = GetAnonymousTypeIdentifier(out cachingFieldExpression)); }
        }
        public string AnonymousTypeName {
            get { return anonymousTypeName ?? (anonymousTypeName = AnonymousTypeIdentifier?.Identifier.Text); }
        }
        public string AnonymousTypeFullName {
            get { return anonymousTypeFullName ?? (anonymousTypeFullName = GetNavAnnotation()?.GetMetadataFullName()); }
        }
        public IEnumerable<SyntaxNode> References {
            get {
                if(references == null) {
                    // The list is stored before the correction runs, so the nested read of
                    // References inside it sees this first list instead of starting again.
                    references = CSharpNormalizeRule.FindReferencesByName(Root, VarName, CancellationToken).ToList();
                    CorrectTempVariableReferencesIfNeed();
                }
                return references;
            }
        }
        public IDictionary<SyntaxNode, SyntaxNode> IngoingReferences {
            get { return ingoingReferences ?? (ingoingReferences = GetIngoingReferences(out otherReferences)); }
        }
        public IList<MemberAccessExpressionSyntax> OtherReferences {
            get { return otherReferences ?? (otherReferences = GetOtherReferences()); }
        }
        public MemberAccessExpressionSyntax DelegateAccessExpression {
            get { return delegateAccessExpression ?? (delegateAccessExpression = GetDelegateAccessExpression()); }
        }
        public MemberAccessExpressionSyntax CachingFieldExpression {
            get { return cachingFieldExpression ?? (cachingFieldExpression = GetCachingFieldExpression()); }
        }
        public string CachingFieldName {
            get { return cachingFieldName ?? (cachingFieldName = CachingFieldExpression?.Name.Identifier.Text); }
        }
        public IfStatementSyntax NullCacheCheckingStatement {
            get { return nullCacheCheckingStatement ?? (nullCacheCheckingStatement = GetNullCacheCheckingStatement()); }
        }
        bool HasVarName(VariableDeclaratorSyntax v) {
            // This compares with the field, not the VarName property, so it sees any name swapped
            // in by the correction.
            return v?.Identifier.Text == varName;
        }
    }
}
