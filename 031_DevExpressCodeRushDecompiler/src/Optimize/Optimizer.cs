/*
 * Turns a method body into a list of syntax nodes. Blocks are built from the body, branches to the
 * end become exits and returns, leave blocks are inlined, and the listed rules are applied. The
 * blocks are then translated through a fresh context.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Decompiler.Optimize.Instructions;
using DevExpress.CodeRush.Decompiler.Optimize.Rules;

namespace DevExpress.CodeRush.Decompiler.Optimize {
	class Optimizer {
		IEnumerable<IOptimizeRule> Rules = new List<IOptimizeRule>() {
			new ExceptionBlockRule(),
			new SwitchOptimizeRule(),
			new WhileOptimizeRule(),
			new DoWhileLoopOptimizeRule(),
			new IfElseOptimizeRule(),
			new RedundantBranchRule(),
			new GotoLabelOptimizeRule(),
		};
		IEnumerable<SyntaxNode> TranslateToSyntaxNodes(BlockList blocks, OptimizeContext context, out SyntaxNode initializer) {
			List<SyntaxNode> result = blocks.BuildSyntaxNodes(context);
			IEnumerable<SyntaxNode> localDeclarations = context.GetLocalDeclarations();
			// Local declarations go in at index 0, so they come before every statement built from
			// the blocks.
			result.InsertRange(0, localDeclarations);
			initializer = context.Initializer;
			return result;
		}
		public IEnumerable<SyntaxNode> GetMethodBody(MethodDefinitionInfo methodInfo, SyntaxBuilder builder, out SyntaxNode initializer) {
			BlockList blocks = BlockBuilder.Build(methodInfo.BodyBlock);
			blocks.ReplaceBranchesOnExitsAndReturns(blocks, -1, ExitKind.Method);
			blocks.InlineLeaveBlocks();
			blocks.ApplyRules(Rules);
			OptimizeContext context = new OptimizeContext(methodInfo, builder);
			return TranslateToSyntaxNodes(blocks, context, out initializer);
		}
	}
}
