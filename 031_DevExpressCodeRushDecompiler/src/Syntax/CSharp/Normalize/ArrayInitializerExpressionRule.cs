/*
 * Rewrites an array variable that is assigned `new T[n]` and then filled one element at a time
 * into a single assignment of `new T[] { ... }`, and deletes the per-element statements.
 * CollectChanges starts at the creation assignment and calls GetAssignment once per element;
 * GetAssignment walks forward through sibling statements, moving the shared statement cursor by
 * ref and collecting the statements to delete. GetAssignment also accepts a temporary local that
 * is assigned once and then read by the element assignment; the temporary's value is inlined into
 * that element. The replacement and deletions are registered with ChangeManager only after every
 * check has passed, so a rejected match registers nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	class ArrayInitializerExpressionRule : CSharpNormalizeRule {
		/// <summary>
		/// Returns the single literal size of a one-dimensional array type, or -1 for anything
		/// else: a jagged or multi-rank type, a non-literal size, or a size that cannot be
		/// converted; for example `new int[3]` gives 3 and `new int[n]` gives -1.
		/// </summary>
		int GetSize(ArrayTypeSyntax arrayType) {
			if(arrayType == null || arrayType.RankSpecifiers.Count != 1)
				return -1;
			var rs = arrayType.RankSpecifiers[0];
			if(rs == null || rs.Rank != 1 || rs.Sizes.Count != 1)
				return -1;
			var ls = rs.Sizes[0] as LiteralExpressionSyntax;
			if(ls == null)
				return -1;
			// Convert.ToInt32 throws on non-numeric or out-of-range literal values; the catch
			// turns that into -1 so the rule declines the match.
			try {
				var t = ls.Token;
				return Convert.ToInt32(t.Value);
			} catch {
				return -1;
			}
		}
		/// <summary>
		/// Accepts only `name[index]` where the single argument is an integer literal equal to the
		/// expected position, so out-of-order or computed indices stop the rewrite.
		/// </summary>
		bool IsCorrectElementAccessExpression(ElementAccessExpressionSyntax elementAccess, string name, int index) {
			if(elementAccess == null)
				return false;
			var identifierName = elementAccess.Expression as IdentifierNameSyntax;
			if(identifierName == null || identifierName.Identifier.Text != name)
				return false;
			var bal = elementAccess.ArgumentList;
			if(bal == null || bal.Arguments.Count != 1)
				return false;
			var arg = bal.Arguments[0];
			if(arg == null)
				return false;
			var literal = arg.Expression as LiteralExpressionSyntax;
			if(literal == null)
				return false;
			try {
				var result = Convert.ToInt32(literal.Token.Value);
				return result == index;
			} catch {
				return false;
			}
		}
		/// <summary>
		/// Each call resumes from the statement the previous call consumed, through the ref
		/// parameter. A following expression statement is queued for removal even if it is not an
		/// assignment, because the caller then rejects the whole match.
		/// </summary>
		AssignmentExpressionSyntax GetAssignment(ref ExpressionStatementSyntax statement, List<StatementSyntax> elementsToRemove, SyntaxNode root, System.Threading.CancellationToken cancelationToken) {
			var next = statement.NextSibling();
			if(next == null)
				return null;
			statement = next as ExpressionStatementSyntax;
			if(statement != null) {
				elementsToRemove.Add(statement);
				return statement.Expression as AssignmentExpressionSyntax;
			}
			// Temporary shape: a local declaration, an assignment to that local, and then an
			// element assignment whose right side reads it.
			var localDeclaration = next as LocalDeclarationStatementSyntax;
			if(localDeclaration == null)
				return null;
			var name = GetVariableName(localDeclaration.Declaration);
			if(string.IsNullOrEmpty(name))
				return null;
			var references = FindReferencesByName(root, name, cancelationToken);
			// Requires exactly two name references: the first must be the left side of the next
			// assignment, and the last must lie inside the right side of the element assignment.
			if(references == null || references.Count() != 2)
				return null;
			var es1 = localDeclaration.NextSibling() as ExpressionStatementSyntax;
			if(es1 == null)
				return null;
			var ae1 = es1.Expression as AssignmentExpressionSyntax;
			if(ae1 == null || ae1.Left != references.First())
				return null;
			statement = es1.NextSibling() as ExpressionStatementSyntax;
			if(statement == null)
				return null;
			var ae2 = statement.Expression as AssignmentExpressionSyntax;
			if(ae2 == null)
				return null;
			var reference = references.Last();
			if(!reference.IsParentedBy(ae2.Right))
				return null;
			elementsToRemove.Add(localDeclaration);
			elementsToRemove.Add(es1);
			elementsToRemove.Add(statement);
			// The temporary's reference is replaced by the value it was assigned, which yields a
			// new assignment node outside the tree.
			var expression = ReplaceReferenceOnValue(reference, ae2.Right, ae1.Right);
			return ae2.ReplaceNode(ae2.Right, expression);
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, System.Threading.CancellationToken cancelationToken) {
			var assignment = node as AssignmentExpressionSyntax;
			if(assignment == null)
				return false;
			var name = assignment.Left as IdentifierNameSyntax;
			if(name == null)
				return false;
			var variableName = name.Identifier.Text;
			if(string.IsNullOrEmpty(variableName))
				return false;
			var arrayInitializer = assignment.Right as ArrayCreationExpressionSyntax;
			if(arrayInitializer == null)
				return false;
			var count = GetSize(arrayInitializer.Type);
			// This also rejects zero-length arrays, since they have no element statements to fold.
			if(count < 1)
				return false;
			var statement = assignment.Parent as ExpressionStatementSyntax;
			if(statement == null)
				return false;
			var elementsToRemove = new List<StatementSyntax>();
			var arrayElements = new List<ExpressionSyntax>();
			// For `a = new int[2]; a[0] = 5; a[1] = 7;` this loop collects 5 and 7, which become
			// `a = new int[] { 5, 7 }`.
			for(var i = 0; i < count; i++) {
				var aex = GetAssignment(ref statement, elementsToRemove, root, cancelationToken);
				if(aex == null)
					return false;
				var ea = aex.Left as ElementAccessExpressionSyntax;
				if(!IsCorrectElementAccessExpression(ea, variableName, i))
					return false;
				arrayElements.Add(aex.Right);
			}
			// If an element value reads the array variable, the rule stops, because in initializer
			// form the variable is not yet assigned while the elements are evaluated.
			var references = FindReferencesByName(root, variableName, cancelationToken);
			foreach(var removed in elementsToRemove) {
				var removedStatement = removed as ExpressionStatementSyntax;
				var removedAssignment = removedStatement == null ? null : removedStatement.Expression as AssignmentExpressionSyntax;
				if(removedAssignment != null && references.Any(r => r.IsParentedBy(removedAssignment.Right)))
					return false;
			}
			var initializer = SyntaxFactory.InitializerExpression(SyntaxKind.ArrayInitializerExpression, SyntaxFactory.SeparatedList<ExpressionSyntax>(arrayElements));
			var arrayRankSpecifier = SyntaxFactory.ArrayRankSpecifier();
			// An empty rank specifier drops the explicit size, so the array length now comes from
			// the number of initializer elements.
			var type = arrayInitializer.Type.WithRankSpecifiers(SyntaxFactory.List(new ArrayRankSpecifierSyntax[] { arrayRankSpecifier }));
			ChangeManager.RegisterReplacement(arrayInitializer, arrayInitializer.WithType(type).WithInitializer(initializer), true);
			foreach(var s in elementsToRemove)
				ChangeManager.RegisterDeletion(s, false);
			return true;
		}
		public override bool CanApply(SyntaxNode node, System.Threading.CancellationToken cancelationToken) {
			return node is AssignmentExpressionSyntax;
		}
	}
}
