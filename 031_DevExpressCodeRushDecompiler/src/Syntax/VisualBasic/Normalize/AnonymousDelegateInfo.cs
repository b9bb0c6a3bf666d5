/*
 * Gathers facts about one local variable in a Visual Basic method that holds an instance whose
 * members are delegates, and caches each fact on first read. The facts are the variable's name,
 * the enclosing method's name, the type identifier and full metadata name of the assigned object,
 * the variable's references, and the delegate member reached through it. Most properties build on
 * References. Reading References may first call CorrectTempVariableReferencesIfNeed, which can
 * switch the tracked name to a temporary variable filled by an If/Else null-check block. Cached
 * values are stored through `??`, so a result of null is recomputed on every read.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class AnonymousDelegateInfo {
        public AnonymousDelegateInfo(VariableDeclaratorSyntax declarator, SyntaxNode root, CancellationToken token) {
            this.Declarator = declarator;
            this.Root = root;
            this.CancellationToken = token;
        }
        /// <summary>
        /// The order of the `&amp;&amp;` checks matters: DelegateAccessExpression calls IndexOf on
        /// ParentMethodName, so it is evaluated only after ParentMethodName is known to be
        /// non-null.
        /// </summary>
        public bool IsValid { get { return ParentMethodName != null && AnonymousTypeFullName != null && DelegateAccessExpression != null; } }
        public CancellationToken CancellationToken { get; }
        public VariableDeclaratorSyntax Declarator { get; }
        public SyntaxNode Root { get; }

        string varName;
        /// <summary>
        /// Takes only the first name of the declarator, so for `Dim a, b As X` this is "a".
        /// CorrectTempVariableReferencesIfNeed can later overwrite the backing field with another
        /// variable's name.
        /// </summary>
        public string VarName { get { return varName ?? (varName = Declarator.Names.First().Identifier.Text); } }

        string parentMethodName;
        public string ParentMethodName { get { return parentMethodName ?? (parentMethodName = GetParentMethodName()); } }
        /// <summary>
        /// Returns null unless Root is a method block. Bracketed names lose every leading '[' and
        /// trailing ']', so "[Run]" becomes "Run".
        /// </summary>
        string GetParentMethodName() {
            MethodBlockSyntax methodNode = Root as MethodBlockSyntax;
            if(methodNode == null)
                return null;
            string result = methodNode.SubOrFunctionStatement.Identifier.Text;
            return result.TrimStart('[').TrimEnd(']');
        }

        SimpleNameSyntax anonymousTypeIdentifier;
        /// <summary>
        /// Reading this property also fills cachingFieldExpression as a side effect, through the
        /// out parameter.
        /// </summary>
        public SimpleNameSyntax AnonymousTypeIdentifier { get { return anonymousTypeIdentifier ?? (anonymousTypeIdentifier = GetAnonymousTypeIdentifier(out cachingFieldExpression)); } }
        /// <summary>
        /// Recognises two initializer shapes. The first is `New ...` carrying a "NavLink"
        /// annotation on a token or identifier whose text begins with "&lt;&gt;c__". The second is
        /// `A.B.Field`, which returns B and reports the whole member access as the caching field.
        /// Any other shape returns null.
        /// </summary>
        SimpleNameSyntax GetAnonymousTypeIdentifier(out MemberAccessExpressionSyntax cachingField) {
            cachingField = null;
            if(Declarator.Initializer == null)
                return null;
            var initValue = Declarator.Initializer?.Value;
            if(initValue == null)
                return null;
            ObjectCreationExpressionSyntax objectCreation = initValue as ObjectCreationExpressionSyntax;
            if(objectCreation != null) {
                var annotatedNode = objectCreation.GetAnnotatedNodesAndTokens("NavLink").FirstOrDefault(n => {
                    if(n.IsToken)
                        return n.AsToken().Text.StartsWith("<>c__");
                    IdentifierNameSyntax id = n.AsNode() as IdentifierNameSyntax;
                    return id != null && id.Identifier.Text.StartsWith("<>c__");
                });
                // When no annotated item matches, FirstOrDefault yields a default value that is
                // neither a node nor a token, so execution falls through to the null return.
                if(annotatedNode.IsNode)
                    return (SimpleNameSyntax)annotatedNode.AsNode();
                if(annotatedNode.IsToken)
                    return (SimpleNameSyntax)annotatedNode.AsToken().Parent;
                return null;
            }
            MemberAccessExpressionSyntax memberAccess = initValue as MemberAccessExpressionSyntax;
            if(memberAccess != null && memberAccess.Expression is QualifiedNameSyntax) {
                cachingField = memberAccess;
                // For `A.B.Field` the qualified name is `A.B`, so this returns B and cachingField
                // holds the whole `A.B.Field` expression.
                return ((QualifiedNameSyntax)memberAccess.Expression).Right;
            }
            return null;
        }


        public IEnumerable<SyntaxNode> References { get {
                if(references == null) {
                    // The list is materialised and stored before the correction runs. This matters
                    // because the correction reads NullCacheCheckingStatement, which enumerates
                    // References; storing first means that read sees a stored value instead of
                    // re-entering this getter.
                    references = VisualBasicNormalizeRule.GetReferences(Root, VarName, CancellationToken).ToList();
                    CorrectTempVariableReferencesIfNeed();
                } return references; } }
        IEnumerable<SyntaxNode> references;

        public IDictionary<SyntaxNode, SyntaxNode> IngoingReferences { get { return ingoingReferences ?? (ingoingReferences = GetIngoingReferences(out otherReferences)); } }
        IDictionary<SyntaxNode, SyntaxNode> ingoingReferences;
        IList<MemberAccessExpressionSyntax> otherReferences;
        public IList<MemberAccessExpressionSyntax> OtherReferences { get { return otherReferences ?? (otherReferences = GetOtherReferences()); } }

        /// <summary>
        /// Sorts references into two groups. A reference under the left side of an assignment maps
        /// that assignment's right-hand value to the assignment itself. A reference used as the
        /// target object of a member access is added to the "other" list.
        /// </summary>
        IDictionary<SyntaxNode, SyntaxNode> GetIngoingReferences(out IList<MemberAccessExpressionSyntax> other) {
            other = new List<MemberAccessExpressionSyntax>();
            Dictionary<SyntaxNode, SyntaxNode> result = new Dictionary<SyntaxNode, SyntaxNode>();
            foreach(SyntaxNode refNode in References) {
                AssignmentStatementSyntax assignment = null;
                if(refNode.IsParentedBy(out assignment) && refNode.IsParentedBy(assignment.Left))
                    result.Add(assignment.Right, assignment);
                else {
                    MemberAccessExpressionSyntax otherRef = null;
                    if(refNode.IsParentedBy(out otherRef) && otherRef.Expression == refNode)
                        other.Add(otherRef);
                }
            }
            // If the correction step replaced the tracked name, the declaration of that
            // replacement variable is also recorded as an ingoing source. It is keyed by its
            // declarator and mapped to its enclosing statement.
            string declVarName = Declarator?.Names.First()?.Identifier.Text;
            if(declVarName != varName) {
                VariableDeclaratorSyntax viewDeclarator2 = Root.DescendantNodesAndSelf().OfType<VariableDeclaratorSyntax>().FirstOrDefault(v => v?.Names.First()?.Identifier.Text == varName);
                if(viewDeclarator2 != null)
                    result.Add(viewDeclarator2, viewDeclarator2.GetParent<StatementSyntax>());
            }
            return result;
        }
        IList<MemberAccessExpressionSyntax> GetOtherReferences() {
            return null;
        }

        MemberAccessExpressionSyntax delegateAccessExpression;
        public MemberAccessExpressionSyntax DelegateAccessExpression { get { return delegateAccessExpression ?? (delegateAccessExpression = GetDelegateAccessExpression()); } }
        /// <summary>
        /// Builds the member-name prefix to search for. For a method named "Run" the prefix is
        /// "&lt;Run&gt;b__". For a method already named "&lt;Run&gt;b__3", IndexOf("&gt;b__") is 4,
        /// and Substring(0, 8) gives the same prefix "&lt;Run&gt;b__".
        /// </summary>
        MemberAccessExpressionSyntax GetDelegateAccessExpression() {
            string delegatePrefixRoot = ">b__";
            int delegatePrefixRootIndex = this.ParentMethodName.IndexOf(delegatePrefixRoot);
            if(delegatePrefixRootIndex < 0)
                return GetDelegateAccessExpression(string.Format("<{0}>b__", this.ParentMethodName), this.References);
            return GetDelegateAccessExpression(this.ParentMethodName.Substring(0, delegatePrefixRootIndex + delegatePrefixRoot.Length), this.References);
        }
        /// <summary>
        /// Accepts a member access either on its own or as the operand of a unary expression such
        /// as `AddressOf x.M`. It is returned only when the member name starts with the prefix.
        /// </summary>
        MemberAccessExpressionSyntax GetValidMemberAccess(ExpressionSyntax expression, string delegatePrefix) {
            var memberAccess = expression as MemberAccessExpressionSyntax;
            if(memberAccess == null)
                memberAccess = (expression as UnaryExpressionSyntax)?.Operand as MemberAccessExpressionSyntax;
            if(memberAccess == null)
                return null;
            if(memberAccess.Name?.Identifier.Text.StartsWith(delegatePrefix) == true)
                return memberAccess;
            return null;
        }
        /// <summary>
        /// Walks backwards through the sibling statements before the assignment. It returns the
        /// nearest earlier assignment whose right side matches the prefix, and stops once no
        /// earlier sibling exists.
        /// </summary>
        MemberAccessExpressionSyntax GetMemberAccessFromPrevStatements(AssignmentStatementSyntax assignment, string delegatePrefix) {
            if(assignment == null || assignment.Parent == null)
                return null;
            StatementSyntax prevStatement = assignment;
            while(prevStatement != null) {
                prevStatement = prevStatement.GetPreviousSiblingStatement();
                AssignmentStatementSyntax prevStatementAssignment = prevStatement as AssignmentStatementSyntax;
                if(prevStatementAssignment != null) {
                    MemberAccessExpressionSyntax memberAccess = GetValidMemberAccess(prevStatementAssignment.Right, delegatePrefix);
                    if(memberAccess != null)
                        return memberAccess;
                }
            }
            return null;
        }
        /// <summary>
        /// Each reference is tested in three steps, and the first hit across all references wins.
        /// First, a member access directly on the variable with a matching name. Second, the
        /// variable as the whole left side of an assignment whose right side matches. Third,
        /// matching assignments in earlier statements; when no assignment encloses the reference,
        /// that helper returns null.
        /// </summary>
        MemberAccessExpressionSyntax GetDelegateAccessExpression(string delegatePrefix, IEnumerable<SyntaxNode> references) {
            foreach (SyntaxNode refNode in references) {
                MemberAccessExpressionSyntax memberAccess = null;
                if(refNode.IsParentedBy(out memberAccess)) {
                    if(memberAccess.Name.Identifier.Text.StartsWith(delegatePrefix))
                        return memberAccess;
                }
                AssignmentStatementSyntax assignment = null;
                if(refNode.IsParentedBy(out assignment) && assignment.Left == refNode) {
                    memberAccess = GetValidMemberAccess(assignment.Right, delegatePrefix);
                    if(memberAccess != null)
                        return memberAccess;
                }
                memberAccess = GetMemberAccessFromPrevStatements(assignment, delegatePrefix);
                if(memberAccess != null)
                    return memberAccess;
            }
            return null;
        }

        MemberAccessExpressionSyntax cachingFieldExpression;
        public MemberAccessExpressionSyntax CachingFieldExpression { get { return cachingFieldExpression ?? (cachingFieldExpression = GetCachingFieldExpression()); } }
        /// <summary>
        /// Re-runs the initializer analysis only to obtain its out value, which is non-null only
        /// for the `A.B.Field` shape.
        /// </summary>
        MemberAccessExpressionSyntax GetCachingFieldExpression() {
            MemberAccessExpressionSyntax cachingField;
            GetAnonymousTypeIdentifier(out cachingField);
            return cachingField;
        }

        string cachingFieldName;
        public string CachingFieldName { get { return cachingFieldName ?? (cachingFieldName = CachingFieldExpression?.Name.Identifier.Text); } }

        IfStatementSyntax nullCacheCheckingStatement;
        public IfStatementSyntax NullCacheCheckingStatement { get { return nullCacheCheckingStatement ?? (nullCacheCheckingStatement = GetNullCacheCheckingStatement()); } }

        /// <summary>
        /// Finds the first If statement whose condition contains a reference to the variable, such
        /// as the null test that guards a cached value.
        /// </summary>
        IfStatementSyntax GetNullCacheCheckingStatement() {
            foreach (SyntaxNode refNode in References) {
                IfStatementSyntax ifParent = null;
                if(refNode.IsParentedBy(out ifParent) && refNode.IsParentedBy(ifParent.Condition))
                    return ifParent;
            }
            return null;
        }

        /// <summary>
        /// Takes the navigation annotation from the identifier token, or else from the identifier
        /// node. A constructor link is cut back to its type: "N.T..ctor()" has "..ctor(" at index
        /// 3, so it becomes "N.T", and a new link is rebuilt with the same target assembly.
        /// </summary>
        SyntaxAnnotation GetNavAnnotation() {
            var result = (AnonymousTypeIdentifier?.Identifier.GetNavAnnotation() ?? AnonymousTypeIdentifier?.GetNavAnnotation());
            if(result == null)
                return null;
            string metadataFullName = result.GetMetadataFullName();
            int ctorIndex = metadataFullName.LastIndexOf("..ctor(");
            if(ctorIndex < 0)
                return result;
            metadataFullName = metadataFullName.Substring(0, ctorIndex);
            return Annotations.NavLinkAnnotation(result.GetTargetAssemblyFullName(), metadataFullName);
        }
        string anonymousTypeName;
        public string AnonymousTypeName { get { return anonymousTypeName ?? (anonymousTypeName = AnonymousTypeIdentifier?.Identifier.Text); } }
        string anonymousTypeFullName;
        public string AnonymousTypeFullName { get { return anonymousTypeFullName ?? (anonymousTypeFullName = GetNavAnnotation()?.GetMetadataFullName()); } }

        /// <summary>
        /// Handles the shape where both the Then branch and the Else branch of the null-check block
        /// end by assigning the same simple variable, as in `tmp = New ...` and `tmp = cache`. It
        /// returns that variable's name, or null if the branches differ or do not end in such
        /// assignments.
        /// </summary>
        string GetLastAssignmentVariableName() {
            MultiLineIfBlockSyntax ifNode = this.NullCacheCheckingStatement?.Parent as MultiLineIfBlockSyntax;
            if(ifNode == null)
                return null;
            AssignmentStatementSyntax ifAssignment = ifNode.Statements.LastOrDefault() as AssignmentStatementSyntax;
            AssignmentStatementSyntax elseAssignment = ifNode.ElseBlock?.Statements.LastOrDefault() as AssignmentStatementSyntax;
            if(ifAssignment == null || elseAssignment == null)
                return null;
            IdentifierNameSyntax ifAssignedName = ifAssignment.Left as IdentifierNameSyntax;
            IdentifierNameSyntax elseAssignedName = elseAssignment.Left as IdentifierNameSyntax;
            if(ifAssignedName == null || elseAssignedName == null)
                return null;
            if(ifAssignedName.Identifier.Text != elseAssignedName.Identifier.Text)
                return null;
            return ifAssignedName.Identifier.Text;
        }
        /// <summary>
        /// Runs only for the `A.B.Field` caching shape when a null-check If has been found. If both
        /// branches assign the same variable, tracking moves to that variable across all of Root.
        /// </summary>
        void CorrectTempVariableReferencesIfNeed() {
            if(this.CachingFieldExpression == null || this.NullCacheCheckingStatement == null || this.CachingFieldName == null)
                return;
            string lastAssignmentVarName = GetLastAssignmentVariableName();
            if(!string.IsNullOrEmpty(lastAssignmentVarName)) {
                this.varName = lastAssignmentVarName;
                this.references = VisualBasicNormalizeRule.GetReferences(Root, lastAssignmentVarName, CancellationToken);
                return;
            }
            // Otherwise it scans the If block's parent for assignments with the caching field on
            // the left and a plain identifier on the right. The last such identifier becomes the
            // tracked name, and references are then searched only within that parent.
            foreach(SyntaxNode refNode in VisualBasicNormalizeRule.GetReferences(NullCacheCheckingStatement.Parent, CachingFieldName, CancellationToken)) {
                AssignmentStatementSyntax assignment;
                if(refNode.IsParentedBy(out assignment) && assignment.Right is IdentifierNameSyntax && refNode.IsParentedBy(assignment.Left))
                    lastAssignmentVarName = ((IdentifierNameSyntax)assignment.Right).Identifier.Text;
            }
            if(!string.IsNullOrEmpty(lastAssignmentVarName)) {
                this.varName = lastAssignmentVarName;
                this.references = VisualBasicNormalizeRule.GetReferences(NullCacheCheckingStatement.Parent, lastAssignmentVarName, CancellationToken);
                return;
            }
        }
    }
}
