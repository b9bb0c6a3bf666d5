/*
 * Turns calls to compiler-generated methods into inline parenthesized lambdas, reached in one of
 * two ways: from a local variable declarator analysed by AnonymousDelegateInfo, or from a node
 * annotated "MethodReference". In both cases the target method is rebuilt from metadata through
 * the builder, but only if the method or its declaring type carries CompilerGenerated. Its body is
 * then reduced to a lambda body. Nothing is edited directly: deletions and replacements are
 * registered with ChangeManager, which applies them later.
 */
#region Using Directives
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
#endregion

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeRush.Metadata;

	class InlineAnonymousDelegateRule : CSharpNormalizeRule {
		SyntaxBuilder builder;

		/// <summary>
		/// Returns null unless the node resolves to a method definition handle and either the
		/// method or its declaring type is marked CompilerGenerated. Otherwise it returns the
		/// method declaration that BuildMethodDef builds.
		/// </summary>
		SyntaxNode GetMethodDecompiled(SyntaxNode node) {
			var definition = node.GetDefinitionHandle();
			if(!definition.HasValue || definition.Value.Kind != System.Reflection.Metadata.HandleKind.MethodDefinition)
				return null;
			var hMethod = (System.Reflection.Metadata.MethodDefinitionHandle)definition.Value;
			var method = builder.Reader.GetMethodDefinition(hMethod);
			if(!method.GetCustomAttributes(builder.Assembly).HasCompilerGenerated() &&
				!method.GetDeclaringType(builder.Assembly.Reader).GetCustomAttributes(builder.Assembly).HasCompilerGenerated())
				return null;
			return builder.BuildMethodDef(method, hMethod, false, true);
		}
		/// <summary>
		/// Always returns true once reached. Only the body's first child is examined: for a body of
		/// { return x + 1; } the lambda body is x + 1, while any other body is kept whole as a
		/// block.
		/// </summary>
		bool CanInlineAsLambda(MethodDeclarationSyntax method, out SyntaxNode expression, out ParameterListSyntax paramList) {
			var body = method.Body;
			if(body.ChildNodes().FirstOrDefault() is ReturnStatementSyntax returnStatement) {
				expression = returnStatement.Expression;
				paramList = method.ParameterList;
				return true;
			}
			expression = body;
			paramList = method.ParameterList;
			return true;
		}
		ExpressionSyntax GenerateLambdaExpression(SyntaxNode expression, ParameterListSyntax paramList) {
			// A None token in the async-keyword slot yields a lambda with no async modifier.
			return SyntaxFactory.ParenthesizedLambdaExpression(
					SyntaxFactory.Token(SyntaxKind.None),
					paramList,
					SyntaxFactory.Token(SyntaxKind.EqualsGreaterThanToken),
					(CSharpSyntaxNode)expression);
		}
		/// <summary>
		/// Removes the declaration that holds the delegate, the optional null-cache check, and
		/// every statement containing an ingoing reference. Other references except the delegate
		/// access itself are reduced to their Name. The lambda then replaces the last reference
		/// when a caching field exists, or the delegate access otherwise.
		/// </summary>
		void InlineAsLambda(AnonymousDelegateInfo info, ExpressionSyntax lambdaExpression) {
			ChangeManager.RegisterDeletion(info.Declarator.GetParent<LocalDeclarationStatementSyntax>(), false);
			if(info.NullCacheCheckingStatement != null)
				ChangeManager.RegisterDeletion(info.NullCacheCheckingStatement, false);
			foreach(var st in info.IngoingReferences.Values.Select(a => a.GetParent<StatementSyntax>()))
				ChangeManager.RegisterDeletion(st, false);
			foreach(var other in info.OtherReferences) {
				if(other != info.DelegateAccessExpression)
					ChangeManager.RegisterReplacement(other, other.Name);
			}
			if(info.CachingFieldExpression != null) {
				ChangeManager.RegisterReplacement(info.References.Last(), lambdaExpression);
			} else {
				ChangeManager.RegisterReplacement(info.DelegateAccessExpression, lambdaExpression);
			}
		}
		SyntaxNode CleanupIngoingReferences(AnonymousDelegateInfo info, SyntaxNode body) {
			// Only the lambda body is rewritten; the parameter list is used unchanged.
			return new IngoingReferencesRewriter(info).Visit(body);
		}

		/// <summary>
		/// Recognises the cached-delegate shape if (X.f == null) { X.f = node; } for a
		/// CompilerGenerated field. It returns the single other read of that field and puts the
		/// enclosing if into ifStatement; any mismatch returns null.
		/// </summary>
		SyntaxNode FindMethodReferenceUsage(AssignmentExpressionSyntax assignment, SyntaxNode root, out IfStatementSyntax ifStatement) {
			ifStatement = null;
			if(assignment == null)
				return null;
			if(!(assignment.Left is MemberAccessExpressionSyntax fieldExpressionSyntax))
				return null;
			if(!(assignment.Parent is ExpressionStatementSyntax expressionStatementSyntax ))
				return null;
			// The assignment must be the only statement in a block whose parent is the if.
			if((expressionStatementSyntax.Parent is BlockSyntax block) && block.Statements.Count == 1)
				ifStatement = block.Parent as IfStatementSyntax;
			if(ifStatement == null)
				return null;
			if(!(ifStatement.Condition is BinaryExpressionSyntax equalityExpression) ||
				!equalityExpression.IsKind(SyntaxKind.EqualsExpression))
				return null;
			if(!(equalityExpression.Right is LiteralExpressionSyntax literalExpression) ||
				!literalExpression.IsKind(SyntaxKind.NullLiteralExpression))
				return null;
			if(!(equalityExpression.Left is MemberAccessExpressionSyntax cachingFieldExpression))
				return null;
			var definition = fieldExpressionSyntax.GetDefinitionHandle();
			if(!definition.HasValue || definition.Value.Kind != System.Reflection.Metadata.HandleKind.FieldDefinition)
				return null;
			// The null check and the assignment must resolve to the same field definition.
			if(cachingFieldExpression.GetDefinitionHandle() != definition)
				return null;
			var delegateField = (System.Reflection.Metadata.FieldDefinitionHandle)definition.Value;
			var field = builder.Assembly.Reader.GetFieldDefinition(delegateField);
			if(!field.GetCustomAttributes(builder.Assembly).HasCompilerGenerated())
				return null;
			var references = FindReferencesByDefinition(root, fieldExpressionSyntax);
			// Exactly three references are allowed: the assignment target, the null check and one
			// use. Removing the first two must leave that one use.
			if(references.Count != 3)
				return null;
			references.Remove(fieldExpressionSyntax);
			references.Remove(cachingFieldExpression);
			if(references.Count != 1)
				return null;
			return references[0];
		}
		bool TryReplaceMethodReference(SyntaxNode node, SyntaxNode root) {
			if(node == null)
				return false;
			var assignmentExpression = node.Parent as AssignmentExpressionSyntax;
			// A method reference assigned straight to a plain identifier is rejected here.
			if(assignmentExpression != null &&
				assignmentExpression.Right == node &&
				assignmentExpression.Left is IdentifierNameSyntax)
				return false;
			var method = GetMethodDecompiled(node);
			if(method == null || !CanInlineAsLambda(method as MethodDeclarationSyntax, out var expression, out var paramList))
				return false;
			var reference = FindMethodReferenceUsage(assignmentExpression, root, out var ifStatement);
			// With the cache pattern, the lambda goes where the field is read and the whole if is
			// deleted. Without it, the reference node itself is replaced.
			if(reference != null) {
				node = reference;
				ChangeManager.RegisterDeletion(ifStatement, false);
			}
			var lambda = GenerateLambdaExpression(expression, paramList);
			ChangeManager.RegisterReplacement(node, lambda);
			return true;
		}
		public InlineAnonymousDelegateRule(SyntaxBuilder builder) : base() {
			this.builder = builder;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			// Declarators go to the delegate-info path; any other node qualifies only through the
			// "MethodReference" annotation.
			if(node is VariableDeclaratorSyntax)
				return true;
			return node.HasAnnotations("MethodReference");
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			// Non-declarator nodes only reach here through the annotation accepted in CanApply.
			if(!(node is VariableDeclaratorSyntax declarator))
				return TryReplaceMethodReference(node, root);
			var info = new AnonymousDelegateInfo(declarator, root, cancelationToken);
			if(info.IsValid) {
				var method = GetMethodDecompiled(info.DelegateAccessExpression);
				if(method == null || !CanInlineAsLambda(method as MethodDeclarationSyntax, out var expression, out var paramList))
					return false;
				var modifiedBody = CleanupIngoingReferences(info, expression);
				var lambda = GenerateLambdaExpression(modifiedBody, paramList);
				InlineAsLambda(info, lambda);
				return true;
			}
			return false;
		}

		public override bool CheckRecursive => true;
	}

}
