/*
 * Removes a single-variable local declaration, or the variable name of a catch clause, when no
 * identifier with the same text appears anywhere under root. GetVariableName picks the name,
 * CollectChanges scans for uses, and RemoveVariable registers the edit.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax.CSharp.Normalize {
	using System.Threading;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp.Syntax;
	using DevExpress.CodeAnalysis;
	using DevExpress.CodeAnalysis.CSharp;

	class RemoveUnusedVariablesRule : CSharpNormalizeRule {
		/// <summary>
		/// A declaration of several variables yields null through the base helper, and a catch
		/// without a variable gives no usable name; both cases are skipped in CollectChanges.
		/// </summary>
		string GetVariableName(SyntaxNode node) {
			var declaration = node as LocalDeclarationStatementSyntax;
			if(declaration != null)
				return base.GetVariableName(declaration.Declaration);
			var declarationCatch = node as CatchDeclarationSyntax;
			if(declarationCatch != null)
				return declarationCatch.Identifier.Text;
			return null;
		}
		void RemoveVariable(SyntaxNode node) {
			var declaration = node as LocalDeclarationStatementSyntax;
			if(declaration != null) {
				ChangeManager.RegisterDeletion(declaration, false);
				return;
			}
			var catchDeclaration = node as CatchDeclarationSyntax;
			if (catchDeclaration != null) {
				// A default token drops the name, so `catch (Exception e)` becomes `catch
				// (Exception)`.
				ChangeManager.RegisterReplacement(node, catchDeclaration.WithIdentifier(new SyntaxToken()), true);
				return;
			}
		}
		protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, CancellationToken cancelationToken) {
			var name = GetVariableName(node);
			if(string.IsNullOrEmpty(name))
				return false;
			// The declared name is a token rather than an IdentifierNameSyntax, so the declaration
			// does not match itself. Any same-named identifier in any scope, including a member
			// access such as `o.e`, keeps the variable.
			var allNodes = root.DescendantNodesAndSelf();
			foreach(var item in allNodes) {
				cancelationToken.ThrowIfCancellationRequested();
				var identifier = item as IdentifierNameSyntax;
				if(identifier != null) {
					if(identifier.Identifier.Text == name)
						return false;
				}
			}
			RemoveVariable(node);
			return true;
		}
		public override bool CanApply(SyntaxNode node, CancellationToken cancelationToken) {
			return (node is LocalDeclarationStatementSyntax || node is CatchDeclarationSyntax);
		} 
	}
}
