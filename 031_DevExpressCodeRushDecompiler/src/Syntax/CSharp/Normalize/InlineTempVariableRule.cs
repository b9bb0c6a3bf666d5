/*
 * Inlines a local whose declaration has an initializer into its one or two uses, then removes the
 * declarator. Candidates exclude nullable-typed declarations, variables declared by a using
 * statement, and uses that write to the variable or sit in a loop or lambda the declaration is
 * outside of. Two uses are accepted only as the pattern x = t; followed by a use in the next
 * statement. A single use is either expanded as a params array into the call's arguments or
 * replaced by the value, limited by Complexity.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
#endregion

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {

	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.CSharp;

	class InlineTempVariableRule : CSharpNormalizeRule {
		public InlineTempVariableRule() : base() { }
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			var declarator = node as VariableDeclaratorSyntax;
			var variableDeclaration = declarator?.Parent as VariableDeclarationSyntax;
			// Declarators whose declared type is nullable are never candidates.
			return declarator != null && variableDeclaration != null && !(variableDeclaration.Type is NullableTypeSyntax);
		}
		public override bool CheckRecursive => true;
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var declarator = node as VariableDeclaratorSyntax;
			if(declarator == null)
				return false;
			if(!IsValidDeclaratorParent(declarator))
				return false;
			var context = new Context();
			context.Declarator = declarator;
			context.VariableValue = GetAssignmentExpression(declarator);
			if(context.VariableValue == null)
				return false;
			// References are looked up by the identifier's text, so the count is taken over every
			// name match under root.
			var references = FindReferencesByName(root, declarator.Identifier.Text, cancelationToken).ToList();
			var referenceCount = references.Count();
			if(referenceCount == 0 || referenceCount > 2)
				return false;
			if(!(references.First() is IdentifierNameSyntax firstIdentifierName) ||
				!(references.Last() is IdentifierNameSyntax lastIdentifierName))
				return false;
			if(!IsValidReferenceParents(references, context))
				return false;
			// Example: var t = Get(); x = t; Use(t); becomes x = Get(); Use(x);. The first use
			// takes the value, the second takes the assignment target with its trivia stripped.
			if(referenceCount == 2) {
				if(!(firstIdentifierName.Parent is AssignmentExpressionSyntax firstReferenceAssignment) ||
					firstReferenceAssignment.Right != firstIdentifierName ||
					!firstReferenceAssignment.IsKind(SyntaxKind.SimpleAssignmentExpression))
					return false;
				if(!(firstReferenceAssignment.Left is IdentifierNameSyntax assignmentTargetIdentifierName))
					return false;
				if(!(firstReferenceAssignment.Parent is ExpressionStatementSyntax assignmentStatement))
					return false;
				// The second use must lie inside the statement directly after the assignment
				// statement.
				var statementAssignTo = assignmentStatement.NextSibling();
				if(statementAssignTo == null || !lastIdentifierName.IsParentedBy(statementAssignTo))
					return false;
				ChangeReference(firstIdentifierName, context.VariableValue);
				ChangeReference(lastIdentifierName, assignmentTargetIdentifierName.WithoutTrivia());
				ChangeDeclaration(context);
				return true;
			}
			if(TryInlineParamsArg(context, firstIdentifierName))
				return true;
			// A value with more than three identifier tokens, such as a.B(c, d) with four, is
			// inlined only where the use is directly the returned expression or the if condition.
			if(context.Complexity > 3) {
				var parent = lastIdentifierName.Parent;
				if(!(parent is ReturnStatementSyntax) && !(parent is IfStatementSyntax))
					return false;
			}
			foreach(var reference in references) {
				ChangeReference(reference, context.VariableValue);
			}
			ChangeDeclaration(context);
			return true;
		}
		/// <summary>
		/// Example: var arr = new object[] { a, b }; F(x, arr); becomes F(x, a, b), but only when
		/// the argument carries the "ParameterArray" annotation. An array with no initializer or an
		/// empty one is left as it is.
		/// </summary>
		private bool TryInlineParamsArg(Context context, IdentifierNameSyntax reference) {
			if(!(context.VariableValue is ArrayCreationExpressionSyntax arrayCreation))
				return false;
			var arrayInitializer = arrayCreation.Initializer;
			if(arrayInitializer == null || arrayInitializer.Expressions.Count == 0)
				return false;
			IEnumerable<ArgumentSyntax> arrayElementsAsArgs = arrayInitializer.Expressions.Select(e => SyntaxFactory.Argument(e));
			if(!(reference?.Parent is ArgumentSyntax argumentWithReference))
				return false;
			if(!argumentWithReference.HasAnnotations("ParameterArray"))
				return false;
			if(!(argumentWithReference.Parent is ArgumentListSyntax argumentList))
				return false;
			ChangeInvocation(arrayElementsAsArgs, argumentWithReference, argumentList);
			ChangeDeclaration(context);
			return true;
		}
		/// <summary>
		/// Builds the list from the remaining arguments in their original order, followed by the
		/// array elements. Inserting the reversed remainder at index 0 keeps that order.
		/// </summary>
		private void ChangeInvocation(IEnumerable<ArgumentSyntax> args, ArgumentSyntax argument, ArgumentListSyntax argumentList) {
			var originalArgs = argumentList.Arguments;
			var changedArgs = originalArgs.Remove(argument);
			var allArgs = SyntaxFactory.SeparatedList<ArgumentSyntax>(args);
			foreach(var arg in changedArgs.Reverse()) {
				allArgs = allArgs.Insert(0, arg);
			}
			var expression = SyntaxFactory.ArgumentList(allArgs);
			ChangeManager.RegisterReplacement(argumentList, expression);
		}

		/// <summary>
		/// Variables declared by a using statement are never inlined, since removing them would
		/// change what gets disposed.
		/// </summary>
		/// <summary>
		/// The temp's value may stand at its uses: none is written to (assigned, incremented, passed
		/// by ref or out), and none sits in a loop or lambda that doesn't also hold the declaration
		/// (where the value would be computed again on each pass).
		/// </summary>
		bool IsValidReferenceParents(IEnumerable<SyntaxNode> references, Context context) {
			foreach(var reference in references) {
				if(reference.Parent is AssignmentExpressionSyntax assignment && assignment.Left == reference)
					return false;
				if(reference.Parent is PrefixUnaryExpressionSyntax || reference.Parent is PostfixUnaryExpressionSyntax) {
					var kind = reference.Parent.Kind();
					// Taking the address with & also rules the variable out, as does any ref, out
					// or in keyword on an argument below.
					if(kind == SyntaxKind.PreIncrementExpression || kind == SyntaxKind.PreDecrementExpression || kind == SyntaxKind.PostIncrementExpression || kind == SyntaxKind.PostDecrementExpression || kind == SyntaxKind.AddressOfExpression)
						return false;
				}
				if(reference.Parent is ArgumentSyntax argument && !argument.RefKindKeyword.IsKind(SyntaxKind.None))
					return false;
				// The walk stops at the first ancestor whose span covers the declarator; only
				// loops and lambdas nested inside it matter.
				foreach(var ancestor in reference.Ancestors()) {
					if(ancestor.Span.Contains(context.Declarator.Span))
						break;
					if(ancestor is WhileStatementSyntax || ancestor is DoStatementSyntax || ancestor is ForStatementSyntax || ancestor is ForEachStatementSyntax || ancestor is AnonymousFunctionExpressionSyntax)
						return false;
				}
			}
			return true;
		}
		bool IsValidDeclaratorParent(VariableDeclaratorSyntax declarator) {
			// Declarators inside a using statement's body are still allowed; only those within its
			// Declaration are refused.
			var del = declarator.GetParentOrSelf<UsingStatementSyntax>();
			return del == null || !declarator.IsParentedBy(del.Declaration);
		}
		/// <summary>
		/// Removes the declarator from its declaration. When WithoutVariable yields null, the whole
		/// local declaration statement is deleted; otherwise the declaration is replaced by the
		/// reduced one.
		/// </summary>
		void ChangeDeclaration(Context context) {
			if(context.Declarator == null)
				return;
			var parent = context.Declarator.GetParentOrSelf<VariableDeclarationSyntax>();
			if(parent == null)
				return;
			var newDeclaration = parent.WithoutVariable(context.Declarator);
			if(newDeclaration == null) {
				var declarationParent = context.Declarator.GetParentOrSelf<LocalDeclarationStatementSyntax>();
				if(declarationParent != null)
					ChangeManager.RegisterDeletion(declarationParent, true);
				return;
			}
			ChangeManager.RegisterReplacement(
					context.Declarator.GetParentOrSelf<VariableDeclarationSyntax>(),
					newDeclaration);
		}

		/// <summary>
		/// Returns the assignment of any kind whose right-hand side is this identifier; returns
		/// null for anything else.
		/// </summary>
		AssignmentExpressionSyntax GetAssignmentTo(SyntaxNode reference) {
			if(reference == null)
				return null;
			var assignment = reference.Parent as AssignmentExpressionSyntax;
			if(reference is IdentifierNameSyntax && assignment != null && assignment.IsAnyAssignExpression() && assignment.Right == reference)
				return assignment;
			return null;
		}
		bool IsInitializedVariable(VariableDeclaratorSyntax declarator) {
			return declarator != null && declarator.Initializer != null;
		}
		bool IsVariable(VariableDeclaratorSyntax declarator) {
			return declarator != null && declarator.Initializer == null;
		}
		/// <summary>
		/// Null when there is no initializer, which makes CollectChanges reject uninitialized
		/// declarations.
		/// </summary>
		ExpressionSyntax GetAssignmentExpression(VariableDeclaratorSyntax declarator) {
			if(declarator == null)
				return null;
			return declarator.Initializer?.Value;
		}
		/// <summary>
		/// Carries the candidate declarator and its initializer value between the checks.
		/// </summary>
		class Context {
			public VariableDeclaratorSyntax Declarator;
			public ExpressionSyntax VariableValue;
			public bool IsObjectCreationExpression => VariableValue is ObjectCreationExpressionSyntax;
			/// <summary>
			/// Counts identifier tokens in the value, so Foo.Bar(x) counts 3. Returns -1 when there
			/// is no value.
			/// </summary>
			public int Complexity {
				get {
					if(VariableValue == null)
						return -1;
					return VariableValue.DescendantTokens()
							.Where(x => x.IsKind(SyntaxKind.IdentifierToken))
							.Count();
				}
			}
		}
	}

}
