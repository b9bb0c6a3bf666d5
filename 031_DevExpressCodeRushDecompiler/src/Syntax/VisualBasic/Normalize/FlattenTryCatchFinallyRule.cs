/*
 * Merges a Try block whose only statement is another Try block. CanApply accepts an outer Try that
 * has a Finally and no Catch. CollectChanges also requires the inner Try to have no Finally of its
 * own. It then registers a replacement built from the inner statements and catches plus the outer
 * Finally. For example, `Try (Try body Catch) Finally f` becomes `Try body Catch Finally f`.
 */
using DevExpress.CodeAnalysis.VisualBasic;
using DevExpress.CodeRush.Core;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Linq;

namespace DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Normalize {
    class FlattenTryCatchFinallyRule : VisualBasicNormalizeRule {
      protected override bool CollectChanges(SyntaxNode node, SyntaxNode root, System.Threading.CancellationToken cancelationToken) {
          TryBlockSyntax tryNode = node as TryBlockSyntax;
          if(tryNode == null)
              return false;
          if(tryNode.Statements.Count != 1)
              return false;
          TryBlockSyntax innerTryNode = tryNode.Statements.First() as TryBlockSyntax;
          if(innerTryNode == null)
              return false;
          // The inner Finally must be absent, because a single Try can hold only one Finally and
          // the outer one is kept.
          if(innerTryNode.FinallyBlock != null)
              return false;
          TryBlockSyntax newNode = SyntaxFactory.TryBlock(innerTryNode.Statements, innerTryNode.CatchBlocks, tryNode.FinallyBlock);
          ChangeManager.RegisterReplacement(tryNode, newNode, true);
          return true;
      }
      public override bool CanApply(SyntaxNode node, System.Threading.CancellationToken cancelationToken) {
          var tryNode = node as TryBlockSyntax;
          if(tryNode == null)
              return false;
          if(tryNode.CatchBlocks.Count != 0)
              return false;
          return tryNode.FinallyBlock != null;
      }
      public override bool CheckRecursive {  get { return true; } }
    }
}
