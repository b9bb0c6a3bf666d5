/*
 * Replaces references to helper methods that HasCompilerGenerated marks, on the method or its
 * declaring type, with inline Visual Basic Sub or Function lambdas built from those methods'
 * bodies. CollectChanges routes each node by kind. A VariableDeclaratorSyntax goes through
 * AnonymousDelegateInfo, which collects the local, its cache check and its references, all of
 * which InlineAsLambda deletes or rewrites. Any other node annotated "MethodReference" goes
 * through TryReplaceMethodReference, which also folds away an "If field Is Nothing Then field =
 * ..." caching block. Both paths get the method block from builder.BuildMethodDef, split it in
 * CanInlineAsLambda and shape it in GenerateLambdaExpression. All edits are only registered on
 * ChangeManager.
 */
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Decompiler;
using DevExpress.CodeRush.Decompiler.Syntax.VisualBasic;
using DevExpress.CodeRush.Metadata;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Threading;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class InlineAnonymousDelegateRule : VisualBasicNormalizeRule {
        /// <summary>
        /// Supplies the metadata reader, the assembly and BuildMethodDef; set once by the
        /// constructor.
        /// </summary>
        SyntaxBuilder builder;

        /// <summary>
        /// Returns null unless the node resolves to a MethodDefinition handle whose method or
        /// declaring type HasCompilerGenerated marks, so ordinary user methods are never inlined.
        /// </summary>
        SyntaxNode GetMethodDecompiled(SyntaxNode addressOf) {
            var delHandle = addressOf.GetDefinitionHandle();
            if(!delHandle.HasValue || delHandle.Value.Kind != HandleKind.MethodDefinition) return null;
            MethodDefinitionHandle methodHandle = (MethodDefinitionHandle)delHandle.Value;
            MethodDefinition method = builder.Reader.GetMethodDefinition(methodHandle);
            if(!(method.GetCustomAttributes(builder.Assembly).HasCompilerGenerated() ||
                method.GetDeclaringType(builder.Assembly.Reader).GetCustomAttributes(builder.Assembly).HasCompilerGenerated()))
                return null;
            return builder.BuildMethodDef(method, methodHandle, false, true);
        }
        /// <summary>
        /// Both branches return true. When the first statement is a Return, the body becomes that
        /// single return expression and any later statements are dropped. Otherwise the whole
        /// statement list is used.
        /// </summary>
        bool CanInlineAsLambda(MethodBlockSyntax method, out SyntaxList<SyntaxNode> body, out ParameterListSyntax paramList) {
            ReturnStatementSyntax firstReturn = method.Statements.FirstOrDefault() as ReturnStatementSyntax;
            if(firstReturn != null) {
                body = default(SyntaxList<SyntaxNode>).Add(firstReturn.Expression);
                paramList = method.SubOrFunctionStatement.ParameterList;
                return true;
            }
            body = method.Statements;
            paramList = method.SubOrFunctionStatement.ParameterList;
            return true;
        }
        /// <summary>
        /// One body node yields a single-line lambda and any other count yields a multi-line lambda
        /// closed by End Sub or End Function. For example, a body holding just "x + 1" with
        /// isFunction true becomes "Function(x) x + 1".
        /// </summary>
        ExpressionSyntax GenerateLambdaExpression(IEnumerable<SyntaxNode> body, ParameterListSyntax paramList, bool isFunction) {
            SyntaxList<StatementSyntax> bodySyntaxNodes = body.ToSyntaxList<StatementSyntax>();
            if(bodySyntaxNodes.Count() == 1) {
                VisualBasicSyntaxNode singleLine = (VisualBasicSyntaxNode)bodySyntaxNodes.First();
                if(!isFunction) {
                    return SyntaxFactory.SingleLineSubLambdaExpression(
                            SyntaxFactory.SubLambdaHeader().WithParameterList(paramList), singleLine
                        );
                }
                else {
                    return SyntaxFactory.SingleLineFunctionLambdaExpression(
                            SyntaxFactory.FunctionLambdaHeader().WithParameterList(paramList), singleLine
                        );
                }
            }
            else {
                if(!isFunction) {
                    return SyntaxFactory.MultiLineSubLambdaExpression(
                            SyntaxFactory.SubLambdaHeader().WithParameterList(paramList), bodySyntaxNodes, SyntaxFactory.EndSubStatement()
                        );
                }
                else {
                    return SyntaxFactory.MultiLineFunctionLambdaExpression(
                            SyntaxFactory.FunctionLambdaHeader().WithParameterList(paramList), bodySyntaxNodes, SyntaxFactory.EndFunctionStatement()
                        );
                }
            }
        }
        void InlineAsLambda(AnonymousDelegateInfo info, ExpressionSyntax lambdaExpression) {
            // Deletions remove the local declaration statement that holds the declarator, then the
            // statement that contains the null-cache check, then each ingoing reference.
            ChangeManager.RegisterDeletion(info.Declarator.GetParent<LocalDeclarationStatementSyntax>(), false);
            if(info.NullCacheCheckingStatement != null) {
                ChangeManager.RegisterDeletion(info.NullCacheCheckingStatement.Parent, false);
            }
            foreach(var ingoing in info.IngoingReferences.Values) {
                ChangeManager.RegisterDeletion(ingoing, false);
            }
            // Other references keep only their Name, which strips the member-access qualifier;
            // DelegateAccessExpression is skipped because it is replaced below.
            foreach(MemberAccessExpressionSyntax otherRef in info.OtherReferences) {
                if(otherRef != info.DelegateAccessExpression) {
                    ChangeManager.RegisterReplacement(otherRef, otherRef.Name, true);
                }
            }
            // With a caching field, the last collected reference receives the lambda.
            if(info.CachingFieldExpression != null) {
                ChangeManager.RegisterReplacement(info.References.Last(), lambdaExpression, true);
            }
            else {
                // When the delegate access is the operand of an AddressOf expression, the whole
                // AddressOf is replaced, so that no "AddressOf" is left in front of the lambda.
                var asDelegateCast = info.DelegateAccessExpression.GetParent<UnaryExpressionSyntax>();
                if(asDelegateCast.IsKind(SyntaxKind.AddressOfExpression) && asDelegateCast.Operand == info.DelegateAccessExpression) {
                    ChangeManager.RegisterReplacement(asDelegateCast, lambdaExpression, true);
                }
                else {
                    ChangeManager.RegisterReplacement(info.DelegateAccessExpression, lambdaExpression, true);
                }
            }
        }
        /// <summary>
        /// Lazily rewrites each body node with IngoingReferencesRewriter; the rewriting runs only
        /// when GenerateLambdaExpression enumerates the result.
        /// </summary>
        IEnumerable<SyntaxNode> CleanupIngoingReferences(AnonymousDelegateInfo info, SyntaxList<SyntaxNode> body) {
            var rewriter = new IngoingReferencesRewriter(info);
            foreach(var node in body) {
                yield return rewriter.Visit(node);
            }
        }
        public InlineAnonymousDelegateRule(SyntaxBuilder builder) {
            this.builder = builder;
        }
        /// <summary>
        /// Accepts every variable declarator and any other node carrying the "MethodReference"
        /// annotation.
        /// </summary>
        public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
            if(node is VariableDeclaratorSyntax) return true;
            return node.HasAnnotations("MethodReference");
        }
        /// <summary>
        /// Matches "If F Is Nothing Then F = &lt;node&gt; End If" where F is the same
        /// HasCompilerGenerated field in both places and the If block holds only that assignment.
        /// It returns F's one remaining use, or null on any mismatch. For example, references
        /// [condition, target, use] pass the count of 3, and after both removals only the use is
        /// left.
        /// </summary>
        SyntaxNode FindMethodReferenceUsage(AssignmentStatementSyntax assignment, SyntaxNode root, out MultiLineIfBlockSyntax ifBlock) {
            ifBlock = null;
            if(assignment == null) return null;
            var left = assignment.Left as MemberAccessExpressionSyntax;
            if(left == null) return null;
            ifBlock = assignment.Parent as MultiLineIfBlockSyntax;
            // The single-statement check keeps other code inside the If block from being deleted
            // with it.
            if(ifBlock == null || ifBlock.Statements.Count != 1) return null;
            var ifStatement = ifBlock.IfStatement;
            if(ifStatement == null) return null;
            var binary = ifStatement.Condition as BinaryExpressionSyntax;
            if(binary == null || !binary.IsKind(SyntaxKind.IsExpression)) return null;
            var right = binary.Right as LiteralExpressionSyntax;
            if(right == null || !right.IsKind(SyntaxKind.NothingLiteralExpression)) return null;
            var conditionMember = binary.Left as MemberAccessExpressionSyntax;
            if(conditionMember == null) return null;
            var defHandle = left.GetDefinitionHandle();
            if(!defHandle.HasValue || defHandle.Value.Kind != HandleKind.FieldDefinition) return null;
            if(defHandle != conditionMember.GetDefinitionHandle()) return null;
            FieldDefinitionHandle fieldHandle = (FieldDefinitionHandle)defHandle.Value;
            if(!builder.Assembly.Reader.GetFieldDefinition(fieldHandle).GetCustomAttributes(builder.Assembly).HasCompilerGenerated()) return null;
            var refs = FindReferencesByDefinition(root, left);
            // Exactly three references are required, so a field read in more than one place is not
            // folded.
            if(refs.Count != 3) return null;
            refs.Remove(left);
            refs.Remove(conditionMember);
            if(refs.Count != 1) return null;
            return refs[0];
        }
        bool TryReplaceMethodReference(SyntaxNode node, SyntaxNode root) {
            if(node == null) return false;
            var parentAssignment = node.Parent as AssignmentStatementSyntax;
            // A reference assigned straight to a plain identifier is a local initialization; that
            // local is handled by the declarator path instead.
            if(parentAssignment != null && parentAssignment.Right == node && parentAssignment.Left is IdentifierNameSyntax) { // ignore variable initialization
                return false;
            }
            var methodDecompiled = GetMethodDecompiled(node);
            SyntaxList<SyntaxNode> methodBody; ParameterListSyntax paramList;
            if(methodDecompiled == null || !CanInlineAsLambda(methodDecompiled as MethodBlockSyntax, out methodBody, out paramList))
                return false;
            MultiLineIfBlockSyntax parentIf;
            // parentAssignment may be null here, and FindMethodReferenceUsage then returns null.
            var removeBeforeReplace = FindMethodReferenceUsage(parentAssignment, root, out parentIf);
            // With a caching pattern found, the lambda goes to the field's use instead of the
            // assignment, and the whole If block is deleted.
            if(removeBeforeReplace != null) {
                node = removeBeforeReplace;
                ChangeManager.RegisterDeletion(parentIf, false);
            }
            ChangeManager.RegisterReplacement(
                    node,
                    GenerateLambdaExpression(methodBody, paramList, methodDecompiled.IsKind(SyntaxKind.FunctionBlock)),
                    true
                );
            return true;
        }
        protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
            var decl = node as VariableDeclaratorSyntax;
            if(decl == null)
                return TryReplaceMethodReference(node, root);
            var info = new AnonymousDelegateInfo(decl, root, cancelationToken);
            if(info.IsValid) {
                var delAccess = info.DelegateAccessExpression;
                // The delegate access's enclosing unary expression, typically its AddressOf, is
                // the node resolved to the method definition.
                var asDelegateCast = delAccess?.GetParent<UnaryExpressionSyntax>();
                SyntaxList<SyntaxNode> methodBody; ParameterListSyntax paramList;
                var methodDecompiled = GetMethodDecompiled(asDelegateCast);
                if(methodDecompiled == null || !CanInlineAsLambda(methodDecompiled as MethodBlockSyntax, out methodBody, out paramList))
                    return false;
                var lambdaExpression = GenerateLambdaExpression(CleanupIngoingReferences(info, methodBody), paramList, methodDecompiled.IsKind(SyntaxKind.FunctionBlock));
                InlineAsLambda(info, lambdaExpression);
                return true;
            }
            return false;
        }
        /// <summary>
        /// A true value is returned so that nested nodes are visited as well.
        /// </summary>
        public override bool CheckRecursive => true;

    }
}
