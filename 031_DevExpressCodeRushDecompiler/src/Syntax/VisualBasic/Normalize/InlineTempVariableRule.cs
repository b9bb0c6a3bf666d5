/*
 * Inlines a local variable whose declaration carries an initializer ("= value" or "As New") into
 * its uses, then removes that declaration. CollectChanges gets the name's references from root and
 * accepts one or two of them. It screens their surroundings with IsValidReferenceParents and then
 * takes one of three paths: it rewrites a "y = x" copy that the very next statement uses, it
 * spreads an array passed as a ParamArray argument through TryInlineParamsArg, or it puts the
 * value in place of the single use. Every edit, including the ChangeDeclaration cleanup, is
 * registered with ChangeManager rather than applied at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
	
	class InlineTempVariableRule : VisualBasicNormalizeRule {
		/// <summary>
		/// Holds the declarator, its first name and that name's initial value for one
		/// CollectChanges call.
		/// </summary>
		class Context {
			public VariableDeclaratorSyntax Declarator;
			public ExpressionSyntax VariableValue;
			public ModifiedIdentifierSyntax Declaration;
			public bool IsObjectCreationExpression { 
				get { return VariableValue is ObjectCreationExpressionSyntax; }
			}
			/// <summary>
			/// Counts identifier tokens in the value, or returns -1 when there is none; "a.B(c)"
			/// gives 3, just under the limit checked in CollectChanges.
			/// </summary>
			public int Complexity {
				get {
					if(VariableValue == null)
						return -1;
					return VariableValue.DescendantTokens().Where(x => x.IsKind(SyntaxKind.IdentifierToken)).Count();
				}
			}
		}
		/// <summary>
		/// Declarators whose As clause names a nullable type, such as "As Integer?", are never
		/// inlined.
		/// </summary>
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			VariableDeclaratorSyntax varDeclaratorSyntax = node as VariableDeclaratorSyntax;
			if(varDeclaratorSyntax == null)
				return false;
			TypeSyntax typeSyntax = varDeclaratorSyntax.AsClause?.Type();
			if(typeSyntax != null && typeSyntax is NullableTypeSyntax)
				return false;
			return true;
		}
		public override bool CheckRecursive { get { return true; } }
		/// <summary>
		/// True for "Dim x = v" and for "Dim x As New T()" with a New expression.
		/// </summary>
		bool IsInitializedVariable(VariableDeclaratorSyntax declarator) {
			return declarator != null && (declarator.Initializer != null ||
				((declarator.AsClause as AsNewClauseSyntax) != null && (declarator.AsClause as AsNewClauseSyntax).NewExpression != null));
		}
		bool IsInitializedVariable(ModifiedIdentifierSyntax identifier) {
			return identifier != null && IsInitializedVariable(identifier.Parent as VariableDeclaratorSyntax);
		}
		bool IsVariable(ModifiedIdentifierSyntax identifier) {
			return identifier != null && IsVariable(identifier.Parent as VariableDeclaratorSyntax);
		}
		bool IsVariable(VariableDeclaratorSyntax declarator) {
			return declarator != null && declarator.Initializer == null;
		}
		/// <summary>
		/// Prefers the "= value" expression, with its trailing trivia removed; otherwise it uses
		/// the As New expression as it stands; null if neither exists.
		/// </summary>
		ExpressionSyntax GetVariableExpression(Context context) {
			if(context.Declaration == null)
				return null;
			if(IsInitializedVariable(context.Declaration)) {
				VariableDeclaratorSyntax varDeclaratorSyntax = (context.Declaration.Parent as VariableDeclaratorSyntax);
				var equalsValueSyntax = (context.Declaration.Parent as VariableDeclaratorSyntax).Initializer;
				if(equalsValueSyntax != null)
					return equalsValueSyntax.Value.WithoutTrailingTrivia();
				var asNewClauseSyntax = varDeclaratorSyntax.AsClause as AsNewClauseSyntax;
				if(asNewClauseSyntax != null) {
					return asNewClauseSyntax.NewExpression;
				}
				return null;
			}
			return null;
		}
		/// <summary>
		/// Yields the assignment statements whose left side is one of the references, keeping only
		/// kinds accepted by ReferenceLocationClassifier.IsAnyAssignStatement.
		/// </summary>
		IEnumerable<SyntaxNode> CollectAssignments(IEnumerable<SyntaxNode> references) {
			return references.
				Where(x => ReferenceLocationClassifier.IsAnyAssignStatement(x.Parent as AssignmentStatementSyntax) && ((AssignmentStatementSyntax)x.Parent).Left == x).
				Select(x => x.Parent as AssignmentStatementSyntax).
				Where(x => x != null);
		}
		/// <summary>
		/// Only declarators inside a local declaration statement and not within a Using statement
		/// qualify.
		/// </summary>
		bool IsValidDeclaratorParent(VariableDeclaratorSyntax declarator) {
			if(declarator.GetParentOrSelf<UsingStatementSyntax>() != null)
				return false;
			if(declarator.GetParent<LocalDeclarationStatementSyntax>() == null)
				return false;
			return true;
		}
		/// <summary>
		/// Returns the assignment only when the reference is a plain identifier on its right side,
		/// as x in "y = x".
		/// </summary>
		AssignmentStatementSyntax GetAssignmentTo(SyntaxNode reference) {
			if(reference == null)
				return null;
			AssignmentStatementSyntax assignment = reference.Parent as AssignmentStatementSyntax;
			if(reference is IdentifierNameSyntax && assignment != null && assignment.Right == reference)
				return assignment;
			return null;
		}
		/// <summary>
		/// Fails if any reference sits within a conditional access (?.), or is read by "y = x"
		/// inside a Try block that does not enclose the declarator. It also fails if, when the
		/// value is a New object, the reference is the target of a member call such as x.M().
		/// </summary>
		bool IsValidReferenceParents(List<SyntaxNode> references, Context context) {
			bool isObjCreationCase = context.IsObjectCreationExpression;
			foreach(SyntaxNode reference in references) {
				if(reference.GetParentOrSelf(SyntaxKind.ConditionalAccessExpression) != null)
					return false;
				TryBlockSyntax tryBlockSyntax = reference.GetParentOrSelf<TryBlockSyntax>();
				if(tryBlockSyntax != null) {
					if(!context.Declarator.IsParentedBy(tryBlockSyntax)) {
						AssignmentStatementSyntax assignmentStatementSyntax = GetAssignmentTo(reference);
						if(assignmentStatementSyntax != null)
							return false;
					}
				}
				if(isObjCreationCase && reference.Parent is MemberAccessExpressionSyntax && reference.Parent.Parent is InvocationExpressionSyntax) {
					return false;
				}
			}
			return true;
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			Context context = new Context();
			context.Declarator = node as VariableDeclaratorSyntax;
			if(context.Declarator == null)
				return false;
			if(!IsValidDeclaratorParent(context.Declarator))
				return false;
			// Only the first name is handled; in "Dim a, b As New T" this is a.
			context.Declaration = context.Declarator.Names.First();
			string identifierName = context.Declaration.Identifier.Text;
			if(string.IsNullOrEmpty(identifierName))
				return false;
			List<SyntaxNode> references = GetReferences(root, identifierName, cancelationToken).ToList();
			int referenceCount = references.Count();
			// No references, or more than two, stop the rule.
			if(referenceCount == 0 || referenceCount > 2)
				return false;
			// With one reference, First and Last are the same node; each must be a plain
			// identifier.
			IdentifierNameSyntax declarationReference = references.First() as IdentifierNameSyntax;
			IdentifierNameSyntax usingReferenceNode = references.Last() as IdentifierNameSyntax;
			if(declarationReference == null || usingReferenceNode == null)
				return false;
			context.VariableValue = GetVariableExpression(context);
			if(context.VariableValue == null)
				return false;
			if(!IsValidReferenceParents(references, context))
				return false;
			// Two references must form "y = x" followed by a statement containing x. Dim x = F():
			// y = x: Print(x) becomes y = F(): Print(y). The first use gets the value and the
			// second gets y without trivia.
			if(referenceCount == 2) {
				AssignmentStatementSyntax declarationAssignment = declarationReference.Parent as AssignmentStatementSyntax;
				if(declarationAssignment == null || declarationAssignment.Right != declarationReference ||
					!declarationAssignment.IsKind(SyntaxKind.SimpleAssignmentStatement))
					return false;
				IdentifierNameSyntax secondDeclarationReference = declarationAssignment.Left as IdentifierNameSyntax;
				if(secondDeclarationReference == null)
					return false;
				SyntaxNode secondDeclarationParent = declarationAssignment.NextSibling();
				if(secondDeclarationParent == null || !usingReferenceNode.IsParentedBy(secondDeclarationParent))
					return false;
				ChangeReference(declarationReference, context.VariableValue);
				ChangeReference(usingReferenceNode, secondDeclarationReference.WithoutTrivia());
				ChangeDeclaration(context);
				return true;
			}
			else {
				// A single use that is an assignment target blocks inlining.
				if(CollectAssignments(references).Any())
					return false;
				// A successful ParamArray expansion already registered its edits, so the generic
				// substitution below is skipped.
				if(TryInlineParamsArg(context, declarationReference))
					return true;
				// A value with more than three identifiers, such as "a.B(c, d)", is only inlined
				// when the use's direct parent is a Return or If statement.
				if(context.Complexity > 3) {
					SyntaxNode system = usingReferenceNode.Parent;
					if(!(system is ReturnStatementSyntax) && !(system is IfStatementSyntax))
						return false;
				}
			}
			// Only the single-reference path reaches here, because the two-reference path returns
			// above.
			foreach(SyntaxNode reference in references) {
				ChangeReference(reference, context.VariableValue);
			}
			ChangeDeclaration(context);
			return true;
		}
		/// <summary>
		/// Requires the value to be an array creation with a non-empty initializer and the use to
		/// be an argument annotated "ParameterArray" inside an argument list. The array's elements
		/// then become separate arguments.
		/// </summary>
		bool TryInlineParamsArg(Context context, IdentifierNameSyntax reference) {
			ArrayCreationExpressionSyntax arrayCreation = context.VariableValue as ArrayCreationExpressionSyntax;
			if(arrayCreation == null)
				return false;
			CollectionInitializerSyntax initializer = arrayCreation.Initializer;
			if(initializer == null)
				return false;
			if(initializer.Initializers.Count == 0)
				return false;
			var args = initializer.Initializers.Select(e => SyntaxFactory.SimpleArgument(e));
			ArgumentSyntax referenceArgNode = reference?.Parent as ArgumentSyntax;
			if(referenceArgNode == null)
				return false;
			if(!referenceArgNode.HasAnnotations("ParameterArray"))
				return false;
			ArgumentListSyntax argListNode = referenceArgNode.Parent as ArgumentListSyntax;
			if(argListNode == null)
				return false;
			ChangeInvocation(args, referenceArgNode, argListNode);
			ChangeDeclaration(context);
			return true;
		}
		/// <summary>
		/// The array argument is removed and the remaining arguments are inserted in reverse at
		/// index 0, which keeps their order. F(p, arr) with arr = {a, b} becomes F(p, a, b), so the
		/// elements always end up last.
		/// </summary>
		void ChangeInvocation(IEnumerable<ArgumentSyntax> args, ArgumentSyntax argument, ArgumentListSyntax argumentList) {
			SeparatedSyntaxList<ArgumentSyntax> newNames = argumentList.Arguments.Remove(argument);
			SeparatedSyntaxList<ArgumentSyntax> newArgs = SyntaxFactory.SeparatedList(args);
			foreach(ArgumentSyntax arg in newNames.Reverse())
				newArgs = newArgs.Insert(0, arg);
			ArgumentListSyntax newArgList = SyntaxFactory.ArgumentList(newArgs);
			ChangeManager.RegisterReplacement(argumentList, newArgList);
		}
		bool IsReferenceProcessed(SyntaxNode reference, string index, SyntaxNode parentBlockOrStatement, List<ArgumentSyntax> args, List<StatementSyntax> assignmentStatements) {
			InvocationExpressionSyntax invocation = reference.Parent as InvocationExpressionSyntax;
			if(invocation == null || invocation.Expression != reference)
				return false;
			AssignmentStatementSyntax assignment = invocation.Parent as AssignmentStatementSyntax;
			if(assignment == null)
				return false;
			if(GetParentBlockOrStatement(reference) != parentBlockOrStatement)
				return false;
			if(assignmentStatements.Contains(assignment))
				return false;
			assignmentStatements.Add(assignment);
			ArgumentListSyntax argList = invocation.ArgumentList;
			if(argList == null || argList.Arguments.Count != 1)
				return false;
			var valueSyntax = argList.Arguments[0].Expression() as LiteralExpressionSyntax;
			if(valueSyntax == null || !valueSyntax.IsKind(SyntaxKind.StringLiteralExpression))
				return false;
			if(String.Compare(valueSyntax.Token.ValueText, index, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			args.Add(SyntaxFactory.SimpleArgument(assignment.Right));
			return true;
		}
		SyntaxNode GetParentBlockOrStatement(SyntaxNode reference) {
			if(reference == null)
				return null;
			StatementSyntax assignment = reference.FirstAncestorOrSelf<StatementSyntax>(null, true);
			if(assignment == null)
				return null;
			return assignment.Ancestors(true).Where(n => n is StatementSyntax).FirstOrDefault();
		}
		/// <summary>
		/// Removes only this name when the declarator has several. Otherwise it deletes the whole
		/// statement when this is its only declarator, or drops just this declarator; "Dim x = 1, y
		/// = 2" keeps "Dim y = 2".
		/// </summary>
		void ChangeDeclaration(Context context) {
			if(context.Declaration == null)
				return;
			VariableDeclaratorSyntax varDeclaratorSyntax = context.Declaration.GetParent<VariableDeclaratorSyntax>();
			if(varDeclaratorSyntax == null)
				return;
			var declaratorNames = varDeclaratorSyntax.Names;
			if(declaratorNames.Count > 1) {
				VariableDeclaratorSyntax newVariableDeclarator = varDeclaratorSyntax.WithNames(varDeclaratorSyntax.Names.Remove(context.Declaration));
				LocalDeclarationStatementSyntax parent = context.Declaration.GetParent<LocalDeclarationStatementSyntax>();
				if(parent == null)
					return;
				ChangeManager.RegisterReplacement(parent, parent.WithDeclarators(parent.Declarators.Replace(varDeclaratorSyntax, newVariableDeclarator)));
			}
			else {
				LocalDeclarationStatementSyntax parent = context.Declaration.GetParent<LocalDeclarationStatementSyntax>();
				var declarators = parent.Declarators;
				if(declarators.Count == 1) {
					ChangeManager.RegisterDeletion(parent);
				}
				else {
					var newDeclarators = declarators.Remove(varDeclaratorSyntax);
					ChangeManager.RegisterReplacement(parent, parent.WithDeclarators(newDeclarators));
				}
			}
		}
		ExpressionSyntax AddTypeCastIfNeeded(SyntaxNode syntaxNode, ExpressionSyntax expressionSyntax) {
			return expressionSyntax;
		}
		ExpressionSyntax RemoveTrailingEndOfLine(ExpressionSyntax valueToAdd) {
			return valueToAdd.WithoutTrivia();
		}
	}
}
